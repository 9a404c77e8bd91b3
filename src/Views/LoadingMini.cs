/*
 * Shows a loading indicator created from its own Resources prefab through the given behaviour and
 * fades it out on Close; the overload with a message does not use the message.
 */
using UnityEngine;

namespace GALTETOR.Views
{
	public class LoadingMini : MonoBehaviour
	{

		#region Public Methods
		public static LoadingMini ShowLoading(MonoBehaviour obj)
		{
			return ShowLoading(obj, null);
		}

		public static LoadingMini ShowLoading(MonoBehaviour obj, string message)
		{
			GameObject prefab = Resources.Load("Prefabs/UIParts/LoadingMini") as GameObject;
			return obj.Create<LoadingMini>(prefab);
		}

		public void Close()
		{
			this.FadeClose();
		}
		#endregion
	}
}

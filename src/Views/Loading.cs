/*
 * Shows a loading overlay by loading a prefab from Resources and creating it through the given
 * behaviour, sets an optional message on its label, and fades it out on Close.
 */
using UnityEngine;

namespace GALTETOR.Views
{
	public class Loading : MonoBehaviour
	{
		#region Inspector
		[SerializeField]
		private UILabel _messageLabel;
		#endregion
		#region Property
		public string Message
		{
			get
			{
				return _messageLabel.text;
			}
			set
			{
				_messageLabel.text = value;
			}
		}
		#endregion
		#region Public Methods
		public static Loading ShowLoading(MonoBehaviour obj)
		{
			// Passes a null message, which is assigned to the label text unchanged.
			return ShowLoading(obj, null);
		}
		
		public static Loading ShowLoading(MonoBehaviour obj, string message)
		{
			GameObject prefab = Resources.Load("Prefabs/UIParts/Loading") as GameObject;
			var view = obj.Create<Loading>(prefab);
			view.Message = message;
			return view;
		}
		
		public void Close()
		{
			this.FadeClose();
		}
		#endregion
	}
}

using System.Collections;
using UnityEngine;

namespace GALTETOR.Views
{
	public class StorePage : MonoBehaviour
	{
		public System.Action backHandler;

		public IEnumerator ShowPage()
		{
			// PENDING: W11
			yield break;
		}
	}
}

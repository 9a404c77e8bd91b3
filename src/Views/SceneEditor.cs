using System.Collections.Generic;
using UnityEngine;

namespace GALTETOR.Views
{
	public class SceneEditor : MonoBehaviour
	{
		public List<EventDelegate> onClose = new List<EventDelegate>();

		// PENDING: E16
	}
}

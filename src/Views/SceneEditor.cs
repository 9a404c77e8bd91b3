using System.Collections.Generic;
using GALTETOR.DataModels;
using GALTETOR.Pages;
using UnityEngine;

namespace GALTETOR.Views
{
	/// <summary>
	/// Edits the opening and ending events of the open project with the floor event editor's
	/// cells and dialog.
	/// </summary>
	public class SceneEditor : MonoBehaviour
	{
		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UIButton _openingButton;

		[SerializeField]
		private UIButton _endingButton;

		[SerializeField]
		private GameObject _eventEditPrefab;

		public List<EventDelegate> onClose = new List<EventDelegate>();

		void Start()
		{
			EventDelegate.Add(_closeButton.onClick, () => this.FadeClose(onClose));
			EventDelegate.Add(_openingButton.onClick, () => Edit(MainMenuView.SaveData.Scene.Opening.OpeningEvents));
			EventDelegate.Add(_endingButton.onClick, () => Edit(MainMenuView.SaveData.Scene.Ending.EndingEvents));

			SimpleHelpManager.PlaySimpleHelp(this, SimpleHelpTypeKey.SceneEdit);
		}

		/// <summary>
		/// The event editor adds, removes and reorders the events of the list it is given, so its
		/// changes land in the project's scene.
		/// </summary>
		void Edit(List<EventModel> events)
		{
			var edit = this.Create<FloorEventEdit>(_eventEditPrefab);
			edit.Set(new FloorModel { FloorEvents = events });
		}
	}
}

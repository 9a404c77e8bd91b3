using System.Collections.Generic;
using UnityEngine;

namespace GALTETOR.Views
{
	/// <summary>
	/// A save slot on the title screen: the project's name and date, or the empty state; a filled
	/// slot also offers delete and post.
	/// </summary>
	public class SlotButtonView : MonoBehaviour
	{
		public delegate void OnDeleteProject(int slot, string title);

		[SerializeField] private UIButton _button;
		[SerializeField] private UILabel _nameLabel;
		[SerializeField] private UILabel _dateLabel;
		[SerializeField] private UIButton _deleteButton;
		[SerializeField] private UIButton _postButton;

		/// <summary>
		/// The slot number (1 to 3) this button stands for.
		/// </summary>
		public int Slot;

		public List<EventDelegate> onClick = new List<EventDelegate>();
		public List<EventDelegate> onPostClick = new List<EventDelegate>();
		public OnDeleteProject onDeleteProject;

		private string _title;

		void Awake()
		{
			EventDelegate.Add(_button.onClick, () => EventDelegate.Execute(onClick));
			EventDelegate.Add(_postButton.onClick, () => EventDelegate.Execute(onPostClick));
			EventDelegate.Add(_deleteButton.onClick, () => {
				if (onDeleteProject != null) {
					onDeleteProject(Slot, _title);
				}
			});
		}

		public void Set(ProjectInfo info)
		{
			_title = info.Name;
			_nameLabel.text = info.Name;
			_dateLabel.text = info.Date;
			_deleteButton.gameObject.SetActive(true);
			_postButton.gameObject.SetActive(true);
		}

		public void SetEmpty()
		{
			_title = null;
			_nameLabel.text = UILocalize.GetLocalizedString("Title_Slot_Empty");
			_dateLabel.text = string.Empty;
			_deleteButton.gameObject.SetActive(false);
			_postButton.gameObject.SetActive(false);
		}
	}

	public class ProjectInfo
	{
		public string Name;
		public string Date;
	}
}

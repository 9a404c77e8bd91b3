/*
 * Shows a modal alert with one or two buttons. Set fills the labels and picks the layout. Each
 * button runs its caller-supplied delegate list, closes the view with a fade and records a yes/no
 * Response. AwaitResponse lets a coroutine wait until that Response is set, and MakeAlertViewModel
 * instantiates the alert prefab under a root and then calls Set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GALTETOR.Views;

namespace TELVOBEX.Views
{
	public class AlertView : MonoBehaviour
	{
		#region Inspector

		[SerializeField]
		private UILabel _titleLabel;

		[SerializeField]
		private UILabel _textLabel;

		[SerializeField]
		private UILabel _okButtonLabel;

		[SerializeField]
		private UILabel _cancelButtonLabel;

		[SerializeField]
		private UILabel _oneButtonLabel;

		[SerializeField]
		private UIButton _okButton;

		[SerializeField]
		private UIButton _cancelButton;

		[SerializeField]
		private UIButton _oneButton;

		[SerializeField]
		private GameObject _twoButtonsLayout;

		[SerializeField]
		private GameObject _singleButtonLayout;

		[SerializeField]
		private UIGrid _grid;

		#endregion

		#region Properties

		/// <summary>
		/// Null while unanswered; true from the ok or single button, false from cancel.
		/// </summary>
		public bool? Response { get; private set; }

		public List<EventDelegate> onOkButton = new List<EventDelegate> ();

		public List<EventDelegate> onCancelButton = new List<EventDelegate> ();

		public List<EventDelegate> onOneButton = new List<EventDelegate> ();

		#endregion

		#region Public Methods

		public void Set (string title, string text, string ok, string cancel)
		{
			_titleLabel.text = title ?? string.Empty;
			_textLabel.text = text ?? string.Empty;

			// A null title hides the title label entirely, while an empty string keeps it visible
			// but blank; the grid is repositioned afterward to account for the change.
			_titleLabel.gameObject.SetActive (title != null);

			_grid.Reposition ();

			_twoButtonsLayout.SetActive (false);
			_singleButtonLayout.SetActive (false);

			// Only the cancel text decides the layout: a null cancel shows the single button,
			// labeled with the ok text.
			if (cancel != null) {
				_okButtonLabel.text = ok;
				_cancelButtonLabel.text = cancel;
				_twoButtonsLayout.SetActive (true);
			} else {
				_oneButtonLabel.text = ok;
				_singleButtonLayout.SetActive (true);
			}

			Response = null;

			// Each handler runs the caller's delegates first, then starts closing, and sets
			// Response last.
			EventDelegate.Add (_okButton.onClick, () => {
				EventDelegate.Execute (onOkButton);
				Close ();
				Response = true;
			});

			EventDelegate.Add (_cancelButton.onClick, () => {
				EventDelegate.Execute (onCancelButton);
				Close ();
				Response = false;
			});

			EventDelegate.Add (_oneButton.onClick, () => {
				EventDelegate.Execute (onOneButton);
				Close ();
				Response = true;
			});

		}

		public void Close ()
		{
			this.FadeClose ();
		}

		public static AlertView MakeAlertViewModel (string title, string text, string ok, string cancel,
		                                    GameObject root, GameObject alert)
		{
			var obj = NGUITools.AddChild (root, alert).GetComponent<AlertView>();
			obj.Set (title, text, ok, cancel);
			return obj;
		}
		#endregion

		#region ResponseWaiter

		public Coroutine AwaitResponse ()
		{
			// Clears any earlier answer so the wait always covers a fresh click; a coroutine that
			// yields the returned Coroutine resumes only after a button sets Response.
			Response = null;
			return StartCoroutine (AwaitResponseIterator ());
		}

		IEnumerator AwaitResponseIterator ()
		{
			// Polls once per frame until a button handler assigns Response.
			while (!Response.HasValue) {
				yield return null;
			}
		}
		#endregion
	}
}

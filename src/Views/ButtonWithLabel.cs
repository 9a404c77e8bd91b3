/*
 * Wraps a button and its label, exposing the text, the button's sound effect and its click list,
 * and switches between enabled and disabled looks either through the button's color state or
 * through label color alone.
 */
using UnityEngine;
using GALTETOR.DataModels;
using System.Collections.Generic;

namespace GALTETOR.Views
{
	public class ButtonWithLabel : MonoBehaviour
	{


		#region Inspector

		[SerializeField]
		private UILabel _label;

		[SerializeField]
		private UIButton _btn;

		#endregion

		#region Properties

		public string Text {
			get { return _label.text; }
			set { _label.text = value; } 
		}

		public UILabel Label {
			get { return _label; }
		}

		public SoundEffect Se {
			get{ return _btn.Se; }
			set { _btn.Se = value; }
		}

		/// <summary>
		/// OnClickの登録
		/// 通常はInspectorから登録すればOK
		/// </summary>
		/// <value>The on click.</value>
		public List<EventDelegate> OnClick = new List<EventDelegate>();
		void Awake()
		{
			// The field is replaced by the button's own list, so delegates added to OnClick after
			// Awake fire on click, and anything put in the initial list before Awake is not
			// carried over.
			OnClick = _btn.onClick;
		}

		#endregion

		#region Public Methods
		public void SetText(string t)
		{
			_label.text = t;
		}

		public void SetState(bool s)
		{
			if(s)
			{
				_btn.enabled = true;
				_btn.SetState(UIButtonColor.State.Normal, true);
				_label.color = Color.black;
			}
			else
			{
				_btn.enabled = false;
				_btn.SetState(UIButtonColor.State.Disabled, true);
				_label.color = Color.gray;
			}
		}

		/// <summary>
		/// Leaves the button's color state untouched and uses white text when enabled, unlike
		/// SetState's black.
		/// </summary>
		public void SetStateOnlyLabel(bool s)
		{
			if(s)
			{
				_btn.enabled = true;
				_label.color = Color.white;
			}
			else
			{
				_btn.enabled = false;
				_label.color = Color.gray;
			}
		}
		#endregion
	}
}

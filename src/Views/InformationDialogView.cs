using GALTETOR;
using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Views;
using UnityEngine;

namespace GALTETOR.Views
{
	public class InformationDialogView: MonoBehaviour 
	{
		[SerializeField]
		private UILabel _title;

		[SerializeField]
		private UILabel _text;

		[SerializeField]
		private UIButton _closeButton;

		private void Start()
		{
			EventDelegate.Add(_closeButton.onClick, ()=> { this.FadeClose(); });
		}

		public void SetInformation(Information info)
		{
			_title.text = info.Title;
			_text.text = info.Message;
		}

		private void Update()
		{
			// Any left press resolves the URL under the last touch point; it is opened only when
			// the press landed on a link.
			if (Input.GetMouseButtonDown(0))
			{
				var linkText = _text.GetUrlAtPosition(UICamera.lastWorldPosition);
				if (!string.IsNullOrEmpty(linkText))
				{
					Application.OpenURL(linkText);
				}
			}
		}
	}
}

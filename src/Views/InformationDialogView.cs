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
			// Any left press resolves the URL under the last touch point and hands the result
			// straight to OpenURL, even when the press did not land on a link.
			if (Input.GetMouseButtonDown(0))
			{
				var linkText = _text.GetUrlAtPosition(UICamera.lastWorldPosition);
				Application.OpenURL(linkText);
			}
		}
	}
}

/*
 * Debug menu that edits two fields of the shared user profile, the pro purchase flag and
 * PostTicket. Each change is saved through Apply as soon as it is made.
 */
using GALTETOR.Pages;
using UnityEngine;

namespace GALTETOR.Views
{
	public class DebugMenuView : MonoBehaviour 
	{
		[SerializeField]
		private ToggleButton _proButton;

		[SerializeField]
		private UIInput _ticketInput;

		[SerializeField]
		private UIButton _closeButton;

		void Start()
		{
			EventDelegate.Add(_proButton.onClick, () =>
			{
				TitlePage.UserProfile.PurchasePro = _proButton.value;
				TitlePage.UserProfile.Apply();
			});
			EventDelegate.Add(_ticketInput.onChange, ()=>
			{
				// Empty text is skipped, so clearing the field writes nothing; any other text goes
				// through int.Parse.
				if (_ticketInput.value.Length > 0)
				{	
					var i = int.Parse(_ticketInput.value);
					TitlePage.UserProfile.PostTicket = i;
					TitlePage.UserProfile.Apply();
				}
			});
			EventDelegate.Add(_closeButton.onClick, ()=> { this.FadeClose(); });

			// The controls start from the values currently stored in the profile.
			_ticketInput.value = TitlePage.UserProfile.PostTicket.ToString();
			_proButton.SetState(TitlePage.UserProfile.PurchasePro);
		}
	}
}

/*
 * Extends the preference dialog with a reset button. After a yes/no confirmation, the button
 * replaces the saved monster and item lists with one default entry each and then shows a
 * completion alert.
 */
using System.Collections;
using GALTETOR.DataModels;
using TELVOBEX.Views;
using UnityEngine;

namespace GALTETOR.Views
{
	public class PreferenceProjectDialogView: PreferenceDialogView 
	{
		[SerializeField]
		private UIButton _resetDatabaseButton;

		[SerializeField]
		private GameObject _alertView;

		public override void Start()
		{
			// The base handlers and stored toggle states are set up first; this class only adds
			// the reset button.
			base.Start();
			EventDelegate.Add(_resetDatabaseButton.onClick, ()=> { StartCoroutine(ResetDatabaseConfirm()); });
		}

		IEnumerator ResetDatabaseConfirm()
		{
			var al = CommonAlertViewModel.ShowMessageDouble(gameObject, _alertView, null, UILocalize.GetLocalizedString("Database_Reset_Confirm"));
			yield return al.AwaitResponse();
			// Only a true response resets the lists; any other response leaves the save data as it
			// was.
			if(al.Response == true)
			{
				// New lists replace the old ones instead of clearing them, and each is seeded with
				// DefaultModel(false).
				MainMenuView.SaveData.Monster = new System.Collections.Generic.List<MonsterModel>();
				MainMenuView.SaveData.Monster.Add(MonsterModel.DefaultModel(false));
				MainMenuView.SaveData.Item = new System.Collections.Generic.List<ItemModel>();
				MainMenuView.SaveData.Item.Add(ItemModel.DefaultModel(false));

				CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Database_Reset_Done"));
			}
		}
	}
}

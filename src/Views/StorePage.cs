/*
 * Shows the store. It waits for the lineup request, builds one item view per entry with the
 * billing service's price, and wires each buy button to Buy. A successful payment changes
 * TitlePage.UserProfile, applies it and refreshes that item's purchased state.
 */
using System.Collections;
using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Pages;
using UnityEngine;

namespace GALTETOR.Views
{
	/// <summary>
	/// The in-app store: the server's lineup with the billing service's prices; a purchase sets
	/// what its key buys on the user profile (a consumable is one post ticket).
	/// </summary>
	public class StorePage : MonoBehaviour
	{
		[SerializeField]
		private UITable _table;

		[SerializeField]
		private GameObject _itemPrefab;

		[SerializeField]
		private UIButton _backButton;

		[SerializeField]
		private GameObject _alertView;

		public System.Action backHandler;

		void Start()
		{
			EventDelegate.Add(_backButton.onClick, () => {
				this.FadeClose();
				if (backHandler != null) {
					backHandler();
				}
			});
		}

		public IEnumerator ShowPage()
		{
			Loading ld = this.LoadingOn();
			WWW www = StoreAPIs.ItemList();
			yield return www;
			ld.Close();

			// When the request fails, only an alert is shown and the table stays empty.
			if (www.error != null) {
				CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Store_Connection_Error"));
				yield break;
			}

			StoreLineup lineup = JsonFx.Json.JsonReader.Deserialize<StoreLineup>(www.text);
			foreach (StoreLineupModel m in lineup.Lineup) {
				var item = this.Create<StoreItemView>(_table.gameObject, _itemPrefab);
				item.Set(m);
				item.SetPrice(BillingService.Price(m.Key, m.Tier));
				// The key passed by the button is ignored; each lambda captures its own m and
				// item.
				item.onBuyButton = key => Buy(m, item);
			}
			_table.Reposition();
		}

		void Buy(StoreLineupModel m, StoreItemView item)
		{
			// A non-consumable that was already bought is not sold again, while consumables can be
			// bought any number of times.
			if (item.Purchased && !m.Consumable) {
				return;
			}
			BillingService.Purchase(m.Key, paid => {
				if (!paid) {
					CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Purchase_Failed"));
					return;
				}
				if (m.Consumable) {
					TitlePage.UserProfile.PostTicket++;
				} else if (m.Key == "pro") {
					TitlePage.UserProfile.PurchasePro = true;
				} else if (m.Key == "monster1") {
					TitlePage.UserProfile.PurchaseMonsterPack1 = true;
				}
				TitlePage.UserProfile.Apply();
				item.RefreshPurchasedState();
				CommonAlertViewModel.ShowMessageSingle(gameObject, _alertView, null, UILocalize.GetLocalizedString("Purchase_Done"));
			});
		}
	}
}

/*
 * Decides whether to steer the user to the store and, when it does, shows a confirmation alert and
 * then the store page. Purchase flags come from TitlePage.UserProfile when it is set, and
 * otherwise from the profile file. Each check returns at once, while the alert and the page run
 * later in a coroutine started on the given MonoBehaviour.
 */
using System;
using UnityEngine;
using TELVOBEX.Views;
using GALTETOR.DataModels;
using GALTETOR.Pages;

namespace GALTETOR.Views
{
	// ストア認識誘導パーツ
	public class InduceStore
	{
		public static bool InductionToStore(MonoBehaviour obj, string message = null, bool forceInductionToStore = false, Action callback = null, Action ready = null)
		{
			// pro check
			bool purchase = false;
			if (TitlePage.UserProfile != null) {
				purchase = TitlePage.UserProfile.PurchasePro;
			} else {
				purchase = UserProfileManagement.CheckPurchasedPro ();
			}

			// With forceInductionToStore set, the alert appears even for a buyer, yet the return
			// value still reports the real purchase state. A true result therefore does not mean
			// no alert was shown.
			if (!purchase || forceInductionToStore)
				obj.StartCoroutine (JumpStoreConfirm (obj, message, callback, ready));
			
			return purchase;
		}

		public static bool RecommendMonsterPack1(MonoBehaviour obj, Action callback = null)
		{
			// pro check
			bool purchase = false;
			if (TitlePage.UserProfile != null) {
				purchase = TitlePage.UserProfile.PurchaseMonsterPack1;
			} else {
				purchase = UserProfileManagement.CheckPurchasedMonsterPack1 ();
			}
			
			if (!purchase)
			{
				var message = string.Format(UL.G("Recommend_Item"), UL.G("Monster_Pack") + "1");
				obj.StartCoroutine(JumpStoreConfirm(obj, message, callback));
			}
			
			return purchase;
		}

		static System.Collections.IEnumerator JumpStoreConfirm(MonoBehaviour obj, string message, Action callback, Action ready = null)
		{
			bool flag_check = true;
			// A null message falls back to the Recommend_Purchase text.
			var message_ = message ?? UILocalize.GetLocalizedString ("Recommend_Purchase");
			
			var alPrefab = (GameObject)Resources.Load ("Prefabs/UIParts/AlertView");
			var al = obj.Create<TELVOBEX.Views.AlertView> (alPrefab);
			al.Set(null, message_, UILocalize.GetLocalizedString("Store"), UILocalize.GetLocalizedString("Cancel"));
			yield return al.AwaitResponse();

			// Only a response equal to true opens the store; any other response ends the coroutine
			// without calling ready or callback.
			if (al.Response == flag_check) {
				if (ready != null)
					ready();

				var storePrefab = (GameObject)Resources.Load ("Prefabs/Store/StorePage");
				var store = obj.Create<StorePage> (storePrefab);
				// ready has already run before this point. callback is not invoked here but handed
				// to the store page as its backHandler.
				store.backHandler = callback;
				obj.StartCoroutine (store.ShowPage ());
			}
		}
	}
}

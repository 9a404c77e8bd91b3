/*
 * One row of the store list. Set fills the name and description from a lineup model, updates the
 * buy label from the user profile, wires the buy button and starts a banner download. Buy taps and
 * banner completion are reported through the onBuyButton and onSetBannerImage delegates, which the
 * owner assigns, and the price is set separately through SetPrice.
 */
using UnityEngine;
using System.Collections;
using GALTETOR.DataModels;
using GALTETOR;
using GALTETOR.API;
using GALTETOR.Pages;

namespace GALTETOR.Views
{
	public class StoreItemView : MonoBehaviour 
	{
		[SerializeField]
		private UILabel _nameLabel;

		[SerializeField]
		private UILabel _descriptionLabel;

		[SerializeField]
		private UILabel _priceLabel;

		[SerializeField]
		private UITexture _bannerTexture;

		[SerializeField]
		private UIButton _buyButton;

		public OnBuyButton onBuyButton;
		public OnSetBannerImage onSetBannerImage;

		public string Key{
			get;private set;
		}

		public bool Purchased{
			get;private set;
		}

		public void Set(StoreLineupModel m)
		{
			_nameLabel.text = m.DisplayName;
			_descriptionLabel.text = m.Description;
			Key = m.Key;
			RefreshPurchasedState();

			// The closure captures m, so the key it reports is the one passed to this call of Set.
			EventDelegate.Add(_buyButton.onClick, ()=> { 
				if(onBuyButton != null){ onBuyButton(m.Key); }
			});
			StartCoroutine(GetBannerImage(m.ImageName));
		}

		public void RefreshPurchasedState()
		{
			// Only the keys pro and monster1 are checked against the profile flags. Purchased is
			// never reset to false here, so once a row shows Purchased it keeps that label on
			// later refreshes.
			if(Key == "pro" && TitlePage.UserProfile.PurchasePro || Key == "monster1" && TitlePage.UserProfile.PurchaseMonsterPack1)
			{
				Purchased = true;
				_buyButton.transform.Find("Label").GetComponent<UILabel>().text = UILocalize.GetLocalizedString("Purchased");
			}
			if(!Purchased) { _buyButton.transform.Find("Label").GetComponent<UILabel>().text = UILocalize.GetLocalizedString("Purchase"); }
		}

		private IEnumerator GetBannerImage(string name)
		{
			var www = StoreAPIs.BannerImage(name);
			yield return www;
			// On a download error the banner keeps its current texture and onSetBannerImage is not
			// raised. On success the widget is resized to the texture's pixel size.
			if(www.error == null)
			{
				_bannerTexture.mainTexture = www.texture;
				_bannerTexture.width = www.texture.width;
				_bannerTexture.height = www.texture.height;

				if (onSetBannerImage != null) { onSetBannerImage(); }
			}
		}

		public void SetPrice(string price)
		{
			_priceLabel.text = price;
		}

		public delegate void OnBuyButton(string key);
		public delegate void OnSetBannerImage();
	}
}

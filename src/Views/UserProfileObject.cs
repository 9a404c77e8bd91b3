/*
 * MonoBehaviour copy of the user profile for use in scenes. Set fills it from a UserProfile, and
 * Apply writes its current values back to the profile file.
 */
using UnityEngine;

namespace GALTETOR.Views
{
	public class UserProfileObject : MonoBehaviour
	{
		public bool PurchasePro;
		public bool PurchaseMonsterPack1;
		public string UserId;
		public int PostTicket;
		public System.Collections.Generic.List<GALTETOR.DataModels.DownloadProductModel> DownloadProduct = new System.Collections.Generic.List<GALTETOR.DataModels.DownloadProductModel>();
		public System.Collections.Generic.List<int> MyStars = new System.Collections.Generic.List<int>();

		/// <summary>
		/// The two lists are assigned by reference, so edits made through this object also show in
		/// the source profile.
		/// </summary>
		public void Set(UserProfile p)
		{
			PurchasePro = p.PurchasePro;
			PurchaseMonsterPack1 = p.PurchaseMonsterPack1;
			UserId = p.UserId;
			PostTicket = p.PostTicket;
			DownloadProduct = p.DownloadProduct;
			MyStars=p.MyStars;
		}

		/// <summary>
		/// Builds a new UserProfile from every field and writes it, replacing the whole stored
		/// file.
		/// </summary>
		public void Apply()
		{
			var profile = new UserProfile ()
			{
				PurchasePro=this.PurchasePro,
				PurchaseMonsterPack1=this.PurchaseMonsterPack1,
				UserId=this.UserId,
				PostTicket=this.PostTicket,
				DownloadProduct = this.DownloadProduct,
				MyStars = this.MyStars
			};
			UserProfileManagement.Write (profile);
		}
	}
}

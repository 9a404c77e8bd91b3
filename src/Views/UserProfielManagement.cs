/*
 * Stores the user profile as JSON passed through CryptedFunction, in a file under
 * SaveFunction.ReturnPath(). The profile holds purchase flags, a user id, a post ticket count,
 * downloaded games and starred ids. Reading falls back to creating and writing a new profile when
 * the file is missing, access is denied, isolated storage fails or the decrypted text is not valid
 * JSON. The purchase checks reread the file on every call.
 */
using UnityEngine;
using System.IO;
using System.Text;
using JsonFx.Json;

namespace GALTETOR.Views
{
	public class UserProfileManagement
	{
		private const string UserProfileFileName = @"/gkJ84jkHkqlSWKdk35asdJFopepq";
		
		public UserProfileManagement()
		{
		}
		
		/// <summary>
		/// Writes a brand-new profile over the stored file, so any earlier file content is lost.
		/// </summary>
		static UserProfile InitialSet()
		{
			Debug.Log ("※※※ Create UserProfile ※※※");
			var profile = CreateUserProfile ();
			Write (profile);
			return profile;
		}

		/// <summary>
		/// Serializes, then encrypts, then writes, replacing the whole file each time.
		/// </summary>
		public static void Write(UserProfile prof)
		{
			string path = GALTETOR.DataModels.SaveFunction.ReturnPath ();
			path += UserProfileFileName;
			
			string json = JsonWriter.Serialize(prof);
			json = GALTETOR.DataModels.CryptedFunction.EncryptString(json);
			
			File.WriteAllText (path, json, Encoding.UTF8);
		}

		static UserProfile CreateUserProfile ()
		{
			return UserProfile.New ();
		}
		
		public static UserProfile GetUserProfile ()
		{
			string path = GALTETOR.DataModels.SaveFunction.ReturnPath ();
			path += UserProfileFileName;
			
			string json = null;
			UserProfile datas = null;
			
			// Only the four exception types caught below lead to a new profile; any other
			// exception, including one from DecryptString, reaches the caller.
			try {
				json = File.ReadAllText (path, Encoding.UTF8);
				json = GALTETOR.DataModels.CryptedFunction.DecryptString (json);
				
				try {
					datas = JsonReader.Deserialize<UserProfile>(json);
				} catch (JsonDeserializationException) {
					datas = InitialSet();
				}
			} catch (FileNotFoundException) {
				datas = InitialSet();
			} catch (System.UnauthorizedAccessException) {
				datas = InitialSet();
			} catch (System.IO.IsolatedStorage.IsolatedStorageException) {
				datas = InitialSet();
			}
			return datas;
		}


		public static bool CheckPurchasedPro()
		{
			return GetUserProfile ().PurchasePro;
		}

		public static bool CheckPurchasedMonsterPack1()
		{
			return GetUserProfile ().PurchaseMonsterPack1;
		}
	}

	// settings.dat
	public class UserProfile
	{
		public bool PurchasePro;
		public bool PurchaseMonsterPack1;
		public string UserId;
		public int PostTicket;
		public System.Collections.Generic.List<GALTETOR.DataModels.DownloadProductModel> DownloadProduct = new System.Collections.Generic.List<GALTETOR.DataModels.DownloadProductModel>();
		public System.Collections.Generic.List<int> MyStars = new System.Collections.Generic.List<int>();

		/// <summary>
		/// A new profile starts with no purchases, zero post tickets, empty lists and a fresh id
		/// from CreatorWebAPIs.CreateUserId.
		/// </summary>
		public static UserProfile New()
		{
			var userProfile = new UserProfile ();
			userProfile.PurchasePro = false;
			userProfile.PurchaseMonsterPack1 = false;
			userProfile.UserId = GALTETOR.API.CreatorWebAPIs.CreateUserId();
			userProfile.PostTicket = 0;
			userProfile.DownloadProduct = new System.Collections.Generic.List<GALTETOR.DataModels.DownloadProductModel> ();
			userProfile.MyStars = new System.Collections.Generic.List<int>();
			return userProfile;
		}
	}
}

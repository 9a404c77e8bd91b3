/*
 * Each method joins BaseURL with a path and returns a new WWW, which starts a GET at once; callers
 * then yield on it, as OnlineSettings does with Settings.
 */
using UnityEngine;

namespace GALTETOR.API {
	public class StoreAPIs
	{
		public static string BaseURL = "http://www.gamestore.example/";
		
		public static WWW ItemList ()
		{
			string url = string.Format (BaseURL + "storelineup_" + UL.G("Nation_Code"));
			return new WWW (url);
		}
		
		public static WWW BannerImage (string imageName) {
			string url = string.Format (BaseURL + imageName + ".png");
			return new WWW (url);
		}

		public static WWW Settings () {
			string url = string.Format (BaseURL + "settings");
			return new WWW (url);
		}
	}
}

/*
 * Builds request bodies and holds response shapes for the online creator service. StarRequest,
 * MyListRequest and RegisterRequest each set id in their constructor from Request.UserIdBase64,
 * which passes TitlePage.UserProfile.UserId through CryptedFunction.EncryptString, so a user
 * profile must be loaded before any of them is built. The response classes are plain public fields
 * with parameterless constructors, and they hold every value as a string, even counts and stars.
 */
using GALTETOR.DataModels;
using GALTETOR.Pages;

namespace GALTETOR.API {
	public class Request {
		public Request () {}

		public static string UserIdBase64 () {
			return CryptedFunction.EncryptString (TitlePage.UserProfile.UserId);
		}
	}

	public class StarRequest : Request {
		public string id;
		public int rpg_id;

		public StarRequest (int rpg_id_) {
			rpg_id = rpg_id_;
			id = Request.UserIdBase64 ();
		}
	}

	public class MyListRequest : Request {
		public string id;

		public MyListRequest () {
			id = Request.UserIdBase64 ();
		}
	}

	public class RegisterRequest : Request {
		public string id;
		public string description;
		public string title;
		public string author;
		public string screenshot1;
		public string screenshot2 = string.Empty;
		public string screenshot3 = string.Empty;
		public string binary;

		public RegisterRequest (string description_, string title_, string author_, string screenshot1_, string screenshot2_, string screenshot3_, string binary_) {
			description = description_;
			title = title_;
			author = author_;
			screenshot1 = screenshot1_;
			// A null second or third screenshot keeps the empty-string default, so those two
			// fields are never null after construction; screenshot1 and binary are copied as
			// given, null included.
			if (screenshot2_ != null) {
				screenshot2 = screenshot2_;
			}
			if (screenshot3_ != null) {
				screenshot3 = screenshot3_;
			}
			binary = binary_;
			id = Request.UserIdBase64 ();
		}
	}

	public class ProductionInfo {
		public string title;
		public string author;
		public string star;
		/// <summary>
		/// rpg_id arrives here as a string, while StarRequest sends it as an int.
		/// </summary>
		public string rpg_id;
		public ProductionInfo () {}
	}

	public class GetScreenShotResponse {
		public string screenshot;
		public GetScreenShotResponse () {}
	}
	
	public class GetDetailResponse {
		public string date;
		public string description;
		public string access_code;
		public GetDetailResponse () {}
	}
	
	public class GetInfoResponse {
		public string date;
		public string description;
		public string author;
		public string title;
		public string star;
		public string access_code;
		public GetInfoResponse () {}
	}
	
	public class GetDataResponse {
		public string data;
		public GetDataResponse () {}
	}
	
	public class GetCountResponse {
		public string all_count;
		public GetCountResponse () {}
	}

}

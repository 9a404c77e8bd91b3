/*
 * Builds Unity WWW requests for the creator web server. Reads such as list, count, detail,
 * screenshot and data go out as GET with their arguments in the query string, while star, mylist,
 * delete and register send a JSON body through Post. Creating the WWW starts the transfer, so
 * callers yield on the returned object and then read its text or error. Every URL, including the
 * share link, is built from BaseURL.
 */
using System.Collections.Generic;
using System.Text;
using GALTETOR.Views;
using JsonFx.Json;
using UnityEngine;

namespace GALTETOR.API {
	/// <summary>
	/// Requests to the creator web server; each call starts its request and returns it.
	/// </summary>
	public class CreatorWebAPIs
	{
		/// <summary>
		/// Can be changed at run time. Every path is appended to it directly, so the value must end
		/// with a slash.
		/// </summary>
		public static string BaseURL = "http://creatorweb.example/";

		/// <summary>
		/// Share links end with the product's access code.
		/// </summary>
		public static string ScehemeURL {
			get { return BaseURL + "share/"; }
		}

		public static string CreateUserId ()
		{
			// The N format gives 32 hex digits with no hyphens or braces.
			return System.Guid.NewGuid ().ToString ("N");
		}

		public static WWW List (int page, RequestListType type)
		{
			return new WWW (string.Format (BaseURL + "list?page={0}&type={1}", page, (int)type));
		}

		public static WWW Count (RequestListType type)
		{
			return new WWW (string.Format (BaseURL + "count?type={0}", (int)type));
		}

		public static WWW Detail (int rpgId)
		{
			return new WWW (string.Format (BaseURL + "detail?rpg_id={0}", rpgId));
		}

		public static WWW Info (int rpgId)
		{
			return new WWW (string.Format (BaseURL + "info?rpg_id={0}", rpgId));
		}

		public static WWW ScreenShot (int rpgId, int number)
		{
			return new WWW (string.Format (BaseURL + "screenshot?rpg_id={0}&number={1}", rpgId, number));
		}

		public static WWW Data (int rpgId)
		{
			return new WWW (string.Format (BaseURL + "data?rpg_id={0}", rpgId));
		}

		public static WWW Download (int rpgId)
		{
			return new WWW (string.Format (BaseURL + "download?rpg_id={0}", rpgId));
		}

		public static WWW Star (int rpgId)
		{
			return Post ("star", new StarRequest (rpgId));
		}

		public static WWW MyList ()
		{
			return Post ("mylist", new MyListRequest ());
		}

		/// <summary>
		/// Only the poster's own product is deleted, so the request carries the user id.
		/// </summary>
		public static WWW Delete (int rpgId)
		{
			return Post (string.Format ("delete?rpg_id={0}", rpgId), new MyListRequest ());
		}

		public static WWW Register (PostRequest request)
		{
			return Post ("register", new RegisterRequest (request.Description, request.Title, request.Author,
				request.ScreenShot1, request.ScreenShot2, request.ScreenShot3, request.Binary));
		}

		static WWW Post (string path, Request body)
		{
			var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
			// Passing a byte body makes WWW send a POST. The request object is written as JSON
			// with JsonFx and encoded as UTF-8.
			return new WWW (BaseURL + path, Encoding.UTF8.GetBytes (JsonWriter.Serialize (body)), headers);
		}
	}
}

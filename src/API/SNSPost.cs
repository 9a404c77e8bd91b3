/*
 * Shares a screenshot with a message. StartShare runs the coroutine on the caller's MonoBehaviour.
 * The coroutine decodes the Base64 screenshot to PNG bytes, writes them to shareImage.png under
 * SaveFunction.ReturnFilePath, and waits 0.2 seconds. It then hands SocialConnector.Share a
 * localized text holding the title and the scheme URL with access_code appended.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using GALTETOR.DataModels;

namespace GALTETOR.API {

	public class SNSPost {

		public static void StartShare (MonoBehaviour obj, string title, string access_code, string screenshot){
			obj.StartCoroutine( ShareCrotoutine(title, access_code, screenshot) );
		}

		private static IEnumerator ShareCrotoutine (string title, string access_code, string screenshot) {
			byte[] pngData = Convert.FromBase64String(screenshot);
			// Write failures are only logged, and the share below still runs with whatever file is
			// at that path.
			try{
                File.WriteAllBytes (SaveFunction.ReturnFilePath ("/shareImage.png"), pngData);
			}catch (IOException e) {
				Debug.Log ("IO Exception " + e);
			}catch (UnauthorizedAccessException e){
				Debug.Log ("write error " + e);
			}

			yield return new WaitForSeconds(0.2f);

			string schemeURL = CreatorWebAPIs.ScehemeURL + access_code;
			string shareMes = string.Format(UILocalize.GetLocalizedString ("Creator_Web_Share_Mes"), title, schemeURL);
			SocialConnector.Share(null, shareMes, SaveFunction.ReturnFilePath ("/shareImage.png"));
		}
	}
}

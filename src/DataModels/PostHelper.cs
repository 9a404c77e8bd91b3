/*
 * Tracks one WWW upload the same way GetHelper tracks a download, with its own static IsTimeout,
 * TIMEOUT and HttpStatusCode. PostProgress clears the code and starts Progress on the given
 * MonoBehaviour, and the caller yields on the returned Coroutine before reading the fields.
 * Overlapping posts share these statics and overwrite each other.
 */
using System;
using System.Collections;
using UnityEngine;
using GALTETOR.Views;

namespace GALTETOR.DataModels {
	
	public class PostHelper {
		
		public static bool IsTimeout;
		public static float TIMEOUT = 40f;
		public static int HttpStatusCode;
		
		public static Coroutine PostProgress (MonoBehaviour obj, WWW post, Loading ld = null) {
			HttpStatusCode = 0;
			return obj.StartCoroutine(Progress(obj, post, ld));
		}
		
		private static IEnumerator Progress (MonoBehaviour obj, WWW post, Loading ld = null) {
			
			IsTimeout = false;
			float requestTime = Time.time;

			while (!post.isDone)
			{
				if (Time.time - requestTime < TIMEOUT) {
					yield return null;
				}else {
					IsTimeout = true;
					break;   
				}
				if (ld != null) {
					// The Loading message shows upload progress truncated to a whole percent, so
					// 0.456 shows as 45%.
					ld.Message = (int)(post.uploadProgress * 100) + "%";
				}
			}
			
			// Unrecognised status lines become 999; a KEEP-ALIVE header below counts as 200 only
			// when no status line came.
			if (post.responseHeaders.ContainsKey("STATUS")) {
				string s = post.responseHeaders["STATUS"];
				
				if (s.Contains("200")) {
					HttpStatusCode = 200;
				}else if (s.Contains("503")) {
					HttpStatusCode = 503;
				}else if (s.Contains("403")) {
					HttpStatusCode = 403;
				}else if (s.Contains("500")) {
					HttpStatusCode = 500;
				}else {
					HttpStatusCode = 999;
				}
			}
			
			if (HttpStatusCode == 0 && post.responseHeaders.ContainsKey("KEEP-ALIVE")) {
				HttpStatusCode = 200;
			}
			
			yield return null;
		}
	}
}

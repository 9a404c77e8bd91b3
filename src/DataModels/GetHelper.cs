/*
 * Tracks one WWW download. GetProgress clears HttpStatusCode and starts Progress on the given
 * MonoBehaviour, and the caller yields on the returned Coroutine before reading the static
 * IsTimeout and HttpStatusCode. Because those fields are static, two requests in flight overwrite
 * each other's results.
 */
using System;
using System.Collections;
using UnityEngine;
using GALTETOR.Views;

namespace GALTETOR.DataModels {
	
	public class GetHelper {
		
		public static bool IsTimeout;
		public static float TIMEOUT = 40f;
		public static int HttpStatusCode;
		
		public static Coroutine GetProgress (MonoBehaviour obj, WWW get, Loading ld = null) {
			HttpStatusCode = 0;
			return obj.StartCoroutine(Progress(obj, get, ld));
		}
		
		private static IEnumerator Progress (MonoBehaviour obj, WWW get, Loading ld = null) {
			
			IsTimeout = false;
			float requestTime = Time.time;

			while (!get.isDone)
			{
				// Time is measured from Time.time at the start. Past TIMEOUT seconds the loop
				// stops with IsTimeout set, and the header checks below still run.
				if (Time.time - requestTime < TIMEOUT) {
					yield return null;
				}else {
					IsTimeout = true;
					break;   
				}
				if (ld != null) {
					ld.Message = (int)(get.progress * 100) + "%";
				}
			}
			
			if (get.responseHeaders.ContainsKey("STATUS")) {
				string s = get.responseHeaders["STATUS"];
				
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
			
			// A KEEP-ALIVE header counts as 200 only when no status line came.
			if (HttpStatusCode == 0 && get.responseHeaders.ContainsKey("KEEP-ALIVE")) {
				HttpStatusCode = 200;
			}
			
			yield return null;
		}
	}
}

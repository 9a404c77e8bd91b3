using System;
using UnityEngine;

namespace GALTETOR.Utility
{
	/// <summary>
	/// The link the app was opened with ("scheme://host?query"), from Application.absoluteURL.
	/// Each link is handed out once: after its host was read, the same link gives null again.
	/// </summary>
	public static class CustomUrlSchemeAndroid
	{
		private static string _handled;
		private static Uri _current;

		public static string GetLaunchedUrlHost()
		{
			string url = Application.absoluteURL;
			if (string.IsNullOrEmpty(url) || url == _handled || !Uri.TryCreate(url, UriKind.Absolute, out _current)) {
				return null;
			}
			_handled = url;
			return _current.Host;
		}

		public static string GetLaunchedUrlQuery()
		{
			return _current == null ? null : _current.Query.TrimStart('?');
		}
	}
}

// Stand-in for the SocialConnector share-sheet plug-in: nothing is posted; it prints what would be
// shared (text, link, image path) and keeps the last share.
using UnityEngine;

public static class SocialConnector
{
	public static string LastText { get; private set; }
	public static string LastUrl { get; private set; }
	public static string LastImagePath { get; private set; }

	public static void Share(string text, string url, string textureUrl)
	{
		LastText = text;
		LastUrl = url;
		LastImagePath = textureUrl;
		Debug.Log("Share: " + string.Join(" | ", new[] { text, url, textureUrl }));
	}
}

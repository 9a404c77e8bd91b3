// Stand-in for the Kamcord video-recording plug-in: no video is made; it keeps the setup, the
// recording state, the last video's title and metadata, and ShowView prints what would be shown.
using System.Collections.Generic;
using UnityEngine;

public class Kamcord : MonoBehaviour
{
	public class KCMetadata
	{
		public readonly string Key;
		public readonly object Value;

		public KCMetadata(string key, string value) { Key = key; Value = value; }

		public KCMetadata(string key, int value) { Key = key; Value = value; }

		public KCMetadata(string key, double value) { Key = key; Value = value; }

		public KCMetadata(string tag) { Key = tag; }

		public override string ToString() { return Value == null ? Key : Key + "=" + Value; }
	}

	public static string AppName { get; private set; }
	public static string VideoTitle { get; private set; }
	public static readonly List<KCMetadata> Metadata = new List<KCMetadata>();
	private static bool _recording;

	public void SetupKey(string devKey, string devSecret, string appName)
	{
		AppName = appName;
	}

	public static bool IsRecording() { return _recording; }

	public static void StartRecording()
	{
		_recording = true;
		Metadata.Clear();
		VideoTitle = null;
	}

	public static void StopRecording() { _recording = false; }

	public static void SetVideoTitle(string title) { VideoTitle = title; }

	public static void AddMetadataToVideo(KCMetadata metadata) { Metadata.Add(metadata); }

	public static void ShowView()
	{
		Debug.Log("Kamcord view: " + (VideoTitle ?? "no video") + " [" + string.Join(", ", Metadata) + "]");
	}
}

/*
 * Downloads remote settings through StoreAPIs.Settings, once on Start and again on each Refresh,
 * and parses the trimmed JSON into SettingsResponse with JsonFx. Until a download succeeds, the
 * properties fall back to Define values or fixed defaults. After each successful parse it calls
 * hideCreatorWebButton when the creator web is off and showKamcordView when Kamcord settings are
 * present. Both delegates must be set before the download ends, or they are not called.
 */
using UnityEngine;
using System;
using System.Collections;
using JsonFx.Json;
using GALTETOR.API;

namespace GALTETOR.DataModels {

	public class OnlineSettings : MonoBehaviour
	{
		// 現在のクライアントアプリのバージョン
		private const string CurrentClientVersion = "1.5.0";

		// 設定情報
		private SettingsResponse _settings;

		public delegate void HideCreatorWebButton();
		public HideCreatorWebButton hideCreatorWebButton;

		public delegate void ShowKamcordView(KamcordSettings s);
		public ShowKamcordView showKamcordView;
		
		public bool Advertisement {
			get { 
				if (InReview) {
					return true;
				}
				if (_settings != null) {
					return _settings.Advertisement;
				}
	        	return Define.Advertise; 
			}
		}

		public int AdvertisementCount {
			get { 
				if (InReview) {
					return 0;
				}
				if (_settings != null) {
					return _settings.AdvertisementCount;
				}
	        	return Define.AdvertisementCount; 
			}
		}

		public string ReviewVersion {
			get {
				if (_settings != null) {
					return _settings.ReviewVersion;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Defaults to true before settings arrive, so the creator web stays enabled until a
		/// download turns it off.
		/// </summary>
		public bool CreatorWebEnabled {
			get {
				if (InReview) {
					return false;
				}
				if (_settings != null) {
	        		return _settings.CreatorWebEnabled; 
				}
				return true;
			}
		}

		/// <summary>
		/// Before any download this returns a new empty object, but after one it returns whatever
		/// the JSON gave, which may be null.
		/// </summary>
		public KamcordSettings KamcordSettings {
			get {
				if (_settings != null) {
					return _settings.KamcordSettings;
				}
				return new KamcordSettings();
			}
		}

		public bool InReview {
			get {
				return false;
			}
		}
		
		// お知らせ
		public Information Information {
			get {
				if (_settings != null) {
					return _settings.Information;
				}
				return null;
			}
		}

		void Start () {
			if (_settings == null) {
				StartCoroutine( GetSettings() );
			}
		}

		/// <summary>
		/// Each call starts another download; if two overlap, the one that finishes last sets
		/// _settings.
		/// </summary>
		public void Refresh () {
			StartCoroutine( GetSettings() );
		}
		
		private IEnumerator GetSettings () {
			WWW www = StoreAPIs.Settings ();

	        yield return www;

	        // On a network error _settings keeps its earlier value, or stays null.
	        if (www.error == null) {

				_settings = JsonReader.Deserialize<SettingsResponse> (www.text.Trim());
				if (!_settings.CreatorWebEnabled && hideCreatorWebButton != null) {
					hideCreatorWebButton ();
				}

				if (_settings.KamcordSettings != null && showKamcordView != null) {
					showKamcordView (_settings.KamcordSettings);
				}
	        }
		}
	}

	public class SettingsResponse
	{
		public bool Advertisement;
		public int AdvertisementCount;
		public string ReviewVersion;
		public bool CreatorWebEnabled;
		public KamcordSettings KamcordSettings;
		public Information Information;
	}

	public class KamcordSettings {
		public string DeveloperKey;
		public string DeveloperSecret;
		public string AppName;
		public bool KamcordEnabled;
	}

	public class Information {
		public string Key;
		public string Title;
		public string Message;
	}
}

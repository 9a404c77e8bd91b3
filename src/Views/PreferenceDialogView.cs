/*
 * Settings dialog that stores the BGM, sound effect and video toggles in PlayerPrefs as 1 or 0
 * under the keys BGM, SE and VIDEO. A missing key reads as 1, so every toggle starts on for a new
 * player. Start is virtual so that subclasses can add handlers after calling it.
 */
using GALTETOR;
using GALTETOR.API;
using GALTETOR.DataModels;
using GALTETOR.Pages;
using GALTETOR.Views;
using UnityEngine;

namespace GALTETOR.Views
{
	public class PreferenceDialogView : MonoBehaviour 
	{
		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private ToggleButton _bgmButton;
		
		[SerializeField]
		private ToggleButton _seButton;

		[SerializeField]
		private ToggleButton _videoButton;

		public virtual void Start()
		{
			EventDelegate.Add(_closeButton.onClick, ()=> { this.FadeClose(); });

			EventDelegate.Add(_bgmButton.onClick, ()=> { 
				PlayerPrefs.SetInt("BGM", _bgmButton.value ? 1 : 0);
				// Turning BGM off fades the music out at once, while turning it on only saves the
				// flag.
				if (_bgmButton.value == false)
				{
					AudioManager.Instance.FadeOutBGM();
				}
			});
			EventDelegate.Add(_seButton.onClick, ()=> { 
				PlayerPrefs.SetInt("SE", _seButton.value ? 1 : 0); 
			});
			EventDelegate.Add(_videoButton.onClick, ()=> { 
				PlayerPrefs.SetInt("VIDEO", _videoButton.value ? 1 : 0); 
				// The video toggle also fades a scene object, looked up by name, in or out over
				// 0.3 seconds, but only when that object exists.
				var obj = GameObject.Find("Kamcord(Clone)");
				if(obj != null)
				{
					TweenAlpha.Begin(obj, 0.3f, _videoButton.value ? 1 : 0);	
				}
			});

			var isBgm = PlayerPrefs.GetInt("BGM", 1) == 1;
			var isSe = PlayerPrefs.GetInt("SE", 1) == 1; 
			var isVideo = PlayerPrefs.GetInt("VIDEO", 1) == 1;
	
			_bgmButton.SetState(isBgm);
			_seButton.SetState(isSe);
			_videoButton.SetState(isVideo);

		}
	}
}

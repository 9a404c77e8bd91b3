using System.Collections;
using GALTETOR.DataModels;
using UnityEngine;

/// <summary>
/// Plays the BGM and sound effects of every scene, unless the player turned them off in the
/// preferences (PlayerPrefs "BGM" and "SE", 1 or missing = on).
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	/// <summary>
	/// Clip names in the order of Bgm.BgmList(), so a stored index plays its own track.
	/// </summary>
	private static readonly string[] BgmClips = {
		"battle1", "battle2", "battle3", "china", "dungeon1", "dungeon2", "dungeon3",
		"field1", "field2", "field3", "field4", "forest", "illusion1", "illusion2", "parade",
		"peaceful1", "peaceful2", "shop1", "shop2", "stately", "title", "town1", "town2", "town3", "winter"
	};

	private AudioSource _bgmSource;
	private AudioSource _seSource;

	public AudioSource AttachBGMSource {
		get {
			if (_bgmSource == null) {
				_bgmSource = gameObject.AddComponent<AudioSource>();
				_bgmSource.loop = true;
			}
			return _bgmSource;
		}
	}

	public void PlayBGM(string clipName)
	{
		if (PlayerPrefs.GetInt("BGM", 1) == 0) {
			return;
		}
		StopAllCoroutines();
		AttachBGMSource.clip = Resources.Load<AudioClip>("Sounds/BGM/" + clipName);
		AttachBGMSource.volume = 1f;
		AttachBGMSource.Play();
	}

	public void PlayBGM(int index)
	{
		PlayBGM(BgmClips[index]);
	}

	/// <summary>
	/// The clip of a sound effect is named after its SoundEffect value in lower case ("sword1").
	/// </summary>
	public void PlaySE(SoundEffect se)
	{
		if (PlayerPrefs.GetInt("SE", 1) == 0) {
			return;
		}
		if (_seSource == null) {
			_seSource = gameObject.AddComponent<AudioSource>();
		}
		_seSource.clip = Resources.Load<AudioClip>("Sounds/SE/" + se.ToString().ToLower());
		_seSource.Play();
	}

	public void PlaySE(int index)
	{
		PlaySE((SoundEffect)index);
	}

	public void FadeOutBGM()
	{
		StopAllCoroutines();
		StartCoroutine(FadeOut(1f));
	}

	IEnumerator FadeOut(float duration)
	{
		const float step = 0.05f;
		float start = AttachBGMSource.volume;
		for (float t = 0f; t < duration; t += step) {
			AttachBGMSource.volume = start * (1f - t / duration);
			yield return new WaitForSeconds(step);
		}
		AttachBGMSource.Stop();
	}
}

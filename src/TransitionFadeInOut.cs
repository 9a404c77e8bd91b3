/*
 * Fades a full-screen panel to black, to clear, or to dark red for a death, and returns the
 * running coroutine so callers can wait for the fade to finish. Each fade tweens the panel alpha
 * and the sprite colour together over the same duration, which is 0.6 seconds unless a duration is
 * given.
 */
using UnityEngine;
using System.Collections;

public class TransitionFadeInOut : MonoBehaviour {
	[SerializeField]
	private UIPanel _panel;
	[SerializeField]
	private UISprite _sprite;

	public Coroutine FadeOutScreen()
	{
		return StartCoroutine(FadeScreen(1f, Color.black));
	}

	public Coroutine FadeOutScreen(float duration)
	{
		return StartCoroutine(FadeScreen(1f, Color.black, duration));
	}

	public Coroutine FadeInScreen()
	{
		return StartCoroutine(FadeScreen(0f, Color.clear));
	}

	public Coroutine DeathScreen()
	{
		return StartCoroutine(FadeScreen(1f, new Color(0.4f, 0, 0), 1.5f));
	}

	IEnumerator FadeScreen(float alpha, Color c, float duration = 0.6f)
	{
		// Every call adds a 640 by 1136 box collider to the panel, covering the screen so that
		// input under the panel is caught while the fade runs.
		var col = _panel.gameObject.AddComponent<BoxCollider>();
		col.size = new Vector3(640, 1136, 0);
		TweenAlpha.Begin(_panel.gameObject, duration, alpha);
		TweenColor.Begin(_sprite.gameObject, duration, c);
		yield return new WaitForSeconds(duration);
	}
}

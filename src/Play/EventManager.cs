/*
 * Plays a list of events on screen and lets the player skip them. Each EventProcess call creates a
 * fresh CancelToken and starts the event coroutine. The skip button cancels that token, and
 * ShowPicture fades the picture texture in or out.
 */
using GALTETOR.DataModels;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace GALTETOR.Play
{
	public partial class EventManager : MonoBehaviour
	{
		[SerializeField]
		private GameObject _talkPrefab;

		[SerializeField]
		private GameObject _messagePrefab;

		[SerializeField]
		private GameObject _shopPrefab;

		[SerializeField]
		private UITexture _texture;

		[SerializeField]
		private UIButton _skipButton;
		public UIButton SkipButton {
			get { return _skipButton; }
		}

		/// <summary>
		/// Replaced on each EventProcess call, so the skip button acts on the run in progress.
		/// </summary>
		private CancelToken _cancelToken;

		private void Start()
		{
			EventDelegate.Add(_skipButton.onClick, () =>
			{
				if (!_cancelToken.IfThrowCancelRequest())
				{
					_cancelToken.Cancel();
				}
			});
		}

		public Coroutine EventProcess(List<EventModel> e)
		{
			_cancelToken = new CancelToken();

			return StartCoroutine(EventProcessIterator(e));
		}

		private IEnumerator ShowPicture(bool fadeIn)
		{
			var alpha = _texture.GetComponent<AnimatedAlpha>();
			var now = alpha.alpha;
			// Steps alpha by 0.1 every 0.01 seconds and stops only once it is past 1 or below 0,
			// so the last value written lies just beyond that bound.
			while (true)
			{
				// 移動
				now += fadeIn ? 0.1f : -0.1f;
				alpha.alpha = now;

				yield return new WaitForSeconds(0.01f);

				if (fadeIn && now > 1f)
				{
					break;
				}
				else if (!fadeIn && now < 0f)
				{
					break;
				}
			}
		}
	}
}

/*
 * Shows a paged conversation in which each page has text, a face sprite and the side the face is
 * on. It returns a coroutine that completes after the last page is tapped through or the cancel
 * token stops it. ShowTalk instantiates the prefab under root, and SetText resets to page 0 and
 * starts TalkIterator. The tap handler in Start either finishes the typewriter or advances
 * _currentPage, which the iterator checks every frame.
 */
using GALTETOR;
using GALTETOR.API;
using GALTETOR.DataModels;
using UnityEngine;
using System.Collections;

namespace GALTETOR.Play
{
	public class TalkWindow : MonoBehaviour 
	{
		[SerializeField]
		private UISprite _faceSprite;

		[SerializeField]
		private UILabel _messageLabel;

		[SerializeField]
		private UIButton _tapRect;

		[SerializeField]
		private GameObject _faceContainer;

		[SerializeField]
		private TypewriterEffect _typeWriterEffect;

		private Talks[] _talks;

		private int _currentPage = 0;

		// Use this for initialization
		void Start () 
		{
			EventDelegate.Add(_tapRect.onClick, ()=> {
				if (_typeWriterEffect.isActive)
				{
					_typeWriterEffect.Finish();
				}
				else
				{
					SetPage(++_currentPage);
				}
			});
		}
			
		private Coroutine SetText(Talks[] talks, CancelToken ct)
		{
			_talks = talks;
			_currentPage = 0;
			SetPage(_currentPage);
			return StartCoroutine(TalkIterator(ct));
		}

		IEnumerator TalkIterator(CancelToken ct)
		{

			while (_currentPage < _talks.Length && !ct.IfThrowCancelRequest())
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.2f);
			this.FadeClose();
			StopAllCoroutines();
		}

		void SetPage(int page)
		{
			if (page >= _talks.Length)
			{
				return;
			}
			var talk = _talks[page];
			// Right moves the face container to x 220 and Left to x -220, both at y 54. Any other
			// side leaves the container where the previous page put it.
			if(talk.FaceSide == FaceSide.Right)
			{
				_faceContainer.transform.localPosition = new Vector2(220, 54);
			}else if(talk.FaceSide == FaceSide.Left)
			{
				_faceContainer.transform.localPosition = new Vector2(-220, 54);
			}
			// FaceId is padded to two digits, so FaceId 3 selects the sprite face03 and FaceId 12
			// selects face12.
			_faceSprite.spriteName = string.Format("face" + talk.FaceId.ToString("00"));
			_typeWriterEffect.onFinished.Clear();
			_messageLabel.text = talk.Talk;
			_typeWriterEffect.ResetToBeginning();
		}

		public static Coroutine ShowTalk(Talks[] talks, GameObject root, GameObject prefab, CancelToken ct)
		{
			var obj = NGUITools.AddChild(root, prefab);
			var window = obj.GetComponent<TalkWindow>();
			return window.SetText(talks, ct);

		}
	}

	public class Talks
	{
		public int FaceId;
		public string Talk;
		public FaceSide FaceSide;
	}
}

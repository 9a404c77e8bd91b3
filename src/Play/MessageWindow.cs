/*
 * Shows a paged list of text messages in a window created from a prefab, and returns a coroutine
 * that ends once every page has been tapped through or the cancel token stops it. ShowMessage
 * creates the window, and SetText resets paging and starts TalkIterator. Each tap either completes
 * the typewriter animation or advances _currentPage, which the iterator polls every frame.
 */
using GALTETOR;
using GALTETOR.API;
using GALTETOR.DataModels;
using UnityEngine;
using System.Collections;

namespace GALTETOR.Play
{
	public class MessageWindow : MonoBehaviour 
	{
		[SerializeField]
		private UILabel _messageLabel;

		[SerializeField]
		private UIButton _tapRect;

		[SerializeField]
		private TypewriterEffect _typeWriterEffect;

		private Message[] _messages;

		private int _currentPage = 0;

		// Use this for initialization
		void Start () 
		{
			// A tap during typing only finishes the current page, and the next tap advances.
			// Advancing past the last page is what ends the loop in TalkIterator.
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
			
		private Coroutine SetText(Message[] messages, CancelToken ct)
		{
			_messages = messages;
			_currentPage = 0;
			SetPage(_currentPage);
			return StartCoroutine(TalkIterator(ct));
		}

		IEnumerator TalkIterator(CancelToken ct)
		{

			// The loop also ends early when IfThrowCancelRequest returns true.
			while (_currentPage < _messages.Length && !ct.IfThrowCancelRequest())
			{
				yield return null;
			}
			yield return new WaitForSeconds(0.2f);
			this.FadeClose();
			StopAllCoroutines();
		}

		void SetPage(int page)
		{
			// This guard lets the tap handler push _currentPage up to Length without an index
			// error; that value is what TalkIterator waits for.
			if (page >= _messages.Length)
			{
				return;
			}
			var message = _messages[page];
			_typeWriterEffect.onFinished.Clear();
			_messageLabel.text = message.Text;
			_typeWriterEffect.ResetToBeginning();
		}

		public static Coroutine ShowMessage(Message[] message, GameObject root, GameObject prefab, CancelToken ct)
		{
			var obj = NGUITools.AddChild(root, prefab);
			var window = obj.GetComponent<MessageWindow>();
			return window.SetText(message, ct);

		}
	}

	public class Message
	{
		public string Text;
	}
}

using System.Collections;
using UnityEngine;

namespace GALTETOR.Views
{
	public enum CreateProjectTypeResponse
	{
		Sample,
		New,
		Cancel
	}

	/// <summary>
	/// Asks how an empty slot is made: from the sample project, as a new empty project, or not at
	/// all. The buttons show only while an answer is awaited.
	/// </summary>
	public class CreateProjectConfirmView : MonoBehaviour
	{
		[SerializeField] private UIButton _sampleButton;
		[SerializeField] private UIButton _newButton;
		[SerializeField] private UIButton _cancelButton;

		public CreateProjectTypeResponse? Response { get; private set; }

		void Awake()
		{
			EventDelegate.Add(_sampleButton.onClick, () => Response = CreateProjectTypeResponse.Sample);
			EventDelegate.Add(_newButton.onClick, () => Response = CreateProjectTypeResponse.New);
			EventDelegate.Add(_cancelButton.onClick, () => Response = CreateProjectTypeResponse.Cancel);
			Show(false);
		}

		public Coroutine AwaitResponse()
		{
			Response = null;
			Show(true);
			return StartCoroutine(AwaitResponseIterator());
		}

		IEnumerator AwaitResponseIterator()
		{
			while (!Response.HasValue) {
				yield return null;
			}
			Show(false);
		}

		void Show(bool s)
		{
			_sampleButton.gameObject.SetActive(s);
			_newButton.gameObject.SetActive(s);
			_cancelButton.gameObject.SetActive(s);
		}
	}
}

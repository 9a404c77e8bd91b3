/*
 * Sets the title, fades its panel in after 0.6 s, holds it for 3 s, then fades it out. Callers can
 * yield the returned coroutine, which ends after 3.8 s.
 */
using System.Collections;
using UnityEngine;

namespace GALTETOR.Views
{
	public class DungeonTitleView : MonoBehaviour
	{
		[SerializeField]
		private UILabel _titleLabel;

		[SerializeField]
		private UIPanel _panel;

		public Coroutine ShowTitle(string title)
		{
			_titleLabel.text = title;
			return StartCoroutine(ShowTitleEnumerator());
		}

		private IEnumerator ShowTitleEnumerator()
		{
			yield return new WaitForSeconds(0.6f);
			TweenAlpha.Begin(_panel.gameObject, 0.3f, 1f);
			yield return new WaitForSeconds(3f);
			TweenAlpha.Begin(_panel.gameObject, 0.3f, 0f);
			yield return new WaitForSeconds(0.2f);
		}
	}
}

using System.Collections;
using UnityEngine;

namespace GALTETOR.Views
{
	/// <summary>
	/// While the button is held, runs the action again and again (after a short delay).
	/// </summary>
	public class HoldPressBtn : MonoBehaviour
	{
		private System.Action _action;
		private bool _pressed;

		public void SetActionHoldPress(System.Action action)
		{
			_action = action;
		}

		void OnPress(bool pressed)
		{
			_pressed = pressed;
			StopAllCoroutines();
			if (pressed)
			{
				StartCoroutine(Repeat());
			}
		}

		IEnumerator Repeat()
		{
			yield return new WaitForSeconds(0.5f);
			while (_pressed)
			{
				if (_action != null)
				{
					_action();
				}
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
}

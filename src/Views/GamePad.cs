/*
 * Turns joystick and button input into calls on public EventDelegate lists that other code fills.
 * Start wires each control once. The joystick also keeps CurrentDirection and CursorPressed up to
 * date for code that reads them.
 */
using System.Collections.Generic;
using GALTETOR.DataModels;
using UnityEngine;

namespace GALTETOR.Views
{
	public class GamePad : MonoBehaviour
	{
		[SerializeField]
		private UIButton _atkButton;

		[SerializeField]
		private UIButton _atk2Button;

		[SerializeField]
		private UIButton _normalButton;

		[SerializeField]
		private UIButton _stepsButton;

		[SerializeField]
		private UIJoystick _stick;

		public Camera _camera;

		private bool _onPressed;

		public bool CursorPressed;

		public Direction CurrentDirection;

		public List<EventDelegate> onAtk = new List<EventDelegate>();

		public List<EventDelegate> onAtk2 = new List<EventDelegate>();

		public List<EventDelegate> onNormal = new List<EventDelegate>();

		public List<EventDelegate> onSteps = new List<EventDelegate>();

		public List<EventDelegate> release = new List<EventDelegate>();

		private void Start()
		{
			_stick.onJoyStick += delegate(Direction? d)
			{
				// A null direction means release: the release handlers run before CursorPressed is
				// cleared, so they still see it as true.
				if (d.HasValue)
				{
					CurrentDirection = d.Value;
					CursorPressed = true;
				}
				else
				{
					EventDelegate.Execute(release);
					CursorPressed = false;
				}
			};
			// The lists are read when a button fires, so handlers added after Start still run.
			EventDelegate.Add(_atkButton.onClick, delegate
			{
				EventDelegate.Execute(onAtk);
			});
			EventDelegate.Add(_atk2Button.onClick, delegate
			{
				EventDelegate.Execute(onAtk2);
			});
			EventDelegate.Add(_normalButton.onClick, delegate
			{
				EventDelegate.Execute(onNormal);
			});
			EventDelegate.Add(_stepsButton.onClick, delegate
			{
				EventDelegate.Execute(onSteps);
			});
			// With a HoldPressBtn on the steps button, holding it fires onSteps as well as a click
			// does.
			if (_stepsButton.GetComponent<HoldPressBtn>() != null)
			{
				_stepsButton.GetComponent<HoldPressBtn>().SetActionHoldPress(delegate
				{
					EventDelegate.Execute(onSteps);
				});
			}
		}
	}
}

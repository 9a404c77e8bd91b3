// Stand-in for the NGUI UI library (UIInput, with this game's addition Text): keeps an input's
// text, shows it on its label, runs onChange when it changes and onSubmit when it is submitted.
// There is no keyboard: the host types by setting value and calling Submit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	/// <summary>The input whose onChange or onSubmit list is running, null otherwise.</summary>
	public static UIInput current;

	/// <summary>The label that shows the text.</summary>
	public UILabel label;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	private string mValue = string.Empty;

	/// <summary>
	/// The text. Setting it shows it on the label and, when it changed, runs onChange with
	/// UIInput.current set to this input.
	/// </summary>
	public string value
	{
		get { return mValue; }
		set
		{
			string text = value ?? string.Empty;
			bool changed = text != mValue;
			mValue = text;
			if (label != null)
			{
				label.text = text;
			}
			if (changed)
			{
				Run(onChange);
			}
		}
	}

	/// <summary>This game's addition: the same as value.</summary>
	public string Text
	{
		get { return value; }
		set { this.value = value; }
	}

	/// <summary>Runs onSubmit with UIInput.current set to this input (the Enter key).</summary>
	public void Submit()
	{
		Run(onSubmit);
	}

	private void Run(List<EventDelegate> list)
	{
		UIInput previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(list);
		}
		finally
		{
			current = previous;
		}
	}
}

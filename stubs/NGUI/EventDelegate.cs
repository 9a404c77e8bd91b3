// Stand-in for the NGUI UI library (EventDelegate): keeps NGUI's callback lists, adding a callback
// once and running a list in order.
using System.Collections.Generic;
using UnityEngine;

/// <summary>One parameterless callback in an NGUI event list (onClick, onChange, onFinished…).</summary>
public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	/// <summary>Runs the callback, if there is one.</summary>
	public void Execute()
	{
		if (mCallback != null)
		{
			mCallback();
		}
	}

	/// <summary>
	/// Appends the callback to the list unless an equal callback (same method on the same target)
	/// is already in it; returns the list's delegate for that callback.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		if (list == null)
		{
			Debug.LogWarning("EventDelegate.Add: the list is null");
			return null;
		}
		foreach (EventDelegate d in list)
		{
			if (d != null && d.mCallback != null && d.mCallback.Equals(callback))
			{
				return d;
			}
		}
		var added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	/// <summary>
	/// Runs every delegate of the list in order. The list may change while it runs (a handler
	/// clears it or adds to it): the delegates that were in it when it started are the ones run.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null || list.Count == 0)
		{
			return;
		}
		foreach (EventDelegate d in list.ToArray())
		{
			if (d != null)
			{
				d.Execute();
			}
		}
	}
}

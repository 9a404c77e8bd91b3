// Stand-in for the NGUI UI library (UITweener, TweenAlpha, TweenPosition, TweenColor): keeps the
// tweens' timing. A tween moves its value from where it was to the target over its duration, a
// frame at a time with Time.deltaTime, ends exactly on the target and then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A value moved over time; it runs while enabled and turns itself off when it ends.</summary>
public abstract class UITweener : MonoBehaviour
{
	/// <summary>Seconds from the start value to the target; 0 or less sets the target at once.</summary>
	public float duration = 1f;

	/// <summary>Run once each time the tween reaches its target.</summary>
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private float mElapsed;

	/// <summary>Sets the value for a point of the way: 0 = from, 1 = exactly to.</summary>
	protected abstract void Sample(float factor);

	/// <summary>Gets (or adds) the tween of type T on go, ready to start from its current value.</summary>
	protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
	{
		T[] found = go.GetComponents<T>();
		T tween = found.Length > 0 ? found[0] : go.AddComponent<T>();
		tween.duration = duration;
		tween.mElapsed = 0f;
		return tween;
	}

	/// <summary>Starts the tween: at once when its duration is 0 or less, else frame by frame.</summary>
	protected void Play()
	{
		if (duration <= 0f)
		{
			Finish();
			return;
		}
		enabled = true;
	}

	private void Update()
	{
		mElapsed += Time.deltaTime;
		// A small tolerance keeps float sums of deltaTime from needing an extra frame.
		if (mElapsed >= duration - 1E-05f)
		{
			Finish();
		}
		else
		{
			Sample(mElapsed / duration);
		}
	}

	private void Finish()
	{
		Sample(1f);
		enabled = false;
		EventDelegate.Execute(onFinished);
	}
}

/// <summary>Tweens the alpha of the UIRect (UIWidget or UIPanel) on its object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private float mValue = 1f;

	/// <summary>The alpha of the object's UIRect; without one, the tween's own value.</summary>
	public float value
	{
		get
		{
			UIRect rect = Rect();
			return rect != null ? rect.alpha : mValue;
		}
		set
		{
			mValue = value;
			UIRect rect = Rect();
			if (rect != null)
			{
				rect.alpha = value;
			}
		}
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Prepare<TweenAlpha>(go, duration);
		tween.from = tween.value;
		tween.to = alpha;
		tween.Play();
		return tween;
	}

	protected override void Sample(float factor)
	{
		value = factor >= 1f ? to : from + (to - from) * factor;
	}

	private UIRect Rect()
	{
		UIRect[] rects = gameObject.GetComponents<UIRect>();
		return rects.Length > 0 ? rects[0] : null;
	}
}

/// <summary>Tweens the object's local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Prepare<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.Play();
		return tween;
	}

	protected override void Sample(float factor)
	{
		transform.localPosition = factor >= 1f ? to : from + (to - from) * factor;
	}
}

/// <summary>Tweens the colour of the UIWidget on its object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	private Color mValue = Color.white;

	/// <summary>The colour of the object's UIWidget; without one, the tween's own value.</summary>
	public Color value
	{
		get
		{
			UIWidget widget = Widget();
			return widget != null ? widget.color : mValue;
		}
		set
		{
			mValue = value;
			UIWidget widget = Widget();
			if (widget != null)
			{
				widget.color = value;
			}
		}
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor tween = Prepare<TweenColor>(go, duration);
		tween.from = tween.value;
		tween.to = color;
		tween.Play();
		return tween;
	}

	protected override void Sample(float factor)
	{
		if (factor >= 1f)
		{
			value = to;
			return;
		}
		value = new Color(
			from.r + (to.r - from.r) * factor,
			from.g + (to.g - from.g) * factor,
			from.b + (to.b - from.b) * factor,
			from.a + (to.a - from.a) * factor);
	}

	private UIWidget Widget()
	{
		UIWidget[] widgets = gameObject.GetComponents<UIWidget>();
		return widgets.Length > 0 ? widgets[0] : null;
	}
}

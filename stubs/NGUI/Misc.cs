// Stand-in for the NGUI UI library (NGUITools, Localization, UICamera, UIScrollView, SpringPanel,
// UICenterOnChild, TypewriterEffect, AnimatedAlpha): keeps NGUITools.AddChild's placing of a
// prefab copy, the language setting (no text table ships: a key is its own text), the typewriter's
// finish, and the values of the rest. Nothing is drawn, scrolled or touched.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// A copy of prefab placed under parent: local position zero, scale one, the parent's layer.
	/// The copy keeps the name Instantiate gives it.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}
}

/// <summary>The UI language. No text table ships, so a key comes back as its own text.</summary>
public static class Localization
{
	private static string mLanguage = "English";

	/// <summary>The current language ("Japanese", "Chinese", "English").</summary>
	public static string language
	{
		get { return mLanguage; }
		set { mLanguage = value; }
	}

	/// <summary>The text of the key in the current language: the key itself.</summary>
	public static string Get(string key)
	{
		return key;
	}
}

/// <summary>
/// NGUI's event camera. There is no pointer: the host clicks buttons directly, so the touch state
/// stays at its start values.
/// </summary>
public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	private static readonly Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();

	/// <summary>The camera on the first UICamera's object, or null.</summary>
	public static Camera mainCamera
	{
		get
		{
			UICamera ui = FindObjectOfType<UICamera>();
			if (ui == null)
			{
				return null;
			}
			Camera[] cameras = ui.gameObject.GetComponents<Camera>();
			return cameras.Length > 0 ? cameras[0] : null;
		}
	}

	/// <summary>The camera of the last event (the main UI camera: there are no events).</summary>
	public static Camera currentCamera
	{
		get { return mainCamera; }
	}

	public static RaycastHit lastHit;

	public static Vector3 lastWorldPosition;

	public static int currentTouchID = -1;

	public static MouseOrTouch currentTouch = new MouseOrTouch();

	/// <summary>The state of that touch (made on first use).</summary>
	public static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch touch;
		if (!mTouches.TryGetValue(id, out touch))
		{
			touch = new MouseOrTouch();
			mTouches[id] = touch;
		}
		return touch;
	}
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>Nothing scrolls, so there is no position to reset.</summary>
	public void ResetPosition()
	{
	}
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();
}

/// <summary>Centres a scroll view on a child; nothing scrolls, so it never finishes centring.</summary>
public class UICenterOnChild : MonoBehaviour
{
	/// <summary>Called when centring finishes.</summary>
	public SpringPanel.OnFinished onFinished;

	private GameObject mCenteredObject;

	/// <summary>The child centred last, or null.</summary>
	public GameObject centeredObject
	{
		get { return mCenteredObject; }
	}

	/// <summary>Centres the child (at once: nothing scrolls) and runs onFinished.</summary>
	public void CenterOn(Transform target)
	{
		mCenteredObject = target.gameObject;
		if (onFinished != null) onFinished();
	}
}

/// <summary>A click on the item centres it in the UICenterOnChild above it.</summary>
public class UICenterOnClick : MonoBehaviour
{
	void OnClick()
	{
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			UICenterOnChild center = t.GetComponents<UICenterOnChild>().FirstOrDefault();
			if (center != null)
			{
				if (center.enabled) center.CenterOn(transform);
				return;
			}
		}
	}
}

/// <summary>
/// Types a label's text out. Nothing is drawn, so typing takes one frame: ResetToBeginning starts
/// it, and the next frame's Update (or Finish) ends it and runs onFinished once.
/// </summary>
public class TypewriterEffect : MonoBehaviour
{
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool mActive;
	private int mStartFrame;

	/// <summary>True while the text is being typed.</summary>
	public bool isActive
	{
		get { return mActive; }
	}

	/// <summary>Starts typing the text from its beginning.</summary>
	public void ResetToBeginning()
	{
		mActive = true;
		mStartFrame = Time.frameCount;
	}

	/// <summary>Shows the whole text at once and runs onFinished, if typing was on.</summary>
	public void Finish()
	{
		if (!mActive)
		{
			return;
		}
		mActive = false;
		EventDelegate.Execute(onFinished);
	}

	private void Update()
	{
		if (mActive && Time.frameCount > mStartFrame)
		{
			Finish();
		}
	}
}

/// <summary>Keeps an alpha and applies it (0 to 1) to the UIRect on its object each frame.</summary>
public class AnimatedAlpha : MonoBehaviour
{
	public float alpha = 1f;

	private void LateUpdate()
	{
		UIRect[] rects = gameObject.GetComponents<UIRect>();
		if (rects.Length > 0)
		{
			rects[0].alpha = Mathf.Clamp01(alpha);
		}
	}
}

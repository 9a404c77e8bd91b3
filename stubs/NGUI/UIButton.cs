// Stand-in for the NGUI UI library (UIButtonColor, UIButton, with this game's additions Se,
// onPressed/onHover/onNormal and ExclusiveFlag): keeps a button's state and sprites, and on a
// click, when enabled, plays its sound effect and runs its onClick list. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A button's visual state (normal, hover, pressed, disabled) and its normal tint.</summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public Color defaultColor = Color.white;

	private State mState = State.Normal;

	/// <summary>The state last set.</summary>
	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>Keeps the new state (no colour is tweened: nothing is drawn).</summary>
	public virtual void SetState(State state, bool instant)
	{
		mState = state;
	}
}

/// <summary>
/// A clickable button. A click arrives as the "OnClick" message on its object (the host sends it);
/// it does something only while the button is enabled.
/// </summary>
public class UIButton : UIButtonColor
{
	/// <summary>The button whose onClick list is running, null otherwise.</summary>
	public static UIButton current;

	/// <summary>
	/// This game's addition: cleared by the game to release NGUI's exclusive-button lock. The
	/// stand-in has no such lock, so it only keeps the value.
	/// </summary>
	public static bool ExclusiveFlag;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>This game's addition: run when the button turns pressed.</summary>
	public List<EventDelegate> onPressed = new List<EventDelegate>();

	/// <summary>This game's addition: run when the button turns hovered.</summary>
	public List<EventDelegate> onHover = new List<EventDelegate>();

	/// <summary>This game's addition: run when the button turns back to normal.</summary>
	public List<EventDelegate> onNormal = new List<EventDelegate>();

	/// <summary>
	/// This game's addition: the sound effect played on a click. Cursor1 is the game's default
	/// decide sound (SystemModel.Se_Decide = 12); cancel buttons set Cancel6.
	/// </summary>
	public GALTETOR.DataModels.SoundEffect Se = GALTETOR.DataModels.SoundEffect.Cursor1;

	private string mNormalSprite;
	private string mPressedSprite;

	/// <summary>
	/// The sprite shown in the normal state. Until it is set it is the name of the UISprite on the
	/// button's own object, if it has one.
	/// </summary>
	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null)
			{
				UISprite sprite = OwnSprite();
				if (sprite != null)
				{
					return sprite.spriteName;
				}
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			if (this.state == State.Normal)
			{
				ShowSprite(value);
			}
		}
	}

	/// <summary>The sprite shown in the pressed state.</summary>
	public string pressedSprite
	{
		get { return mPressedSprite; }
		set
		{
			mPressedSprite = value;
			if (this.state == State.Pressed)
			{
				ShowSprite(value);
			}
		}
	}

	/// <summary>Enabled, and its collider enabled when the object has one.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider[] colliders = gameObject.GetComponents<Collider>();
			return colliders.Length == 0 || colliders[0].enabled;
		}
	}

	/// <summary>
	/// Keeps the state, shows the state's sprite on the button's own UISprite, and runs
	/// onPressed, onHover or onNormal when the state changes to that one.
	/// </summary>
	public override void SetState(State state, bool instant)
	{
		State before = this.state;
		base.SetState(state, instant);
		if (state == State.Normal)
		{
			ShowSprite(mNormalSprite);
		}
		else if (state == State.Pressed)
		{
			ShowSprite(mPressedSprite);
		}
		if (before == state)
		{
			return;
		}
		if (state == State.Pressed)
		{
			EventDelegate.Execute(onPressed);
		}
		else if (state == State.Hover)
		{
			EventDelegate.Execute(onHover);
		}
		else if (state == State.Normal)
		{
			EventDelegate.Execute(onNormal);
		}
	}

	/// <summary>
	/// The click: when the button is enabled, plays Se through the scene's AudioManager (if there
	/// is one) and runs onClick with UIButton.current set to this button.
	/// </summary>
	protected virtual void OnClick()
	{
		if (!isEnabled)
		{
			return;
		}
		AudioManager audio = UnityEngine.Object.FindObjectOfType(typeof(AudioManager)) as AudioManager;
		if (audio != null)
		{
			audio.PlaySE(Se);
		}
		UIButton previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onClick);
		}
		finally
		{
			current = previous;
		}
	}

	private UISprite OwnSprite()
	{
		UISprite[] sprites = gameObject.GetComponents<UISprite>();
		return sprites.Length > 0 ? sprites[0] : null;
	}

	private void ShowSprite(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName))
		{
			return;
		}
		UISprite sprite = OwnSprite();
		if (sprite != null)
		{
			sprite.spriteName = spriteName;
		}
	}
}

// Stand-in for the NGUI UI library (UIRect, UIWidget, UILabel, UISprite, UITexture, UIPanel,
// UIRoot, UIAtlas, UIWidgetContainer): keeps each widget's values (text, sprite, colour, alpha,
// size, depth, clipping) and draws nothing.
using UnityEngine;

/// <summary>Base of NGUI's containers of widgets (buttons, grids, tables).</summary>
public abstract class UIWidgetContainer : MonoBehaviour
{
}

/// <summary>Something laid out on the UI: a widget or a panel.</summary>
public abstract class UIRect : MonoBehaviour
{
	private float mAlpha = 1f;

	/// <summary>The UIRoot above this rectangle (on its own object or a parent), or null.</summary>
	public UIRoot root
	{
		get
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIRoot[] found = t.gameObject.GetComponents<UIRoot>();
				if (found.Length > 0)
				{
					return found[0];
				}
			}
			return null;
		}
	}

	public virtual float alpha
	{
		get { return mAlpha; }
		set { mAlpha = value; }
	}
}

/// <summary>The top of an NGUI hierarchy; the height the UI is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>The game's screen height (640 x 1136).</summary>
	public int manualHeight = 1136;
}

public class UIWidget : UIRect
{
	private Color mColor = Color.white;
	private int mWidth = 100;
	private int mHeight = 100;
	private int mDepth;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	/// <summary>The alpha of the widget's colour.</summary>
	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Nothing is drawn, so there is no pixel size to match.</summary>
	public virtual void MakePixelPerfect()
	{
	}
}

public class UILabel : UIWidget
{
	private string mText = string.Empty;

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}

	/// <summary>No text is laid out, so no link is ever under a point.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		return null;
	}
}

public class UISprite : UIWidget
{
	private UIAtlas mAtlas;
	private string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UITexture : UIWidget
{
	private Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}

/// <summary>A panel: alpha and depth for its widgets, and a clip area.</summary>
public class UIPanel : UIRect
{
	private int mDepth;
	private Vector2 mClipOffset;
	private float mClipX;
	private float mClipY;
	private float mClipWidth;
	private float mClipHeight;

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>Keeps the clip area (centre x, y and size).</summary>
	public void SetRect(float x, float y, float width, float height)
	{
		mClipX = x;
		mClipY = y;
		mClipWidth = width;
		mClipHeight = height;
	}
}

/// <summary>A sprite sheet; only its material is kept.</summary>
public class UIAtlas : MonoBehaviour
{
	public Material spriteMaterial = new Material((Shader)null);
}

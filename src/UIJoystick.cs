/*
 * Turns a touch on a UI widget into a virtual joystick. Pressing records the touch, and each frame
 * the touch position is measured from the widget's screen center, clamped to a radius, scaled into
 * position and mapped to one of eight directions, whose cursor sprite is lit. The chosen
 * direction, or null inside a small dead zone, goes to onJoyStick. Screen center, radius and a hit
 * plane are computed on the first press and reused afterward.
 */
using UnityEngine;
using GALTETOR.DataModels;

[RequireComponent(typeof(UIWidget), typeof(BoxCollider))]

public class UIJoystick : MonoBehaviour
{	
	/// <summary>
	/// Receives null when the stick is in the dead zone, including right after release, and
	/// otherwise one of eight directions.
	/// </summary>
	public delegate void OnJoyStick(Direction? direction);
	
	public UISprite joystickSprite;
	/// <summary>
	/// Offset of the stick from center divided by the radius, so each axis stays within [-1, 1].
	/// </summary>
	public Vector2 position;
	public bool isNormalize;
	
	/// <summary>
	/// -10 marks that no touch currently owns the joystick.
	/// </summary>
	private int touchId = -10;
	private bool isPressed;
	private bool isInitialized;
	
	private UIWidget widget;
	private Plane plane;
	private Vector2 innerPosition;
	private Vector2 centerPosition;
	private Vector2 lastPosition;
	
	private float radius;

	#region Inspector
	[SerializeField]
	private UISprite _upCursor;
	[SerializeField]
	private UISprite _downCursor;
	[SerializeField]
	private UISprite _rightCursor;
	[SerializeField]
	private UISprite _leftCursor;
	[SerializeField]
	private UISprite _upRightCursor;
	[SerializeField]
	private UISprite _upLeftCursor;
	[SerializeField]
	private UISprite _downRightCursor;
	[SerializeField]
	private UISprite _downLeftCursor;
	#endregion
	
	public OnJoyStick onJoyStick;

	#region メソッド
	private void OnEnable()
	{
		widget = GetComponent<UIWidget>();
	}
	
	private void Initialize()
	{
		centerPosition = UICamera.mainCamera.WorldToScreenPoint(this.transform.position);
		// Half the widget height, converted from UI root units to screen pixels; e.g. a
		// 200-unit-high widget with manualHeight 640 on a 1280-pixel screen gives 100 * 1280 / 640
		// = 200 pixels.
		radius = widget.height * 0.5f * Screen.height / widget.root.manualHeight;
		
		Transform t = UICamera.currentCamera.transform;
		// The plane faces the UI camera and passes through the first press's hit point; in
		// ApplyMovement, a ray that misses it suppresses the callback.
		plane = new Plane(t.rotation * Vector3.back, UICamera.lastHit.point);
		
		isInitialized = true;
	}
	
	private void OnPress(bool pressed)
	{
		if (pressed)
		{
			if (!isInitialized) Initialize();
			touchId = UICamera.currentTouchID;
			
			innerPosition = UICamera.currentTouch.pos;
			ApplyMovement();
			
			isPressed = true;
		}
		else
		{
			// Only the touch that started the press can release it; releases from other touches
			// are ignored.
			if (touchId == UICamera.currentTouchID)
			{
				touchId = -10;
				ClearPosition();
				isPressed = false;
			}
		}
	}
	
	private void Update()
	{
		if (isPressed)
		{
			// Only touch IDs -1 and 0 are followed frame by frame; any other touch keeps the
			// position it had at press time until release.
			if (touchId != -1 && touchId != 0) return;
			innerPosition = UICamera.GetTouch(touchId).pos;
			ApplyMovement();
		}
	}
	
	private void ClearPosition()
	{
		// Returns the stick to center and reruns ApplyMovement, so every cursor goes back to its
		// idle sprite and the dead-zone null is reported.
		position = Vector3.zero;
		innerPosition = centerPosition;
		ApplyMovement();
	}
	
	private void ApplyMovement()
	{
		Vector2 delta = innerPosition - centerPosition;
		
		// Without normalization each axis is clamped on its own, so square corners are reachable:
		// delta (150, 150) with radius 100 becomes (100, 100), while normalization would give
		// about (70.7, 70.7).
		if (!isNormalize)
		{
			//軸ごとに制限する場合
			if (delta.x > radius) delta.x = radius;
			if (delta.x < -radius) delta.x = -radius;
			if (delta.y > radius) delta.y = radius;
			if (delta.y < -radius) delta.y = -radius;
		} else {
			//円内に制限する場合
			if (delta.magnitude > radius) delta = delta.normalized * radius;
		}
		
		position.x = delta.x / radius;
		position.y = delta.y / radius;
		
		// Writes the clamped point back so the ray and the distance checks below use the limited
		// position.
		innerPosition = centerPosition + delta;
		Ray ray = UICamera.currentCamera.ScreenPointToRay(innerPosition);
		float dist = 0;
		
		// All eight cursors are reset to idle on every call, before at most one is lit below.
		_upCursor.spriteName = "key_pad2";
		_rightCursor.spriteName = "key_pad2";
		_leftCursor.spriteName = "key_pad2";
		_downCursor.spriteName = "key_pad2";
		_upRightCursor.spriteName = "key_pad2_naname";
		_upLeftCursor.spriteName = "key_pad2_naname";
		_downRightCursor.spriteName = "key_pad2_naname";
		_downLeftCursor.spriteName = "key_pad2_naname";

		_upCursor.MakePixelPerfect();
		_rightCursor.MakePixelPerfect();
		_leftCursor.MakePixelPerfect();
		_downCursor.MakePixelPerfect();
		_upRightCursor.MakePixelPerfect();
		_upLeftCursor.MakePixelPerfect();
		_downRightCursor.MakePixelPerfect();
		_downLeftCursor.MakePixelPerfect();

		if (plane.Raycast(ray, out dist))
		{
			Direction? direction = null;

			// 中心点と入力点の距離を算出
			float distance = Vector2.Distance(innerPosition, centerPosition);
			// Dead zone: a squared normalized length under 0.02, which is within about 14% of the
			// radius, reports null and lights nothing.
			if(position.x*position.x+position.y*position.y<0.02)
			{
				if (onJoyStick != null) 
				{	
					this.onJoyStick(direction);
				}
				return;
			}

			// 右を0度として入力方向の角度を算出
			float rotate = Mathf.Atan2(position.y, position.x) * 180 / Mathf.PI;
			// Atan2 in degrees gives -180 to 180 with right as 0, split into eight 45-degree
			// sectors centered on the axes; e.g. position (0.5, 0.5) gives 45, the up-right
			// sector, and Left covers both ends, 157.5 to 180 and -180 to -157.5.
			if(-1 *22.5 <= rotate && rotate < 22.5)
			{
				// 右
				_rightCursor.spriteName = "key_pad2_Active";
				_rightCursor.MakePixelPerfect();
				direction = Direction.Right;
			}
			else if( 22.5 <= rotate && rotate < 22.5*3)
			{
				// A diagonal needs the point to be more than 60 screen pixels from center; a
				// closer point in a diagonal sector falls back to the nearer axis, split at the
				// sector's midline, so 30 degrees at 40 pixels gives Right and 50 degrees gives
				// Up.
				if(distance > 60f)
				{
					//右上
					_upRightCursor.spriteName = "key_pad2_naname_Active";
					_upRightCursor.MakePixelPerfect();
					direction = Direction.UpRight;
				}else{
					if(22.5<=rotate && rotate < 22.5*2)
					{
						// 右
						_rightCursor.spriteName = "key_pad2_Active";
						_rightCursor.MakePixelPerfect();
						direction = Direction.Right;
					}else{
						// 上
						_upCursor.spriteName = "key_pad2_Active";
						_upCursor.MakePixelPerfect();
						direction = Direction.Up;
					}
				}
			}
			else if( 22.5 *3 <= rotate && rotate < 22.5*5)
			{
				// 上
				_upCursor.spriteName = "key_pad2_Active";
				_upCursor.MakePixelPerfect();
				direction = Direction.Up;
			}
			else if( 22.5 *5 <= rotate && rotate < 22.5*7)
			{
				if(distance > 60f)
				{
					//左上
					_upLeftCursor.spriteName = "key_pad2_naname_Active";
					_upLeftCursor.MakePixelPerfect();
					direction = Direction.UpLeft;
				}else{
					if(22.5*5 <= rotate && rotate < 22.5*6)
					{
						// 上
						_upCursor.spriteName = "key_pad2_Active";
						_upCursor.MakePixelPerfect();
						direction = Direction.Up;
					}else{
						// 左
						_leftCursor.spriteName = "key_pad2_Active";
						_leftCursor.MakePixelPerfect();
						direction = Direction.Left;
					}
				}
			}
			else if( 22.5 *7 <= rotate && rotate < 180)
			{
				// 左
				_leftCursor.spriteName = "key_pad2_Active";
				_leftCursor.MakePixelPerfect();
				direction = Direction.Left;
			}
			else if( -180 <= rotate && rotate < 22.5*-7)
			{
				// 左
				_leftCursor.spriteName = "key_pad2_Active";
				_leftCursor.MakePixelPerfect();
				direction = Direction.Left;
			}
			else if( 22.5 *-7 <= rotate && rotate < 22.5*-5)
			{
				if(distance > 60f)
				{
					//左下
					_downLeftCursor.spriteName = "key_pad2_naname_Active";
					_downLeftCursor.MakePixelPerfect();
					direction = Direction.DownLeft;
				}else{
					if(22.5*-7 <= rotate && rotate < 22.5*-6)
					{
						// 左
						_leftCursor.spriteName = "key_pad2_Active";
						_leftCursor.MakePixelPerfect();
						direction = Direction.Left;
					}else{
						// 下
						_downCursor.spriteName = "key_pad2_Active";
						_downCursor.MakePixelPerfect();
						direction = Direction.Down;
					}
				}
			}
			else if( -5 *22.5 <= rotate && rotate < -3 *22.5)
			{
				// 下
				_downCursor.spriteName = "key_pad2_Active";
				_downCursor.MakePixelPerfect();
				direction = Direction.Down;
			}
			else if( -3 *22.5 <= rotate && rotate < -1 *22.5)
			{
				if(distance > 60f)
				{
					//右下
					_downRightCursor.spriteName = "key_pad2_naname_Active";
					_downRightCursor.MakePixelPerfect();
					direction = Direction.DownRight;
				}else{
					if(-3 *22.5 <= rotate && rotate < -2 *22.5)
					{
						// 下
						_downCursor.spriteName = "key_pad2_Active";
						_downCursor.MakePixelPerfect();
						direction = Direction.Down;
					}else{
						// 右
						_rightCursor.spriteName = "key_pad2_Active";
						_rightCursor.MakePixelPerfect();
						direction = Direction.Right;
					}
				}
			}
			// Reported once per call, after the sprites are set; when the ray misses the plane, no
			// callback is made at all.
			if (onJoyStick != null) this.onJoyStick(direction);
		}
	}
	#endregion
}

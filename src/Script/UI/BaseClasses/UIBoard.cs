using UnityEngine;

/// @brief UIBoard 클래스
public class UIBoard : UIPin
{	/// @brief 화면 크기에 대한 상대 크기인지 여부 지정
	public bool _IsScreenBaseSize = false;
	/// @brief 버튼 여부
	public bool _IsButton = false;
	/// @brief 눌린 버튼 여부
	public bool _IsBePressed = false;

	/// @brief BoxCollider 캐싱
	protected Collider _cachedCollider = null;

	/// @brief 마지막 화면 크기에 대한 상대 크기 여부
	protected bool _lastIsScreenBaseSize = false;
	/// @brief 마지막 버튼 여부
	protected bool _lastIsButton = false;
	/// @brief 마지막 눌러짐 여부
	protected bool _lastIsBePressed = false;
	/// @brief 눌린 버튼 크기 비율
	protected float _bePressedScale = 1.0f;

	/// @brief BoardUI를 초기화한다.
	/// @param parent 부모 UIEntity 객체
	public override void Initialise(UIEntity parent)
	{
		// Returns when _cachedTransform is already set, so a repeated call adds no second
		// BoxCollider.
		if (_cachedTransform)
		{
			return;
		}

		InitialiseEssential(parent);

		_type = UI_TYPE.Board;

		_cachedCollider = gameObject.AddComponent<BoxCollider>();
		// On a new board _lastIsButton is still false here, so the collider starts disabled. A
		// board with _IsButton set enables it in UpdateIsButton on the first UpdateEntity.
		_cachedCollider.enabled = _lastIsButton;
	}

	/// @brief 변경된 정보를 갱신한다.
	/// @param forceUpdate 강제 업데이트 여부
	public override void UpdateEntity(UIDirty forceUpdate)
	{
		CheckForceUpdate(forceUpdate);

		// Order matters, because each flag update raises dirty flags that later steps read.
		// UpdateIsScreenBaseSize marks size dirty for UpdateSize, and UpdateIsBePressed marks
		// scale dirty for UpdateScale. UpdateSize leaves size dirty, so UpdatePivot then
		// recomputes the pivot from the new _scaledSize.
		UpdateIsAutoAdjustPosition();
		UpdateIsAutoAdjustSize();
		UpdateIsScreenBasePosition();
		UpdateIsScreenBaseSize();
		UpdateIsButton();
		UpdateIsBePressed();
		UpdateSize();
		UpdatePivot();
		UpdatePosition();
		UpdateAngles();
		UpdateScale();
	}

	/// @brief 화면 상대 크기 여부를 갱신하고 갱신된 경우 true 반환
	/// @return 갱신된 경우 true 반환
	protected virtual bool UpdateIsScreenBaseSize()
	{
		if (_lastIsScreenBaseSize == _IsScreenBaseSize)
		{
			return false;
		}
		_dirty._IsDirtySize = true;
		_lastIsScreenBaseSize = _IsScreenBaseSize;
		return true;
	}

	/// @brief 버튼 여부를 갱신하고 갱신된 경우 true 반환
	/// @return 갱신된 경우 true 반환
	protected virtual bool UpdateIsButton()
	{
		if (_lastIsButton == _IsButton)
		{
			return false;
		}
		_lastIsButton = _IsButton;

		// 갱신된 정보에 따라 버튼에 관한 것을 갱신한다.
		_cachedCollider.enabled = _lastIsButton;
		if (_lastIsButton)
		{
			gameObject.layer = LayerMask.NameToLayer(UIString.LAYER_UI_BUTTON);
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer(UIString.LAYER_UI);
			(_cachedCollider as BoxCollider).size = _scaledSize * UIVariable._ScreenPerUnit;
		}

		return true;
	}

	/// @brief 눌림 여부를 갱신하고 갱신된 경우 true 반환
	/// @return 갱신된 경우 true 반환
	protected virtual bool UpdateIsBePressed()
	{
		// Pressing is tracked only for buttons; while the board is not a button, _lastIsBePressed
		// keeps its last value.
		if (_lastIsButton == false)
		{
			return false;
		}

		if (_lastIsBePressed == _IsBePressed)
		{
			return false;
		}
		_dirty._IsDirtyScale = true;
		_lastIsBePressed = _IsBePressed;

		return true;
	}

	/// @brief 크기를 갱신하고 갱신된 경우 true 반환
	/// @return 갱신된 경우 true 반환
	protected virtual bool UpdateSize()
	{
		if ((_lastSize == _Size)
		    && (_dirty._IsDirtySize == false))
		{
			return false;
		}
		// Sizes are rounded before being stored in _lastSize, so 10.4 becomes 10 and later
		// compares as unchanged.
		_Size.x = Mathf.Round(_Size.x);
		_Size.y = Mathf.Round(_Size.y);

		_dirty._IsDirtySize = true;
		_lastSize = _Size;
		
		// 크기를 계산한다.
		_scaledSize = _Size;
		if (_lastIsAutoAdjustSize)
		{
			if (_lastIsScreenBaseSize)
			{
				_scaledSize.x *= UIVariable._ScreenWidthRelativeScale;
				_scaledSize.y *= UIVariable._ScreenHeightRelativeScale;
			}
			else
			{
				_scaledSize *= UIVariable._RelativeScale;
			}
		}
		// A negative relative scale would give a negative size, so both axes are clamped to zero.
		if (_scaledSize.x < 0.0f)
		{
			_scaledSize.x = 0.0f;
		}
		if (_scaledSize.y < 0.0f)
		{
			_scaledSize.y = 0.0f;
		}

		(_cachedCollider as BoxCollider).size = _scaledSize * UIVariable._ScreenPerUnit;
		// This uses the unscaled width. A 128-wide board gives 1 - (640 / 128) * 0.02 = 0.9, and a
		// 640-wide board gives 0.98, so narrower boards shrink more when pressed.
		_bePressedScale = 1.0f - ((UIConst.BASE_SCREEN_WIDTH / _lastSize.x) * UIConst.DOWNED_BUTTON_SIZE_RATIO);
		return true;
	}

	/// @brief 축을 갱신하고 갱신된 경우 true 반환
	/// @return 갱신된 경우 true 반환
	protected override bool UpdatePivot()
	{
		if ((_lastPivot == _Pivot)
		    && (_dirty._IsDirtySize == false))
		{
			return false;
		}
		_dirty._IsDirtyPosition = true;
		_lastPivot = _Pivot;

		_pixelPivot = Vector3.zero;
		// Centre keeps a zero offset. Other pivots shift by half the scaled size toward the
		// opposite edge: x is +0.5 for left pivots and -0.5 for right ones, and y is -0.5 for top
		// pivots and +0.5 for bottom ones.
		if (_Pivot != UI_PIVOT.Centre)
		{
			// 현재 축의 x축을 계산한다.
			switch (_lastPivot)
			{
			// 왼쪽으로 피벗
			case UI_PIVOT.TopLeft:
			case UI_PIVOT.Left:
			case UI_PIVOT.BottomLeft:
				_pixelPivot.x = 0.5f;
			break;
				// 오른쪽으로 피벗
			case UI_PIVOT.TopRight:
			case UI_PIVOT.Right:
			case UI_PIVOT.BottomRight:
				_pixelPivot.x = -0.5f;
			break;
				// Top, Bottom, Centre
			default:
				_pixelPivot.x = 0.0f;
			break;
			}

			// 현재 축의 y축을 계산한다.
			switch (_lastPivot)
			{
			// 위쪽으로 피벗
			case UI_PIVOT.TopLeft:
			case UI_PIVOT.Top:
			case UI_PIVOT.TopRight:
				_pixelPivot.y = -0.5f;
			break;
			// 아래쪽으로 피벗
			case UI_PIVOT.BottomLeft:
			case UI_PIVOT.Bottom:
			case UI_PIVOT.BottomRight:
				_pixelPivot.y = 0.5f;
			break;
			// Left, Right, Centre
			default:
				_pixelPivot.y = 0.0f;
			break;
			}
		}
		_pixelPivot = Math.Multiply(_pixelPivot, _scaledSize);

		return true;
	}

	/// @brief 크기를 갱신하고 갱신된 경우 true 반환
	/// @return 갱신된 경우 true 반환
	protected override bool UpdateScale()
	{
		if ((_lastScale == _Scale)
		    && (_dirty._IsDirtyScale == false))
		{
			return false;
		}
		_lastScale = _Scale;

		// 크기 정보를 갱신한다.
		Vector3 scale = _lastScale;
		// Only x and y of _Scale are used; the z scale stays 1.
		scale.z = 1.0f;
		_cachedTransform.localScale = scale;

		if (_lastIsButton)
		{
			// While pressed, the transform is shrunk by _bePressedScale and the collider is
			// enlarged by its inverse, so the clickable area keeps its unpressed size. At 0.9 a
			// 100-wide collider becomes about 111, which the transform brings back to 100.
			UpdateBePressedScale();
		}

		return true;
	}

	/// @brief 버튼 눌림 여부에 따른 크기를 갱신한다.
	protected virtual void UpdateBePressedScale()
	{
		// 충돌체의 크기를 갱신한다.
		(_cachedCollider as BoxCollider).size = _scaledSize * UIVariable._ScreenPerUnit;

		// 눌렀을 때 크기 변화가 없으면 그대로 반환한다.
		if (_lastIsBePressed == false)
		{
			return;
		}

		// 눌렀을 때 갱신한 크기로 transform의 크기를 갱신한다.
		_cachedTransform.localScale *= _bePressedScale;
		// 눌려 있는 크기만큼 충돌체의 크기를 크게 만든다.
		(_cachedCollider as BoxCollider).size /= _bePressedScale;
	}

	/// @brief 보정된 오프셋 위치 값을 반환한다.
	/// @return 보정된 오프셋 위치 값을 반환한다.
	protected Vector3 GetOddAdjustedOffset()
	{
		Vector3 oddAdjust = Vector3.zero;
		// Centred axes with an odd rounded size get a -0.5 shift, so a Centre board 51 wide and 40
		// high gets x -0.5 and y 0. Corner pivots centre no axis and get no shift.
		switch (_lastPivot)
		{
		case UI_PIVOT.Left:
		case UI_PIVOT.Right:
			if ((Mathf.Round(_scaledSize.y) % 2) != 0.0f)
			{
				oddAdjust.y -= 0.5f;
			}
			break;
		case UI_PIVOT.Top:
		case UI_PIVOT.Bottom:
			if ((Mathf.Round(_scaledSize.x) % 2) != 0.0f)
			{
				oddAdjust.x -= 0.5f;
			}
			break;
		case UI_PIVOT.Centre:
			if ((Mathf.Round(_scaledSize.x) % 2) != 0.0f)
			{
				oddAdjust.x -= 0.5f;
			}
			if ((Mathf.Round(_scaledSize.y) % 2) != 0.0f)
			{
				oddAdjust.y -= 0.5f;
			}
			break;
		}
		return (oddAdjust * UIVariable._ScreenPerUnit);
	}
}

/*
 * Base UI entity that places a transform from a pivot, a pixel position, angles, scale and alpha.
 * Each public field has a _last copy, and UpdateEntity touches the Transform only when a value
 * differs or a dirty flag is set. The flag updates run first, so they can mark position dirty
 * before UpdatePivot and UpdatePosition read it. Positions are pixel offsets from the pivot,
 * scaled by UIVariable factors and converted to world units.
 */
using UnityEngine;

public class UIPin : UIEntity
{
	public		bool		_IsScreenBasePosition			= false;
		protected	bool	_lastIsScreenBasePosition			= false;
	public		bool		_IsAutoAdjustPosition			= true;
	public		bool		_IsAutoAdjustSize				= true;

		protected	UI_PIVOT	_lastPivot						= UI_PIVOT.Centre;

		protected	Vector3		_lastPosition					= Vector3.zero;
		protected	Vector3		_lastAngles						= Vector3.zero;
		protected	Vector2		_lastScale						= Vector2.zero;
		protected	Vector2		_lastSize						= Vector2.zero;
		protected	Vector2		_scaledSize						= Vector2.zero;

		protected	Color		_lastColour						= Color.white;

		protected	bool		_lastIsAutoAdjustPosition		= true;
		protected	bool		_lastIsAutoAdjustSize			= true;

	public override void Initialise( UIEntity parent )
	{
		if( _cachedTransform ) return;

		InitialiseEssential( parent );

		_type = UI_TYPE.Pin;
	}
	
	public override void UpdateEntity( UIDirty forceUpdate=null )
	{
		CheckForceUpdate( forceUpdate );

		UpdateIsAutoAdjustPosition();
		UpdateIsScreenBasePosition();
		UpdatePivot();
		UpdatePosition();
		UpdateAngles();
		UpdateScale();
		UpdateAlpha();
	}

	/// <summary>
	/// Uses the main camera to find where the world point appears on screen and keeps the current
	/// depth. Under auto-adjust, dividing by _RelativeScale cancels the multiplication
	/// UpdatePosition applies.
	/// </summary>
	public virtual void WorldToUIPosition( Vector3 worldPosition )
	{
		Vector2 uiVector = (Vector2)UIManager.GetMainCamera().WorldToScreenPoint( worldPosition );

		if( _IsAutoAdjustPosition ) uiVector /= UIVariable._RelativeScale;

		float depth = _Position.z;
		_Position = (Vector3)uiVector;
		_Position.z = depth;
	}

	protected virtual bool UpdateIsAutoAdjustPosition()
	{
		if( _lastIsAutoAdjustPosition == _IsAutoAdjustPosition ) return false;

		_dirty._IsDirtyPosition = true;
		_lastIsAutoAdjustPosition = _IsAutoAdjustPosition;

		return true;
	}

	protected virtual bool UpdateIsAutoAdjustSize()
	{
		if( _lastIsAutoAdjustSize == _IsAutoAdjustSize ) return false;

		_dirty._IsDirtySize = true;
		_lastIsAutoAdjustSize = _IsAutoAdjustSize;

		return true;
	}

	protected virtual bool UpdateIsScreenBasePosition()

	{
		if( _lastIsScreenBasePosition == _IsScreenBasePosition ) return false;

		_dirty._IsDirtyPosition = true;
		_lastIsScreenBasePosition = _IsScreenBasePosition;

		return true;
	}


	/// <summary>
	/// Converts the pivot into a pixel offset from screen centre; at 1280x720, TopRight gives
	/// (640,360), Left gives (-640,0) and Centre gives (0,0). _originalPixelPivot keeps this
	/// screen-relative value. Only pins go further: they become relative to the parent's pivot, or,
	/// with no parent, shift by half a pixel on Windows platforms.
	/// </summary>
	protected virtual bool UpdatePivot()
	{
		if( _lastPivot == _Pivot && !_dirty._IsDirtyPosition ) return false;

		_dirty._IsDirtyPosition = true;
		_lastPivot = _Pivot;

		float width = Screen.width;
		float height = Screen.height;
		Vector2 screen = new Vector2( width, height ) * 0.5f;

		_pixelPivot = new Vector3( screen.x, screen.y, 0 );

		if( _Pivot != UI_PIVOT.Centre )
		{
			switch( _Pivot )
			{
				case UI_PIVOT.TopRight:
				case UI_PIVOT.Right:
				case UI_PIVOT.BottomRight:
				_pixelPivot.x = width;
				break;

				case UI_PIVOT.Top:
				case UI_PIVOT.Bottom:
				_pixelPivot.x = screen.x;
				break;

				default:
				_pixelPivot.x = 0;
				break;
			}

			switch( _Pivot )
			{
				case UI_PIVOT.TopLeft:
				case UI_PIVOT.Top:
				case UI_PIVOT.TopRight:
				_pixelPivot.y = height;
				break;

				case UI_PIVOT.Left:
				case UI_PIVOT.Right:
				_pixelPivot.y = screen.y;
				break;

				default:
				_pixelPivot.y = 0;
				break;
			}
		}

		_pixelPivot.x = Mathf.RoundToInt( _pixelPivot.x - screen.x );
		_pixelPivot.y = Mathf.RoundToInt( _pixelPivot.y - screen.y );

		_originalPixelPivot = _pixelPivot;
		if( _type != UI_TYPE.Pin ) return true;

		if( _parentEntity != null )
		{
			_pixelPivot -= _parentEntity.OriginalPixelPivot;
		}
		else
		{
			switch( Application.platform )
			{
				case RuntimePlatform.WindowsPlayer:
				case RuntimePlatform.WindowsWebPlayer:
				case RuntimePlatform.WindowsEditor:
				_pixelPivot.x -= 0.5f;
				_pixelPivot.y += 0.5f;
				break;
			}
		}

		return true;
	}

	/// <summary>
	/// Example: _Position (100,50), _RelativeScale 1.5, pivot (640,360) and height 720 give scaled
	/// (150,75). Adding the pivot gives (790,435), and multiplying by 1/360 gives about
	/// (2.19,1.21). z passes through unscaled, and _lastIsScreenBasePosition was already refreshed
	/// earlier in the same pass.
	/// </summary>
	protected virtual bool UpdatePosition()
	{
		if( _lastPosition == _Position && !_dirty._IsDirtyPosition ) return false;

		_dirty._IsDirtyPosition = true;
		_lastPosition = _Position;
		_scaledPosition = _Position;

		// Rounding happens before scaling, so the scaled result can be fractional.
		_scaledPosition.x = Mathf.RoundToInt( _scaledPosition.x );
		_scaledPosition.y = Mathf.RoundToInt( _scaledPosition.y );

		if( _IsAutoAdjustPosition )
		{
			if( _lastIsScreenBasePosition )
			{
				_scaledPosition.x *= UIVariable._ScreenWidthRelativeScale;
				_scaledPosition.y *= UIVariable._ScreenHeightRelativeScale;
			}
			else
			{
				_scaledPosition *= UIVariable._RelativeScale;
			}
		}

		Vector3 localPosition = (_scaledPosition + _pixelPivot) * UIVariable._ScreenPerUnit;
		localPosition.z = _lastPosition.z;

		_cachedTransform.localPosition = localPosition;

		return true;
	}

	protected virtual bool UpdateAngles()
	{
		if( _lastAngles == _Angles ) return false;

		_lastAngles = _Angles;
		_cachedTransform.localEulerAngles = _lastAngles;

		return true;
	}

	protected virtual bool UpdateScale()
	{
		if( _lastScale == _Scale ) return false;

		_lastScale = _Scale;
		Vector3 scale = (Vector3)_lastScale;
		// Only x and y come from _Scale; z stays 1.
		scale.z = 1;
		_cachedTransform.localScale = scale;
			
		return true;
	}

	/// <summary>
	/// Alpha is not applied to any renderer here. It is stored in _resultAlpha and children are
	/// flagged to refresh theirs.
	/// </summary>
	protected virtual bool UpdateAlpha()
	{
		if( _lastColour.a == _Colour.a && !_dirty._IsDirtyAlpha ) return false;

		_childrenDirty._IsDirtyAlpha = true;
		_resultAlpha = _lastColour.a = _Colour.a;

		return true;
	}
}

/*
 * Keeps one hidden manager object that owns the orthographic UI camera, a registry of the UI
 * entities created through it, and the screen-derived scale factors stored in UIVariable. Most
 * public static entry points call Initialise first. Initialise builds the manager, camera and
 * scale values on first use and rebuilds them from scratch once the manager object has been
 * destroyed. Entities are created, copied with their type-specific fields and animations, and
 * looked up through the registry, and the bulk setters walk it to change flags on every entry.
 * UpdateTouch casts a ray from the UI camera through the controller point and records which entity
 * went down and which came up, so CheckDownUp can report a press and release on the same entity.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
	private static	GameObject					_managerObject = null;
	/// <summary>
	/// Unity's overloaded bool test on this field in Initialise is false both before creation and
	/// after the object is destroyed, and either case triggers a full rebuild.
	/// </summary>
	private static	UIManager					_uiManager = null;

	/// <summary>
	/// Holds every entity made by CreateEntity, and so by CopyEntity. Entries leave only through
	/// RemoveEntity or Clear, and lookup, bulk setters and forced updates all walk this list.
	/// </summary>
	private static	List<UIEntity>				_childEntities = new List<UIEntity>();
	/// <summary>
	/// _downedEntity is set only on a Down hit and cleared on an Up hit. _previousDownedEntity
	/// keeps the value it had before the latest Down or Up, so CheckDownUp can compare it with
	/// _uppedEntity.
	/// </summary>
	private static	UIEntity					_touchedEntity = null;
	private static	UIEntity					_uppedEntity = null;
	private static	UIEntity					_downedEntity = null;
	private static	UIEntity					_previousDownedEntity = null;

	private static	Camera						_cachedMainCamera = null;
	private static	Camera						_cachedUICamera = null;
	private static	Transform					_cachedTransform = null;

	/// <summary>
	/// The screen size last seen by UpdateScreenSize; starting at zero makes its first call
	/// recompute.
	/// </summary>
	private static	int							_lastScreenWidth = 0;
	private static	int							_lastScreenHeight = 0;

	/// <summary>
	/// Returns at once while the manager exists. Otherwise it clears all static state, creates the
	/// manager GameObject and cameras through Create, then computes UIVariable from the current
	/// screen.
	/// </summary>
	public static void Initialise()
	{
		if( _uiManager ) return;

		Clear();

		_managerObject = new GameObject( UIString.UI_MANAGER );
		_uiManager = _managerObject.AddComponent<UIManager>(); 
		_uiManager.Create();

		UpdateUIVariables();
	}

	public static Camera GetMainCamera()
	{
		Initialise();
		return _cachedMainCamera;
	}

	public static Transform GetTransform()
	{
		Initialise();
		return _cachedTransform;
	}

	/// <summary>
	/// Initialise runs before the parent check because it is what sets Type. With a null parent
	/// only a Pin survives; any other type is destroyed and null is returned, so every registered
	/// non-Pin entity has a parent.
	/// </summary>
	public static T CreateEntity<T>( UIEntity parent, string name ) where T : UIPin
	{
		Initialise();

		GameObject entity = new GameObject();
		T component = entity.AddComponent<T>();
		component.Initialise( parent );

		if( (parent == null) && (component.Type != UI_TYPE.Pin) )
		{
			GameObject.Destroy( entity );
			return null;
		}

		component.name = name;

		if( parent != null )
		{
			// Pins always take the parent's pivot; other types take it only when the parent has
			// _IsInheritPivot set.
			if( (component.Type == UI_TYPE.Pin) ||
				((component.Type != UI_TYPE.Pin) && (parent._IsInheritPivot)) )
			{
				component._Pivot = parent._Pivot;
			}
		}

		_childEntities.Add( component );

		return component;
	}

	/// <summary>
	/// Clones original as a new T under the same parent, then copies the shared UIPin fields, then
	/// type-specific fields as far down the class chain as both objects share, then each animation.
	/// If the name clashes, copying "Back" as "Back" yields "Back(copied)".
	/// </summary>
	public static T CopyEntity<T>( UIPin original, string name ) where T : UIPin
	{
		Initialise();

		if( original == null ) return null;
		if( original.name == name ) name = original.name + "(copied)";
		

		T entity = CreateEntity<T>( original.ParentEntity, name );

		entity._Pivot = original._Pivot;
		entity._Position = original._Position;
		entity._Angles = original._Angles;
		entity._Scale = original._Scale;
		entity._Size = original._Size;
		entity._Colour = original._Colour;
		entity._IsAutoUpdate = original._IsAutoUpdate;
		entity._IsInheritPivot = original._IsInheritPivot;

		entity._IsAutoAdjustPosition = original._IsAutoAdjustPosition;
		entity._IsAutoAdjustSize = original._IsAutoAdjustSize;
		entity._IsScreenBasePosition = original._IsScreenBasePosition;

		// original.Type picks the branch, and each break stops as soon as either side lacks the
		// next level of fields.
		switch( original.Type )
		{
			case UI_TYPE.Text:
			case UI_TYPE.StyledText:
			{
				if( entity.Type != UI_TYPE.Text && entity.Type != UI_TYPE.StyledText ) break;

				UIText originalText = original as UIText;
				UIText copiedText = entity as UIText;

				copiedText._Alignment = originalText._Alignment;
				copiedText._Text = originalText._Text;
				copiedText._LineSpacing = originalText._LineSpacing;
				copiedText._WordwrapWidth = originalText._WordwrapWidth;
				copiedText._IsWordwrap = originalText._IsWordwrap;

				if( original.Type != UI_TYPE.StyledText ) break;
				if( entity.Type != UI_TYPE.StyledText ) break;

				UIStyledText originalStyledText = original as UIStyledText;
				UIStyledText copiedStyledText = entity as UIStyledText;

				copiedStyledText._StylePosition = originalStyledText._StylePosition;
				copiedStyledText._StyleColour = originalStyledText._StyleColour;
			}
			break;

			default:
			{
				// Pins carry no board fields and a text target cannot take image fields, so both
				// cases stop here.
				if( original.Type == UI_TYPE.Pin || entity.Type == UI_TYPE.Pin ) break;
				if( entity.Type == UI_TYPE.Text || entity.Type == UI_TYPE.StyledText ) break;
	
				UIBoard originalBoard = original as UIBoard;
				UIBoard copiedBoard = entity as UIBoard;

				copiedBoard._IsScreenBaseSize = originalBoard._IsScreenBaseSize;
				copiedBoard._IsButton = originalBoard._IsButton;

				if( original.Type == UI_TYPE.Board || entity.Type == UI_TYPE.Board ) break;

				// A RoundImage original copied into a plain Round target copies only _Smoothness.
				if( original.Type == UI_TYPE.Round || original.Type == UI_TYPE.RoundImage )
				{
					UIRound originalround = original as UIRound;
					UIRound copiedround = entity as UIRound;

					copiedround._Smoothness = originalround._Smoothness;

					if( entity.Type == UI_TYPE.Round ) break;

					UIRoundImage originalroundimage = original as UIRoundImage;
					UIRoundImage copiedroundimage = entity as UIRoundImage;

					copiedroundimage._Texture = originalroundimage._Texture;
					copiedroundimage._IsUseColourAdd = originalroundimage._IsUseColourAdd;
					copiedroundimage._IsUseAlpha = originalroundimage._IsUseAlpha;
				}
				else
				{
					UIImage originalimage = original as UIImage;
					UIImage copiedimage = entity as UIImage;

					copiedimage._Texture = originalimage._Texture;
					copiedimage._IsUseAlpha = originalimage._IsUseAlpha;
		
					if( original.Type == UI_TYPE.Image || entity.Type == UI_TYPE.Image ) break;

					UISprite originalsprite = original as UISprite;
					UISprite copiedsprite = entity as UISprite;

					copiedsprite._SpriteSize = originalsprite._SpriteSize;
					copiedsprite._FrameInterval = originalsprite._FrameInterval;
					copiedsprite._SpriteIndex = originalsprite._SpriteIndex;
					copiedsprite._IsAnimateSprite = originalsprite._IsAnimateSprite;

					// Fill settings are copied only when both sides are FilledSprite.
					if( original.Type != UI_TYPE.FilledSprite ) break;
					if( entity.Type != UI_TYPE.FilledSprite ) break;

					UIFilledSprite originalfilledimage = original as UIFilledSprite;
					UIFilledSprite copiedfilledimage = entity as UIFilledSprite;

					copiedfilledimage._FillType = originalfilledimage._FillType;
					copiedfilledimage._FillAmount = originalfilledimage._FillAmount;
					copiedfilledimage._IsFillUp = originalfilledimage._IsFillUp;
				}
			}
			break;
		}

		UIAnimation animation = null;

		for( int i=0; i<original.UIAnimationCount; ++i )
		{
			animation = original.GetAnimation(i);

			if( animation == null ) continue;

			CopyUIAnimation( entity, animation, animation.Name );
		}
	
		return entity;
	}
	
	/// <summary>
	/// A null parent returns null before anything is created. Otherwise the copy is made as above,
	/// can take the new parent's pivot, and is then reparented.
	/// </summary>
	public static T CopyEntity<T>( UIPin original, UIPin parent, string name, bool isCopyPivot=true ) where T : UIPin
	{
		if( parent == null ) return null;

		T entity = CopyEntity<T>(original, name);
		if( isCopyPivot ) entity._Pivot = parent._Pivot;
		entity.SetParent( parent );

		return entity;
	}

	/// <summary>
	/// Only unregisters the entity; its GameObject is not touched here. It drops out of lookups,
	/// bulk setters and forced updates.
	/// </summary>
	public static void RemoveEntity( UIEntity entity )
	{
		if( entity == null ) return;

		Initialise();

		if(_childEntities.Contains(entity)) _childEntities.Remove(entity);
	}

	/// <summary>
	/// Returns the first registered entity with that GameObject name, or null; duplicate names
	/// resolve to the earliest registered.
	/// </summary>
	public static UIEntity GetEntity( string name )
	{
		Initialise();

		UIEntity entity = _childEntities.Find
		(
			delegate( UIEntity child )
			{
				return (child.name == name);
			}
		);

		return entity;
	}

	public static UIAnimation CreateUIAnimation( UIPin linkingEntity, string name )
	{
		return CopyUIAnimation( linkingEntity, null, name );
	}

	/// <summary>
	/// Clones original when one is given. With a null linkingEntity the animation is still
	/// returned, but it is not attached to anything.
	/// </summary>
	public static UIAnimation CopyUIAnimation( UIPin linkingEntity, UIAnimation original, string name )
	{
		Initialise();

		UIAnimation animation = new UIAnimation();

		if( original != null ) animation.Initialise( linkingEntity, original, name );
		else animation.Initialise( linkingEntity, name );

		if( linkingEntity != null ) linkingEntity.AddAnimation( animation ); ;

		return animation;
	}

	/// <summary>
	/// Casts from the UI camera against the UI button layer only, out to 20 units; the camera sits
	/// 10 units behind the root with a far plane of 21. A miss clears all touch state, and a hit
	/// updates the pressed flags and the down/up record.
	/// </summary>
	public static void UpdateTouch()
	{
		Initialise();

		RaycastHit hitInfo = new RaycastHit();
		Ray ray = _cachedUICamera.ScreenPointToRay( (Vector3)Controller.GetPoint() );
		int layerMask = 1 << LayerMask.NameToLayer( UIString.LAYER_UI_BUTTON );

		bool isRayHit = Physics.Raycast( ray, out hitInfo, 20f, layerMask );

		if( isRayHit == false )
		{
			ResetTouch();

			return;
		}
		
		// Un-presses the previous target first, so only the current hit is left pressed.
		if( _touchedEntity != null ) (_touchedEntity as UIBoard)._IsBePressed = false;
		
		_touchedEntity = hitInfo.transform.GetComponent<UIEntity>();

		switch( Controller.State )
		{
			case ControllerState.Up:
			{
				_uppedEntity = _touchedEntity;
				_previousDownedEntity = _downedEntity;
				_downedEntity = null;
			}
			break;

			case ControllerState.Down:
			{
				_uppedEntity = null;
				_previousDownedEntity = _downedEntity;
				_downedEntity = _touchedEntity;
				(_touchedEntity as UIBoard)._IsBePressed = true;
			}
			break;

			// Move and Hold leave _downedEntity alone, so dragging onto another button and
			// releasing there does not count as a click.
			case ControllerState.Move:
			case ControllerState.Hold:
			{
				_uppedEntity = null;
				(_touchedEntity as UIBoard)._IsBePressed = true;
			}
			break;
		}
	}

	public static void ResetTouch()
	{
		if( _touchedEntity != null ) (_touchedEntity as UIBoard)._IsBePressed = false;

		_touchedEntity = null;
		_uppedEntity = null;
		_downedEntity = null;
		_previousDownedEntity = null;
	}

	/// <summary>
	/// Trace: a Down over A sets _downedEntity to A. An Up over A then sets _uppedEntity to A and
	/// _previousDownedEntity to A, giving true. An Up over B gives B against A, giving false.
	/// </summary>
	public static bool CheckDownUp()
	{
		if( Controller.State != ControllerState.Up ) return false;
		if( _uppedEntity == null ) return false;
		if( _uppedEntity != _previousDownedEntity ) return false;

		return true;
	}
	
	/// <summary>
	/// Screen-space box test around the entity's centre as seen by the UI camera. Example: centre
	/// (400,300), size 100x50 at scale 1 gives x 350..450 and y 275..325. The comparisons are
	/// strict, so a point exactly on an edge is outside.
	/// </summary>
	public static bool CheckInOut( UIBoard entity, Vector2 point )
	{
		if( entity == null ) return false;

		Initialise();
	
		Vector3 position = _cachedUICamera.WorldToScreenPoint( entity.CachedTransform.position );
		Vector3 size = (Vector3)entity._Size;

		if( entity._IsScreenBaseSize )
		{
			size.x *= UIVariable._ScreenWidthRelativeScale;
			size.y *= UIVariable._ScreenHeightRelativeScale;
		}
		else
		{
			size *= UIVariable._RelativeScale;
		}
		
		Vector2 upperRight = position + (size * 0.5f);
		Vector2 lowerLeft = position + (size * -0.5f);

		if( point.x > lowerLeft.x && point.x < upperRight.x &&
			point.y > lowerLeft.y && point.y < upperRight.y )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Finds the entity's viewport point through the UI camera, then casts from the chosen camera
	/// through that same viewport point. A null entity gives a default Ray.
	/// </summary>
	public static Ray EntityPositionToRay( UIEntity entity, bool isUseMainCamera=true )
	{
		if( entity == null ) return new Ray();

		Initialise();

		Camera camera = isUseMainCamera ? _cachedMainCamera : _cachedUICamera;
		Vector3 viewportPosition = _cachedUICamera.WorldToViewportPoint( entity.CachedTransform.position );
		Ray ray = camera.ViewportPointToRay( viewportPosition );
		
		return ray;
	}

	public static void SetAllEntityAutoAdjustPosition( bool isOn=true )
	{
		Initialise();

		UIPin entity = null;
	
		for( int i=0; i<_childEntities.Count; ++i )
		{
			entity = _childEntities[i] as UIPin;
			entity._IsAutoAdjustPosition = isOn;
		}
	}

	public static void SetAllEntityAutoAdjustSize( bool isOn=true )
	{
		Initialise();

		UIPin entity = null;
	
		for( int i=0; i<_childEntities.Count; ++i )
		{
			entity = _childEntities[i] as UIPin;
			entity._IsAutoAdjustSize = isOn;
		}
	}

	public static void SetAllEntityScreenBasePosition( bool isOn=true )
	{
		Initialise();

		UIPin entity = null;
	
		for( int i=0; i<_childEntities.Count; ++i )
		{
			entity = _childEntities[i] as UIPin;
			entity._IsScreenBasePosition = isOn;
		}
	}
	
	/// <summary>
	/// This setter and SetAllEntityButtonDown skip non-boards and both text types.
	/// </summary>
	public static void SetAllEntityScreenBaseSize( bool isOn=true )
	{
		Initialise();

		UIBoard entity = null;
	
		for( int i=0; i<_childEntities.Count; ++i )
		{
			entity = _childEntities[i] as UIBoard;

			if( entity == null || entity.Type == UI_TYPE.Text || entity.Type == UI_TYPE.StyledText ) continue;

			entity._IsScreenBaseSize = isOn;
		}
	}
	
	public static void SetAllEntityButtonDown( bool isOn=false )
	{
		Initialise();

		UIBoard entity = null;
	
		for( int i=0; i<_childEntities.Count; ++i )
		{
			entity = _childEntities[i] as UIBoard;

			if( entity == null || entity.Type == UI_TYPE.Text || entity.Type == UI_TYPE.StyledText ) continue;

			entity._IsBePressed = isOn;
		}
	}

	/// <summary>
	/// Builds the shader name from the flags: both set gives "ui_add_alpha", neither gives "ui".
	/// The material path is name under "ui/".
	/// </summary>
	public static Material GetMaterial( string name, bool isAdd=false, bool isAlpha=false )
	{
		string shaderName = "ui";
		if( isAdd ) shaderName += "_add";
		if( isAlpha ) shaderName += "_alpha";

		Material material = Loader.LoadMaterial( shaderName, "ui/" + name );

		return material;
	}

	/// <summary>
	/// The UI camera's orthographic size of 1 makes half the screen height one world unit, so
	/// _UnitPerScreen is pixels per unit. At 720 pixels high it is 360, and _ScreenPerUnit is
	/// 1/360.
	/// </summary>
	private static void UpdateUIVariables()
	{
		// 'UIVariable' class contains static members, so do not need to initialise.

		float width = Screen.width;
		float height = Screen.height;

		UIVariable._UnitPerScreen = height * 0.5f;
		UIVariable._ScreenPerUnit = 1f / UIVariable._UnitPerScreen;

		UIVariable._AspectRatioRelativeScale = (width / height) / UIConst.BASE_ASPECT_RATIO;	// Standard Ratio
		UIVariable._ScreenWidthRelativeScale = width / UIConst.BASE_SCREEN_WIDTH;		// Standard Screen Size;
		UIVariable._ScreenHeightRelativeScale = height / UIConst.BASE_SCREEN_HEIGHT;		// Standard Screen Size;

		// Screens wider than the base clamp the aspect factor to 1, so _RelativeScale then follows
		// height alone. Example: an aspect factor of 0.8 with a height factor of 1.5 gives 1.2.
		if( UIVariable._AspectRatioRelativeScale > 1f ) UIVariable._AspectRatioRelativeScale = 1f;
		UIVariable._RelativeScale = UIVariable._AspectRatioRelativeScale * UIVariable._ScreenHeightRelativeScale;

		// These are the base-resolution pixel heights of the main camera's viewport rect and of
		// the area below it, from the same rect Create gives the main camera. The halves are taken
		// before rounding.
		UIVariable._BattleViewHeight = UIConst.BASE_SCREEN_HEIGHT * UIConst.MAIN_CAMERA_VIEWPORT_RECT.height;
		UIVariable._InputViewHeight = UIConst.BASE_SCREEN_HEIGHT * UIConst.MAIN_CAMERA_VIEWPORT_RECT.y;
		UIVariable._BattleViewHalf = UIVariable._BattleViewHeight * 0.5f;
		UIVariable._InputViewHalf = UIVariable._InputViewHeight * 0.5f;

		UIVariable._BattleViewHeight = Mathf.Round(UIVariable._BattleViewHeight);
		UIVariable._InputViewHeight = Mathf.Round(UIVariable._InputViewHeight);
		UIVariable._BattleViewHalf = Mathf.Round(UIVariable._BattleViewHalf);
		UIVariable._InputViewHalf = Mathf.Round(UIVariable._InputViewHalf);
	}

	/// <summary>
	/// Does nothing unless the screen size changed since the last run. Otherwise it recalculates
	/// UIVariable and forces every registered entity to reapply its state with the new factors.
	/// </summary>
	private static void UpdateScreenSize()
	{
		if( _lastScreenWidth == Screen.width && _lastScreenHeight == Screen.height ) return;

		_lastScreenWidth = Screen.width;
		_lastScreenHeight = Screen.height;

		UpdateUIVariables();

		for( int i=0; i<_childEntities.Count; ++i )
		{
			_childEntities[i].ForceUpdateEntity();
		}
	}

	/// <summary>
	/// Drops every static reference and the registry without destroying entities, then calls
	/// Loader.Clear and forces a garbage collection.
	/// </summary>
	private static void Clear()
	{
		_managerObject = null;
		_uiManager = null;

		_childEntities.Clear();
		_touchedEntity = null;
		_uppedEntity = null;
		_downedEntity = null;
		_previousDownedEntity = null;

		_cachedMainCamera = null;
		_cachedUICamera = null;
		_cachedTransform = null;
	

		Loader.Clear();

		System.GC.Collect();
	}

	/// <summary>
	/// Unity calls Start before this component's first frame; it forces every entity registered by
	/// then to apply its state.
	/// </summary>
	private void Start()
	{
		for( int i=0; i<_childEntities.Count; ++i )
		{
			_childEntities[i].ForceUpdateEntity();
		}
	}

	private void Create()
	{
		// -1 leaves the frame rate to the platform default.
		Application.targetFrameRate = -1;

		_cachedTransform = transform;
		_cachedTransform.position = new Vector3( 0, 1000, 0 );

		int layerMask = 0;
		layerMask = (1 << LayerMask.NameToLayer( UIString.LAYER_UI ));
		// The & 31 keeps the shift count within 0..31. An undefined layer name returns -1, which
		// becomes 31.
		layerMask |= (1 << (LayerMask.NameToLayer( UIString.LAYER_UI_BUTTON ) & 31));

		GameObject cameraObject = new GameObject( "ui_camera" );
		cameraObject.AddComponent<AudioListener>();
		_cachedUICamera = cameraObject.AddComponent<Camera>();
		_cachedUICamera.cullingMask = layerMask;
		// Depth-only clearing plus depth 10 draws the UI over lower-depth cameras.
		_cachedUICamera.clearFlags = CameraClearFlags.Depth;
		_cachedUICamera.orthographic = true;
		// Orthographic size 1 ties world units to UIVariable._ScreenPerUnit. Near -1 and far 21
		// from local z -10 cover about z -11 to +11 around the root.
		_cachedUICamera.orthographicSize = 1;
		_cachedUICamera.nearClipPlane = -1;
		_cachedUICamera.farClipPlane = 21;
		_cachedUICamera.depth = 10;
		_cachedUICamera.renderingPath = RenderingPath.Forward;

		Transform cameraTransform = cameraObject.transform;
		cameraTransform.parent = _cachedTransform;
		cameraTransform.localPosition = new Vector3( 0, 0, -10 );


		// Without a main camera the UI camera serves as both. Otherwise the main camera is
		// confined to MAIN_CAMERA_VIEWPORT_RECT, the rect the view heights in UpdateUIVariables
		// come from.
		_cachedMainCamera = Camera.main;
		if( _cachedMainCamera == null )
		{
			_cachedMainCamera = _cachedUICamera;
		}
		else
		{
			_cachedMainCamera.rect = UIConst.MAIN_CAMERA_VIEWPORT_RECT;
		}
	}

	public static UIEntity TouchedEntity { get { return _touchedEntity; } }
	public static UIEntity UppedEntity { get { return _uppedEntity; } }
	public static UIEntity DownedEntity { get { return _downedEntity; } }
}

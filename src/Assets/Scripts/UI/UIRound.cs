/*
 * Round board drawn as a fan mesh whose radius follows the scaled size. As a button it keeps a
 * MeshCollider on the button layer and a second mesh enlarged by 1/_bePressedScale. While pressed,
 * the transform shrinks by _bePressedScale and the collider uses the enlarged mesh, so the hit
 * area keeps its unpressed size. UpdateEntity runs size before pivot and pivot before position;
 * size and pivot changes rewrite the existing vertices, while smoothness changes rebuild the
 * meshes.
 */
using System;
using UnityEngine;

public class UIRound : UIBoard
{
	protected	Mesh		_cachedMesh;
	protected	Mesh		_cachedScaledMesh;

	public		int			_Smoothness						= 8;
		protected	int		_lastSmoothness					= 8;

	public override void Initialise( UIEntity parent )
	{
		if( _cachedTransform ) return;

		_type = UI_TYPE.Round;
		InitialiseEssential( parent );

		// Every round gets the collider, but it is enabled only while the round is a button.
		_cachedCollider = gameObject.AddComponent<MeshCollider>();
		_cachedCollider.enabled = _lastIsButton;

		CreateMesh();
	}

	public override void UpdateEntity( UIDirty forceUpdate=null )
	{
		CheckForceUpdate( forceUpdate );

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
		UpdateSmoothness();
	}

	/// <summary>
	/// Turning on moves the object onto the layer UIManager.UpdateTouch raycasts against and
	/// rebuilds the enlarged mesh from the current scaled size. Turning off drops that mesh.
	/// </summary>
	protected override bool UpdateIsButton()
	{
		if( _lastIsButton == _IsButton ) return false;

		_lastIsButton = _IsButton;

		_cachedCollider.enabled = _lastIsButton;
		if( _cachedScaledMesh ) UnityEngine.Object.DestroyImmediate( _cachedScaledMesh );

		if( _lastIsButton )
		{
			gameObject.layer = LayerMask.NameToLayer( UIString.LAYER_UI_BUTTON );
			Vector3 scaledSize = (Vector3)(_scaledSize * UIVariable._ScreenPerUnit * .5f);
			_cachedScaledMesh = Geometry.CreateRound( (Vector2)(scaledSize / _bePressedScale), _lastSmoothness, false );
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer( UIString.LAYER_UI );
			_cachedScaledMesh = null;
		}

		return true;
	}

	/// <summary>
	/// Sizes are rounded to whole pixels, scaled like positions and clamped to be non-negative
	/// before the vertices are rewritten.
	/// </summary>
	protected override bool UpdateSize()
	{
		if( _lastSize == _Size && !_dirty._IsDirtySize ) return false;

		_Size.x = Mathf.Round( _Size.x );
		_Size.y = Mathf.Round( _Size.y );

		_dirty._IsDirtySize = true;
		_lastSize = _Size;

		_scaledSize = _Size;

		if( _lastIsAutoAdjustSize )
		{
			if( _lastIsScreenBaseSize )
			{
				_scaledSize.x *= UIVariable._ScreenWidthRelativeScale;
				_scaledSize.y *= UIVariable._ScreenHeightRelativeScale;
			}
			else
			{
				_scaledSize *= UIVariable._RelativeScale;
			}
		}

		if( _scaledSize.x < 0 ) _scaledSize.x = 0;
		if( _scaledSize.y < 0 ) _scaledSize.y = 0;

		// The shrink factor comes from the unscaled width: the narrower the round, the larger the
		// share removed.
		_bePressedScale = 1 - (UIConst.BASE_SCREEN_WIDTH / _lastSize.x) * UIConst.DOWNED_BUTTON_SIZE_RATIO;

		UpdateVertex( _cachedMesh, _scaledSize );

		if( _lastIsButton )
		{
			UpdateVertex( _cachedScaledMesh, _scaledSize / _bePressedScale );
			
			// Refresh Mesh Collider
			_cachedCollider.enabled = !_cachedCollider.enabled;
			_cachedCollider.enabled = !_cachedCollider.enabled;
		}

		return true;
	}

	protected override bool UpdatePivot()
	{
		bool isChanged = base.UpdatePivot();

		if( isChanged )
		{
			UpdateVertex( _cachedMesh, _scaledSize );

			if( _lastIsButton )
			{
				UpdateVertex( _cachedScaledMesh, _scaledSize / _bePressedScale );

				// Refresh Mesh Collider
				_cachedCollider.enabled = !_cachedCollider.enabled;
				_cachedCollider.enabled = !_cachedCollider.enabled;
			}
		}

		return isChanged;
	}

	protected override void UpdateBePressedScale()
	{
		// Pressed shrinks the current local scale and points the collider at the enlarged mesh.
		// Released only points the collider back at the base mesh; the scale is not restored here.
		if( _lastIsBePressed )
		{
			_cachedTransform.localScale *= _bePressedScale;
			(_cachedCollider as MeshCollider).sharedMesh = _cachedScaledMesh;
		}
		else
		{
			(_cachedCollider as MeshCollider).sharedMesh = _cachedMesh;
		}
	}

	/// <summary>
	/// Destroys any previous meshes and rebuilds them at the current smoothness. The enlarged mesh
	/// exists only while the round is a button.
	/// </summary>
	protected virtual void CreateMesh()
	{
		if( _cachedMesh ) UnityEngine.Object.DestroyImmediate( _cachedMesh );
		if( _cachedScaledMesh ) UnityEngine.Object.DestroyImmediate( _cachedScaledMesh );
	
		Vector3 size = (Vector3)(_scaledSize * UIVariable._ScreenPerUnit * .5f);
		_cachedMesh = Geometry.CreateRound( (Vector2)size, _lastSmoothness, true );

		if( _lastIsButton )
		{
			_cachedScaledMesh = Geometry.CreateRound( (Vector2)(size / _bePressedScale), _lastSmoothness, false );
		}
		else
		{
			_cachedScaledMesh = null;
		}

		(_cachedCollider as MeshCollider).sharedMesh = _cachedMesh;
	}

	/// <summary>
	/// Values below 4 are raised to 4 and written back, so the next pass sees no change.
	/// </summary>
	protected bool UpdateSmoothness()
	{
		if( _lastSmoothness == _Smoothness ) return false;

		if( _Smoothness < 4 ) _Smoothness = 4;
		_lastSmoothness = _Smoothness;
		CreateMesh();

		return true;
	}

	/// <summary>
	/// Moves vertices in place: 0 is the centre, 1 the top, and each later vertex i sits (i-1)
	/// steps of 360/_lastSmoothness degrees clockwise from the top. With smoothness 8, vertex 2 is
	/// at 45 degrees and vertex 3 at 90, the right edge. A null mesh is skipped.
	/// </summary>
	protected void UpdateVertex( Mesh mesh, Vector3 size )
	{
		if( !mesh ) return;

		Vector3[] vertices = mesh.vertices;

		Vector3 extent = size * UIVariable._ScreenPerUnit * .5f;
		Vector3 offset = GetOddAdjustedOffset();

		// centre
		vertices[0] = offset;
		// top
		vertices[1] = new Vector3( 0, extent.y, 0 ) + offset;

		float degree = 360f / _lastSmoothness;
		float radian = 0;

		for( int i=2; i<vertices.Length; ++i )
		{
			radian = degree * (i - 1) * Mathf.Deg2Rad;
			vertices[i] = new Vector3( Mathf.Sin( radian ) * extent.x, Mathf.Cos( radian ) * extent.y, 0 ) + offset;
		}

		mesh.vertices = vertices;
		mesh.RecalculateBounds();
	}
}

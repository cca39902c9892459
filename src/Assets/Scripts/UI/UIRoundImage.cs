/*
 * Draws a rounded UI shape with a texture material and vertex colours. Initialise adds the mesh
 * filter and renderer before the base initialisation, CreateMesh gives the base's mesh to the
 * filter, and each UpdateEntity runs the base update, then the material, colour and alpha
 * refreshes in that order. Each refresh compares the public fields with their _last copies and
 * does work only on a change or a dirty flag.
 */
using UnityEngine;

public class UIRoundImage : UIRound
{
	protected	MeshFilter		_cachedFilter;
	protected	MeshRenderer	_cachedRenderer;
	protected	Material		_cachedMaterial;

	public		string		_Texture						= "white";
	public		bool		_IsUseColourAdd					= false;
	public		bool		_IsUseAlpha						= false;

		protected	string	_lastTexture					= null;
		protected	bool	_lastIsUseColourAdd				= false;
		protected	bool	_lastIsUseAlpha					= false;

	public override void Initialise( UIEntity parent )
	{
		// A repeat call returns once _cachedTransform is set, so the components are not added
		// twice.
		if( _cachedTransform ) return;

		_cachedFilter = gameObject.AddComponent<MeshFilter>();
		_cachedRenderer = gameObject.AddComponent<MeshRenderer>();

		base.Initialise( parent );

		_type = UI_TYPE.RoundImage;
	}

	public override void UpdateEntity( UIDirty forceUpdate=null )
	{
		base.UpdateEntity( forceUpdate );

		UpdateTexture();
		UpdateColour();
		UpdateAlpha();
	}

	protected override void CreateMesh()
	{
		base.CreateMesh();

		_cachedFilter.sharedMesh = _cachedMesh;
	}

	protected virtual bool UpdateTexture()
	{
		if( _lastTexture == _Texture && _lastIsUseColourAdd == _IsUseColourAdd && _lastIsUseAlpha == _IsUseAlpha ) return false;

		_lastTexture = _Texture;
		_lastIsUseColourAdd = _IsUseColourAdd;
		_lastIsUseAlpha = _IsUseAlpha;
		_cachedMaterial = UIManager.GetMaterial( _lastTexture, _lastIsUseColourAdd, _lastIsUseAlpha );
		_cachedRenderer.sharedMaterial = _cachedMaterial;

		return true;
	}

	protected virtual bool UpdateColour()
	{
		if( !_dirty._IsDirtyColour && _lastColour.r == _Colour.r && _lastColour.g == _Colour.g && _lastColour.b == _Colour.b ) return false;

		_lastColour.r = _Colour.r;
		_lastColour.g = _Colour.g;
		_lastColour.b = _Colour.b;
		SetMeshColour();

		return true;
	}

	protected override bool UpdateAlpha()
	{
		if( _lastColour.a == _Colour.a && !_dirty._IsDirtyAlpha ) return false;

		_childrenDirty._IsDirtyAlpha = true;
		_lastColour.a = _Colour.a;
		// The result is this entity's own alpha times the parent's ResultAlpha, so 0.5 under a
		// parent at 0.8 gives 0.4; children are flagged to recompute theirs.
		_resultAlpha = _lastColour.a * (_parentEntity ? _parentEntity.ResultAlpha : 1f);
		SetMeshColour();

		return true;
	}

	protected void SetMeshColour()
	{
		_cachedMesh.colors = Geometry.GetColourArray( _cachedMesh.vertexCount, new Color( _lastColour.r, _lastColour.g, _lastColour.b, _resultAlpha ) );
	}
}

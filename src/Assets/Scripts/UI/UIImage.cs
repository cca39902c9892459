/*
 * Textured quad entity. Initialise adds a mesh filter, renderer, material and box collider and
 * builds a rectangle mesh. UpdateEntity runs a fixed series of checks, each comparing a public
 * setting with its _last copy and applying only what changed. Colour and alpha are written
 * separately into the vertex colours. The material is fetched again from UIManager whenever the
 * texture or either blend flag changes.
 */
using UnityEngine;

public class UIImage : UIBoard
{
    #region Protected Variable
    protected MeshFilter _cachedFilter;
    protected MeshRenderer _cachedRenderer;
    protected Material _cachedMaterial;
    protected Mesh _cachedMesh;
    #endregion variable

    #region Public Variable
    public string _Texture = "white";

    public bool _IsUseColourAdd = false;
    public bool _IsUseAlpha = false;
    #endregion variable

    #region Protected Variable
    protected string _lastTexture = "white";

    protected bool _lastIsUseColourAdd = false;
    protected bool _lastIsUseAlpha = false;
    #endregion variable

    override public void Initialise(UIEntity parent)
    {
        // InitialiseEssential sets _cachedTransform, so a second call returns before adding
        // duplicate components.
        if (_cachedTransform)
        {
            return;
        }

        _type = UI_TYPE.Image;

        InitialiseEssential(parent);

        _cachedFilter = gameObject.AddComponent<MeshFilter>();
        _cachedRenderer = gameObject.AddComponent<MeshRenderer>();
        _cachedMaterial = UIManager.GetMaterial("white", false, false);
        _cachedRenderer.sharedMaterial = _cachedMaterial;
        _cachedCollider = gameObject.AddComponent<BoxCollider>();
        // The collider is only active for entities flagged as buttons.
        _cachedCollider.enabled = _lastIsButton;

        CreateMesh();
    }

    override public void UpdateEntity(UIDirty forceUpdate = null)
    {
        CheckForceUpdate(forceUpdate);

        UpdateIsAutoAdjustPosition();
        UpdateIsAutoAdjustSize();

        UpdateIsScreenBasePosition();
        UpdateIsScreenBaseSize();

        UpdateIsButton();
        UpdateIsBePressed();
        // The blend flags are checked before UpdateTexture so that their _IsDirtyType mark makes
        // it fetch a matching material in the same update.
        UpdateIsUseAdd();
        UpdateIsUseAlpha();

        UpdateSize();
        UpdatePivot();
        UpdatePosition();
        UpdateAngles();
        UpdateScale();

        UpdateTexture();

        UpdateColour();
        UpdateAlpha();
    }

    //return false if false
    override protected bool UpdateIsBePressed()
    {
        if (_lastIsBePressed == _IsBePressed)
        {
            return false;
        }

        // A press change marks scale dirty so the scale step reruns.
        _dirty._IsDirtyScale = true;

        _lastIsBePressed = _IsBePressed;

        return true;
    }

    //return false if false
    virtual protected bool UpdateIsUseAdd()
    {
        if (_lastIsUseColourAdd == _IsUseColourAdd)
        {
            return false;
        }

        _dirty._IsDirtyType = true;

        _lastIsUseColourAdd = _IsUseColourAdd;

        return true;
    }

    //return false if false
    virtual protected bool UpdateIsUseAlpha()
    {
        if (_lastIsUseAlpha == _IsUseAlpha)
        {
            return false;
        }

        _dirty._IsDirtyType = true;

        _lastIsUseAlpha = _IsUseAlpha;

        return true;
    }

    //return false if false
    override protected bool UpdateSize()
    {
        // Vertices are rebuilt only when the base class reports a change; UpdatePivot below works
        // the same way.
        bool result = base.UpdateSize();
        if (result)
        {
            UpdateMeshVertex();
        }

        return result;
    }

    //return false if false
    override protected bool UpdatePivot()
    {
        bool result = base.UpdatePivot();
        if (result)
        {
            UpdateMeshVertex();
        }

        return result;
    }

    //return false if false
    virtual protected bool UpdateTexture()
    {
        // A new texture name or a changed blend flag gets a material from UIManager keyed by the
        // name and both flags.
        if (_lastTexture == _Texture && !_dirty._IsDirtyType)
        {
            return false;
        }

        _lastTexture = _Texture;
        _cachedMaterial = UIManager.GetMaterial(_lastTexture, _lastIsUseColourAdd, _lastIsUseAlpha);
        _cachedRenderer.sharedMaterial = _cachedMaterial;

        return true;
    }

    //return false if false
    virtual protected bool UpdateColour()
    {
        // Only RGB is handled here; alpha goes through UpdateAlpha because it also depends on the
        // parent.
        if (!_dirty._IsDirtyColour
            && _lastColour.r == _Colour.r
            && _lastColour.g == _Colour.g
            && _lastColour.b == _Colour.b)
        {
            return false;
        }

        _lastColour.r = _Colour.r;
        _lastColour.g = _Colour.g;
        _lastColour.b = _Colour.b;

        Color[] vertexColour = _cachedMesh.colors;

        for (int i = 0; i < _cachedMesh.vertexCount; i++)
        {
            vertexColour[i].r = _lastColour.r;
            vertexColour[i].g = _lastColour.g;
            vertexColour[i].b = _lastColour.b;
        }

        _cachedMesh.colors = vertexColour;

        return true;
    }

    //return false if false
    override protected bool UpdateAlpha()
    {
        if (_lastColour.a == _Colour.a && !_dirty._IsDirtyAlpha)
        {
            return false;
        }

        _childrenDirty._IsDirtyAlpha = true;
        _lastColour.a = _Colour.a;
        Color[] vertexColour = _cachedMesh.colors;
        // Alpha multiplies down the tree, e.g. 0.5 here under a parent at 0.8 gives 0.4. The child
        // flag set above makes FixedUpdate redo the children with this new value.
        _resultAlpha = _lastColour.a * _parentEntity.ResultAlpha;
        for (int i = 0; i < _cachedMesh.vertexCount; i++)
        {
            vertexColour[i].a = _resultAlpha;
        }

        _cachedMesh.colors = vertexColour;

        return true;
    }

    //return false if false
    virtual protected bool UpdateMeshVertex()
    {
        // Corners are written top-left, top-right, bottom-left, bottom-right around the offset,
        // using half the scaled size in screen units.
        Vector3 halfSize = _scaledSize * UIVariable._ScreenPerUnit * 0.5f;
        Vector3[] vertices = _cachedMesh.vertices;

        Vector3 offset = GetOddAdjustedOffset();

        vertices[0] = new Vector3(-halfSize.x, halfSize.y) + offset;
        vertices[1] = new Vector3(halfSize.x, halfSize.y) + offset;
        vertices[2] = new Vector3(-halfSize.x, -halfSize.y) + offset;
        vertices[3] = new Vector3(halfSize.x, -halfSize.y) + offset;

        _cachedMesh.vertices = vertices;
        _cachedMesh.RecalculateBounds();

        return true;
    }

    //create mesh base on size
    virtual protected void CreateMesh()
    {
        // Meshes aren't freed with the object that references them, so the previous one is
        // destroyed before being replaced.
        if (_cachedMesh)
        {
            Object.DestroyImmediate(_cachedMesh);
        }

        _cachedMesh = Geometry.CreateRectangle(_scaledSize * UIVariable._ScreenPerUnit * 0.5f, true, true);
        _cachedFilter.sharedMesh = _cachedMesh;
    }
}

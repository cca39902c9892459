/*
 * Sprite that draws only part of its image, either as a rectangle cut along one axis or as a
 * radial sweep around the centre. UpdateEntity runs the shared sprite steps plus three fill
 * checks. Each check compares a public setting with its _last copy and raises _IsDirtyMesh, and
 * vertices and UVs are rewritten at the end only when that flag is set. The radial mesh is a
 * triangle fan whose vertex count depends on the amount, so the amount is split into a part (0 to
 * 4) and a fraction within it. The mesh is rebuilt whenever the part changes.
 */
using UnityEngine;

public sealed class UIFilledSprite : UISprite
{
    #region Public Variable
    //set isFillUp true to change fill direction.
    public bool _IsFillUp = false;
    public UI_FILLED_TYPE _FillType = UI_FILLED_TYPE.Radial;
    /// <summary>
    /// Clamped to 0..1 by UpdateFillAmount.
    /// </summary>
    public float _FillAmount = 1.0f;

    private UI_FILLED_TYPE _lastFillType = UI_FILLED_TYPE.Radial;
    private float _lastFillAmount = 1.0f;
    #endregion variable

    #region Private Variable
    //use for updating sprite state, order matter
    private float _subFillAmount = 1.0f;
    /// <summary>
    /// Number of rim points dropped from the start of the fan; the radial mesh has 7 - _radialPart
    /// vertices and 5 - _radialPart triangles.
    /// </summary>
    private int _radialPart = 0;
    private int _lastRadialPart = 0;
    private bool _lastIsFillUp = false;
    #endregion variable

    override public void Initialise(UIEntity parent)
    {
        base.Initialise(parent);

        _type = UI_TYPE.FilledSprite;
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
        UpdateIsUseAdd();
        UpdateIsUseAlpha();
        UpdateIsAnimateSprite();
        // Direction and type are checked before the amount. UpdateFillAmount reads _lastIsFillUp
        // and _lastFillType, and it re-runs whenever these checks have raised _IsDirtyMesh.
        UpdateIsFillUp();
        UpdateFilledType();
        UpdateFillAmount();

        UpdateSize();
        UpdatePivot();
        UpdatePosition();
        UpdateAngles();
        UpdateScale();

        UpdateTexture();
        UpdateColour();
        UpdateAlpha();
        UpdateSpriteSize();
        UpdateSpriteIndex();

        // The mesh is rewritten last so it uses the size, radial part and sub-fraction computed
        // above.
        UpdateMeshVertex();
        UpdateMeshUV();
    }

    #region with base function
    override protected bool UpdateMeshVertex()
    {
        if (_dirty._IsDirtyMesh == false)
        {
            return false;
        }

        switch (_FillType)
        {
            case UI_FILLED_TYPE.Horizontal:
            case UI_FILLED_TYPE.Vertical:
                UpdateRectangleMeshVertex();
                break;
            case UI_FILLED_TYPE.Radial:
                UpdateRadialMeshVertex();
                break;
        }
        (_cachedCollider as BoxCollider).size = _scaledSize * UIVariable._ScreenPerUnit;

        return true;
    }

    override protected void UpdateMeshUV()
    {
        if (_dirty._IsDirtyMesh == false)
        {
            return;
        }

        switch (_FillType)
        {
            case UI_FILLED_TYPE.Horizontal:
            case UI_FILLED_TYPE.Vertical:
                UpdateRectangleMeshUV();
                break;
            case UI_FILLED_TYPE.Radial:
                UpdateRadialMeshUV();
                break;
        }
    }

    /// <summary>
    /// Called when the fill type or radial part changes, because the new layout needs arrays of a
    /// different length; the old mesh is destroyed at once rather than left to Unity.
    /// </summary>
    override protected void CreateMesh()
    {
        if (_cachedMesh)
        {
            Object.DestroyImmediate(_cachedMesh);
        }

        _cachedMesh = CreateFilledMesh(_scaledSize * UIVariable._ScreenPerUnit * 0.5f);
        _cachedFilter.sharedMesh = _cachedMesh;
    }
    #endregion with base function

    #region Private Function
    private bool UpdateIsFillUp()
    {
        if (_lastIsFillUp == _IsFillUp)
        {
            return false;
        }

        //need change layout
        _dirty._IsDirtyMesh = true;

        _lastIsFillUp = _IsFillUp;

        return true;
    }

    private bool UpdateFilledType()
    {
        if (_lastFillType == _FillType)
        {
            return false;
        }

        //need change layout
        _dirty._IsDirtyMesh = true;

        _lastFillType = _FillType;

        //need to change to exactly layout that we use
        CreateMesh();
        _cachedFilter.sharedMesh = _cachedMesh;

        return true;
    }

    private bool UpdateFillAmount()
    {
        // Also runs when an earlier check already marked the mesh dirty, so a change of direction
        // or type re-maps the same amount.
        if (_lastFillAmount == _FillAmount
            && _dirty._IsDirtyMesh == false)
        {
            return false;
        }

        if (_FillAmount < 0.0f)
            _FillAmount = 0.0f;
        if (_FillAmount > 1.0f)
            _FillAmount = 1.0f;

        //need change layout
        _dirty._IsDirtyMesh = true;

        _lastFillAmount = _FillAmount;

        float fillAmount = _lastFillAmount;
        // With fill up the amount is inverted before mapping, e.g. 0.3 becomes 0.7.
        if (_lastIsFillUp == true)
        {
            fillAmount = 1.0f - fillAmount;
        }

        //check if we really need to change layout
        if (_lastFillType == UI_FILLED_TYPE.Radial)
        {
            // The sweep starts at top centre. The first and last parts therefore span half an edge
            // each (0.125 of the turn) and the middle three a full edge (0.25). Example: 0.5 gives
            // part 2 and sub (0.5 - 0.375) / 0.25 = 0.5.
            if (fillAmount >= 0.0f && fillAmount < 0.125f)
            {
                _radialPart = 0;
                _subFillAmount = fillAmount / 0.125f;
            }
            else if (fillAmount >= 0.125f && fillAmount < 0.375f)
            {
                _radialPart = 1;
                _subFillAmount = (fillAmount - 0.125f) / 0.25f;
            }
            else if (fillAmount >= 0.375f && fillAmount < 0.625f)
            {
                _radialPart = 2;
                _subFillAmount = (fillAmount - 0.375f) / 0.25f;
            }
            else if (fillAmount >= 0.625f && fillAmount < 0.875f)
            {
                _radialPart = 3;
                _subFillAmount = (fillAmount - 0.625f) / 0.25f;
            }
            else if (fillAmount >= 0.875f && fillAmount <= 1.0f)
            {
                _radialPart = 4;
                _subFillAmount = (fillAmount - 0.875f) / 0.125f;
            }

            //just need to fill same currect mesh layout but different state
            if (_lastRadialPart != _radialPart)
            {
                _lastRadialPart = _radialPart;

                //need to change to exactly layout that we use
                CreateMesh();
                _cachedFilter.sharedMesh = _cachedMesh;
            }
        }
        return true;
    }

    /// <summary>
    /// Corners are 0 top-left, 1 top-right, 2 bottom-left and 3 bottom-right. Horizontal moves one
    /// vertical edge along the rows; vertical moves one horizontal edge down the columns. Example,
    /// width 100 and amount 0.25, ignoring offset: normally the left edge moves to x = -25, leaving
    /// 75 visible. With _IsFillUp the right edge moves there instead, leaving 25.
    /// </summary>
    private void UpdateRectangleMeshVertex()
    {
        Vector3[] cVertices = _cachedMesh.vertices;

        Vector3 offset = GetOddAdjustedOffset();
        Vector3 halfScaledSize = _scaledSize * UIVariable._ScreenPerUnit * 0.5f;

        cVertices[0] = new Vector3(-halfScaledSize.x, halfScaledSize.y) + offset;
        cVertices[1] = new Vector3(halfScaledSize.x, halfScaledSize.y) + offset;
        cVertices[2] = new Vector3(-halfScaledSize.x, -halfScaledSize.y) + offset;
        cVertices[3] = new Vector3(halfScaledSize.x, -halfScaledSize.y) + offset;

        int lower = 0;
        if (_FillType == UI_FILLED_TYPE.Horizontal)
        {
            if (_IsFillUp == true)
            {
                lower = 1;
            }
            cVertices[0 + lower] = Vector3.Lerp(cVertices[0], cVertices[1], _lastFillAmount);
            cVertices[2 + lower] = Vector3.Lerp(cVertices[2], cVertices[3], _lastFillAmount);
        }
        else
        {
            if (_IsFillUp == true)
            {
                lower = 2;
            }
            cVertices[0 + lower] = Vector3.Lerp(cVertices[0], cVertices[2], _lastFillAmount);
            cVertices[1 + lower] = Vector3.Lerp(cVertices[1], cVertices[3], _lastFillAmount);
        }
        _cachedMesh.vertices = cVertices;
        _cachedMesh.RecalculateBounds();
    }

    /// <summary>
    /// Rewrites the fan in place, so the mesh must already have 7 - _radialPart vertices. Rim
    /// points run clockwise from top centre through the four corners and back to top centre. Part N
    /// skips the first N, then vertex 1 slides toward vertex 2 by _subFillAmount. Example, 0.5 not
    /// flipped: the rim is bottom centre, bottom-left, top-left and top centre, so three triangles
    /// cover the left half.
    /// </summary>
    private void UpdateRadialMeshVertex()
    {
        Vector3[] cVertices = _cachedMesh.vertices;
        Vector3[] cPreVertices = new Vector3[6];
        int[] cTriangles = _cachedMesh.triangles;

        Vector3 offset = GetOddAdjustedOffset();
        Vector3 halfScaledSize = _scaledSize * UIVariable._ScreenPerUnit * 0.5f;

        cPreVertices[0] = new Vector3(0.0f, halfScaledSize.y) + offset;
        cPreVertices[1] = new Vector3(halfScaledSize.x, halfScaledSize.y) + offset;
        cPreVertices[2] = new Vector3(halfScaledSize.x, -halfScaledSize.y) + offset;
        cPreVertices[3] = new Vector3(-halfScaledSize.x, -halfScaledSize.y) + offset;
        cPreVertices[4] = new Vector3(-halfScaledSize.x, halfScaledSize.y) + offset;
        cPreVertices[5] = new Vector3(0.0f, halfScaledSize.y) + offset;

        //center, mirrored as the rim is
        cVertices[0] = new Vector3((_lastIsFillUp == true) ? -offset.x : offset.x, offset.y);

        //recognise piece
        for (int i = 1; i < 7 - _radialPart; ++i)
        {
            cVertices[i] = cPreVertices[i - 1 + _radialPart];
            if (_lastIsFillUp == true)
            {
                // Fill up mirrors the rim across the vertical axis; the triangle winding is
                // reversed below so the faces keep their orientation.
                cVertices[i].x *= -1.0f;
            }
        }
        //smooth transition between piece
        cVertices[1] = Vector3.Lerp(cVertices[1], cVertices[2], _subFillAmount);


        // Only the first 5 - _radialPart triangle slots exist in this mesh's index array.
        for (int i = 0; i < 5 - _radialPart; ++i)
        {
            int current = i * 3;
            cTriangles[current] = 0;

            if (_lastIsFillUp == true)
            {
                cTriangles[current + 1] = i + 2;
                cTriangles[current + 2] = i + 1;
            }
            else
            {
                cTriangles[current + 1] = i + 1;
                cTriangles[current + 2] = i + 2;
            }
        }

        _cachedMesh.vertices = cVertices;
        _cachedMesh.triangles = cTriangles;
        _cachedMesh.RecalculateBounds();
    }

    /// <summary>
    /// Applies the same edge cut to the sprite's UV rectangle (_uvOffset plus _uvSize, with v
    /// measured down from 1), so the texture is cropped rather than squeezed.
    /// </summary>
    private void UpdateRectangleMeshUV()
    {
        Vector2[] uvs = new Vector2[4];

        uvs[0] = Vector2.up + _uvOffset;
        uvs[1] = new Vector2(_uvSize.x, 1.0f) + _uvOffset;
        uvs[2] = new Vector2(0.0f, 1.0f - _uvSize.y) + _uvOffset;
        uvs[3] = new Vector2(_uvSize.x, 1.0f - _uvSize.y) + _uvOffset;

        int lower = 0;
        if (_FillType == UI_FILLED_TYPE.Horizontal)
        {
            if (_IsFillUp == true)
            {
                lower = 1;
            }
            uvs[0 + lower] = Vector2.Lerp(uvs[0], uvs[1], _lastFillAmount);
            uvs[2 + lower] = Vector2.Lerp(uvs[2], uvs[3], _lastFillAmount);
        }
        else
        {
            if (_IsFillUp == true)
            {
                lower = 2;
            }
            uvs[0 + lower] = Vector2.Lerp(uvs[0], uvs[2], _lastFillAmount);
            uvs[1 + lower] = Vector2.Lerp(uvs[1], uvs[3], _lastFillAmount);
        }
        _cachedMesh.uv = uvs;
    }

    /// <summary>
    /// Rim UVs are built within 0.._uvSize.x and mirrored inside that width for fill up, then
    /// shifted by _uvOffset, so they track the same points as UpdateRadialMeshVertex.
    /// </summary>
    private void UpdateRadialMeshUV()
    {
        Vector2[] cUVs = _cachedMesh.uv;
        Vector2[] cPreUVs = new Vector2[6];

        cPreUVs[0] = new Vector2(_uvSize.x * 0.5f, 1.0f);
        cPreUVs[1] = new Vector2(_uvSize.x, 1.0f);
        cPreUVs[2] = new Vector2(_uvSize.x, 1.0f - _uvSize.y);
        cPreUVs[3] = new Vector2(0.0f, 1.0f - _uvSize.y);
        cPreUVs[4] = new Vector2(0.0f, 1.0f);
        cPreUVs[5] = new Vector2(_uvSize.x * 0.5f, 1.0f);

        //piece
        for (int i = 1; i < 7 - _radialPart; ++i)
        {
            cUVs[i] = cPreUVs[i - 1 + _radialPart];
            if (_lastIsFillUp == true)
            {
                cUVs[i].x = _uvSize.x - cUVs[i].x;
            }
            cUVs[i] += _uvOffset;
        }

        //center
        cUVs[0] = new Vector2(_uvSize.x * 0.5f, 1.0f - _uvSize.y * 0.5f) + _uvOffset;
        //smooth transition between piece
        cUVs[1] = Vector2.Lerp(cUVs[1], cUVs[2], _subFillAmount);

        _cachedMesh.uv = cUVs;
    }

    /// <summary>
    /// Builds a new mesh from a half size: Geometry's rectangle for the axis fills, or a radial fan
    /// sized by _radialPart with UVs over the full 0..1 texture. Vertices carry no offset and every
    /// vertex gets _lastColour; the update methods then place and crop them.
    /// </summary>
    private Mesh CreateFilledMesh(Vector2 size)
    {
        Mesh mesh = null;
        Color[] colours = null;

        switch (_FillType)
        {
            case UI_FILLED_TYPE.Horizontal:
            case UI_FILLED_TYPE.Vertical:
                mesh = Geometry.CreateRectangle(size, true, true);
                mesh.name = "mesh";
                //Set each vertex's colour
                colours = new Color[mesh.vertexCount];
                for (int i = 0; i < mesh.vertexCount; i++)
                {
                    colours[i] = _lastColour;
                }
                mesh.colors = colours;
                return mesh;
            default:
                //use for creating different mesh each time
                int vertexCount = 7 - _radialPart;
                int indicesCount = (5 - _radialPart) * 3;

                colours = new Color[vertexCount];
                Vector3[] cVertices = new Vector3[vertexCount];
                Vector3[] cPreNormal = new Vector3[vertexCount];
                Vector2[] cUVs = new Vector2[vertexCount];
                int[] cTriangles = new int[indicesCount];
                Vector3[] cPreVertices = new Vector3[6];
                Vector2[] cPreUVs = new Vector2[6];

                cPreVertices[0] = new Vector3(0.0f, size.y);
                cPreVertices[1] = new Vector3(size.x, size.y);
                cPreVertices[2] = new Vector3(size.x, -size.y);
                cPreVertices[3] = new Vector3(-size.x, -size.y);
                cPreVertices[4] = new Vector3(-size.x, size.y);
                cPreVertices[5] = new Vector3(0.0f, size.y);

                cPreUVs[0] = new Vector2(0.5f, 1.0f);
                cPreUVs[1] = new Vector2(1.0f, 1.0f);
                cPreUVs[2] = new Vector2(1.0f, 0.0f);
                cPreUVs[3] = new Vector2(0.0f, 0.0f);
                cPreUVs[4] = new Vector2(0.0f, 1.0f);
                cPreUVs[5] = new Vector2(0.5f, 1.0f);

                //piece
                cVertices[0] = Vector3.zero;
                cUVs[0] = new Vector2(0.5f, 0.5f);
                for (int i = 1; i < vertexCount; ++i)
                {
                    cVertices[i] = cPreVertices[i - 1 + _radialPart];
                    cUVs[i] = cPreUVs[i - 1 + _radialPart];
                    if (_lastIsFillUp == true)
                    {
                        cVertices[i].x *= -1.0f;
                        cUVs[i].x = 1.0f - cUVs[i].x;
                    }
                }

                for (int i = 0; i < vertexCount; ++i)
                {
                    cPreNormal[i] = -Vector3.forward;
                    colours[i] = _lastColour;
                }

                //for 7 vertices, we need 5 triangles fanned around the centre
                for (int i = 0; i < 5 - _radialPart; ++i)
                {
                    int current = i * 3;
                    cTriangles[current] = 0;
                    if (_lastIsFillUp == true)
                    {
                        cTriangles[current + 1] = i + 2;
                        cTriangles[current + 2] = i + 1;
                    } else
                    {
                        cTriangles[current + 1] = i + 1;
                        cTriangles[current + 2] = i + 2;
                    }
                }

                mesh = new Mesh();
                mesh.name = "mesh";
                mesh.vertices = cVertices;
                mesh.normals = cPreNormal;
                mesh.colors = colours;
                mesh.uv = cUVs;
                mesh.triangles = cTriangles;
                mesh.RecalculateBounds();

                cVertices = null;
                cPreNormal = null;
                colours = null;
                cUVs = null;
                cTriangles = null;
                cPreVertices = null;
                cPreUVs = null;

                return mesh;
        }
    }
    #endregion private function
}

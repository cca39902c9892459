/*
 * Shows one cell of a sprite sheet laid out as a grid of _SpriteSize cells, and can step through
 * the cells over time. After the base image update, each UpdateEntity runs four steps in order.
 * The animation switch resets the frame timer, the size step sets the cell UV size, the index step
 * advances the animation and picks a cell, and the UV step rewrites the mesh UVs. Each step
 * compares a public field with its _last copy. The size and index steps set _IsDirtyMesh, which
 * the UV step needs.
 */
using UnityEngine;

public class UISprite : UIImage
{
    #region Public Variable
    //cells across and down the sprite sheet
    public Vector2 _SpriteSize = Vector2.one;
    public int _SpriteIndex = 0;
    //seconds between two cells
    public float _FrameInterval = 0.1f;
    //cells skipped at each step
    public int _FrameSkip = 0;
    public bool _IsAnimateSprite = false;
    //stop on the last cell
    public bool _IsOneShotSpriteAnimation = false;
    #endregion variable

    #region Protected Variable
    protected Vector2 _lastSpriteSize = Vector2.one;
    protected int _lastSpriteIndex = 0;
    protected bool _lastIsAnimateSprite = false;
    protected Vector2 _uvOffset = Vector2.zero;
    protected Vector2 _uvSize = Vector2.one;
    protected float _frameTimer = 0.0f;
    #endregion variable

    override public void Initialise(UIEntity parent)
    {
        // A cached transform means the sprite is already initialised, so repeated calls do
        // nothing.
        if (_cachedTransform)
        {
            return;
        }

        base.Initialise(parent);

        _type = UI_TYPE.Sprite;
    }

    override public void UpdateEntity(UIDirty forceUpdate = null)
    {
        base.UpdateEntity(forceUpdate);

        UpdateIsAnimateSprite();
        UpdateSpriteSize();
        UpdateSpriteIndex();
        UpdateMeshUV();
    }

    //return false if false
    virtual protected bool UpdateIsAnimateSprite()
    {
        if (_lastIsAnimateSprite == _IsAnimateSprite)
        {
            return false;
        }

        _lastIsAnimateSprite = _IsAnimateSprite;
        _frameTimer = 0.0f;

        return true;
    }

    //return false if false
    virtual protected bool UpdateSpriteSize()
    {
        if (_lastSpriteSize == _SpriteSize && !_dirty._IsDirtyMesh)
        {
            return false;
        }

        _dirty._IsDirtyMesh = true;
        _lastSpriteSize = _SpriteSize;
        _uvSize = Math.Divide(1.0f, (Vector3)_lastSpriteSize);

        return true;
    }

    //return false if false
    virtual protected bool UpdateSpriteIndex()
    {
        // Uses the last applied grid, truncated to whole cells. For example, a 4 by 2 grid gives 8
        // cells.
        int cellCount = (int)_lastSpriteSize.x * (int)_lastSpriteSize.y;

        if (_lastIsAnimateSprite)
        {
            _frameTimer += Time.deltaTime;
            // The loop catches up after a long frame. With an interval of 0.1 and a deltaTime of
            // 0.25, it takes two steps and carries 0.05 over. Checking _lastIsAnimateSprite stops
            // the loop once a one-shot animation ends.
            while (_frameTimer >= _FrameInterval && _lastIsAnimateSprite)
            {
                _frameTimer -= _FrameInterval;
                int next = _SpriteIndex + 1 + _FrameSkip;
                // With 8 cells, index 6 and a skip of 1, next is 8. A one-shot animation then
                // holds cell 7 and stops, while a looping one wraps to cell 0.
                if (next >= cellCount && _IsOneShotSpriteAnimation)
                {
                    _SpriteIndex = cellCount - 1;
                    // Both flags are cleared so UpdateIsAnimateSprite sees no change and does not
                    // reset the timer on the next frame.
                    _IsAnimateSprite = _lastIsAnimateSprite = false;
                }
                else
                {
                    _SpriteIndex = next % cellCount;
                }
            }
        }

        if (_lastSpriteIndex == _SpriteIndex && !_dirty._IsDirtyMesh)
        {
            return false;
        }

        _dirty._IsDirtyMesh = true;
        _lastSpriteIndex = _SpriteIndex;
        Vector2[] uv = Geometry.GetTileUVArray(_lastSpriteSize, _lastSpriteIndex);
        _uvOffset = uv[0] - Vector2.up;

        return true;
    }

    virtual protected void UpdateMeshUV()
    {
        if (_dirty._IsDirtyMesh == false)
        {
            return;
        }

        // Runs after the size and index steps, so it uses the grid and cell they just applied.
        _cachedMesh.uv = Geometry.GetTileUVArray(_lastSpriteSize, _lastSpriteIndex);
    }
}

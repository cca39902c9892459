/*
 * Draws a text with a second, offset copy behind it as a shadow. Initialise adds a child "style"
 * object whose own TextMesh shares the main text's font, size, layer and material. After the base
 * text update, every update copies the main mesh's text and layout onto the shadow. The shadow's
 * offset and colour are recomputed only when _StylePosition, _StyleColour or the alpha change.
 */
using UnityEngine;

public class UIStyledText : UIText
{
    #region Public Variable
    //offset of the shadow copy in pixels
    public Vector2 _StylePosition = UIConst.STYLE_TEXT_DEFAULT_POSITION;
    public Color _StyleColour = new Color(0.0f, 0.0f, 0.0f, 0.5f);
    #endregion variable

    #region Protected Variable
    protected TextMesh _styleTextMesh;
    protected Transform _styleTransform;
    protected Vector2 _lastStylePosition = Vector2.zero;
    protected Color _lastStyleColour = Color.clear;
    #endregion variable

    override public void Initialise(UIEntity parent)
    {
        if (_cachedTransform)
        {
            return;
        }

        base.Initialise(parent);

        _type = UI_TYPE.StyledText;

        GameObject styleObject = new GameObject("style");
        styleObject.layer = gameObject.layer;
        _styleTransform = styleObject.transform;
        _styleTransform.parent = _cachedTransform;
        _styleTransform.localPosition = Vector3.zero;
        _styleTransform.localScale = Vector3.one;
        _styleTextMesh = styleObject.AddComponent<TextMesh>();
        _styleTextMesh.font = _cachedTextMesh.font;
        _styleTextMesh.fontSize = _cachedTextMesh.fontSize;
        // Sharing the material lets the shadow render with the same font texture as the main text.
        styleObject.AddComponent<MeshRenderer>().sharedMaterial = _cachedRenderer.sharedMaterial;
    }

    override public void UpdateEntity(UIDirty forceUpdate = null)
    {
        base.UpdateEntity(forceUpdate);

        UpdateStyle();
    }

    //return false if false
    virtual protected bool UpdateStyle()
    {
        // These are copied on every call, not only on change, so the shadow follows whatever
        // UIText applied this frame.
        _styleTextMesh.text = _cachedTextMesh.text;
        _styleTextMesh.alignment = _cachedTextMesh.alignment;
        _styleTextMesh.anchor = _cachedTextMesh.anchor;
        _styleTextMesh.lineSpacing = _cachedTextMesh.lineSpacing;
        _styleTextMesh.characterSize = _cachedTextMesh.characterSize;

        // The shadow colour depends on _resultAlpha, so a dirty alpha re-runs this step even when
        // position and colour are unchanged.
        if (_lastStylePosition == _StylePosition
            && _lastStyleColour == _StyleColour
            && !_dirty._IsDirtyAlpha)
        {
            return false;
        }

        _lastStylePosition = _StylePosition;
        _lastStyleColour = _StyleColour;

        // Converts the pixel offset to world units. The y value is negated so a positive pixel
        // offset moves the shadow down, and z is fixed at the style depth.
        Vector3 offset = _lastStylePosition * UIVariable._RelativeScale * UIVariable._ScreenPerUnit;
        offset.y *= -1.0f;
        offset.z = UIConst.STYLE_TEXT_DEFAULT_DEPTH;
        _styleTransform.localPosition = offset;

        Color colour = _lastStyleColour;
        // For example, a style alpha of 0.5 and a result alpha of 0.4 give 0.2.
        colour.a *= _resultAlpha;
        _styleTextMesh.color = colour;

        return true;
    }
}

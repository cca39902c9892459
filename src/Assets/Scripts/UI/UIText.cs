/*
 * Shows a string through a Unity TextMesh, with alignment, line spacing, colour, alpha and
 * optional word wrapping. Initialise builds the TextMesh from a font in Resources, adds a renderer
 * and a disabled box collider, and sets _Size to one, since _Size is the character scale here.
 * After the base update, each UpdateEntity runs the text, colour and alpha steps. Each step
 * applies changes against its _last copies, or applies everything when the matching dirty flag is
 * set. MakeLines prepares the shown string from <w> markers and the wordwrap width.
 */
using UnityEngine;

public class UIText : UIBoard
{
    #region Public Variable
    public string _Text = "";
    public TextAlignment _Alignment = TextAlignment.Left;
    public float _LineSpacing = 1.0f;
    //pixels a line may take before it wraps
    public float _WordwrapWidth = 0.0f;
    public bool _IsWordwrap = false;
    #endregion variable

    #region Protected Variable
    //nominal glyph width in pixels at size 1, used for wrapping
    protected const float GLYPH_WIDTH = 16.0f;
    protected const int FONT_SIZE = 32;

    protected TextMesh _cachedTextMesh;
    protected MeshRenderer _cachedRenderer;

    protected string _lastText = null;
    protected TextAlignment _lastAlignment = TextAlignment.Left;
    protected float _lastLineSpacing = 1.0f;
    protected float _lastWordwrapWidth = 0.0f;
    protected bool _lastIsWordwrap = false;
    #endregion variable

    override public void Initialise(UIEntity parent)
    {
        if (_cachedTransform)
        {
            return;
        }

        InitialiseEssential(parent);

        _type = UI_TYPE.Text;
        _Size = Vector2.one;

        _cachedCollider = gameObject.AddComponent<BoxCollider>();
        // The collider is added but left disabled.
        _cachedCollider.enabled = false;

        Font font = Resources.Load(UIString.FONT_PATH) as Font;
        _cachedTextMesh = gameObject.AddComponent<TextMesh>();
        _cachedTextMesh.font = font;
        _cachedTextMesh.fontSize = FONT_SIZE;
        _cachedTextMesh.anchor = TextAnchor.MiddleCenter;
        _cachedRenderer = gameObject.AddComponent<MeshRenderer>();
        // Without a font, the renderer gets no material.
        if (font)
        {
            _cachedRenderer.sharedMaterial = font.material;
        }
    }

    override public void UpdateEntity(UIDirty forceUpdate = null)
    {
        base.UpdateEntity(forceUpdate);

        UpdateText();
        UpdateColour();
        UpdateAlpha();
    }

    //return false if false
    //a text keeps its fractional size: it is the character scale
    override protected bool UpdateSize()
    {
        if (_lastSize == _Size && !_dirty._IsDirtySize)
        {
            return false;
        }

        // Marks the size dirty so UpdateText rewraps in the same frame.
        _dirty._IsDirtySize = true;
        _lastSize = _Size;
        // For example, a _Size.x of 0.5 with auto adjust on and _RelativeScale 2 gives a character
        // size of 1 times CHARACTER_SCALE.
        _scaledSize = _lastIsAutoAdjustSize ? _Size * UIVariable._RelativeScale : _Size;
        _cachedTextMesh.characterSize = _scaledSize.x * UIConst.CHARACTER_SCALE;

        return true;
    }

    //return false if false
    virtual protected bool UpdateText()
    {
        if (_lastText == _Text
            && _lastAlignment == _Alignment
            && _lastLineSpacing == _LineSpacing
            && _lastWordwrapWidth == _WordwrapWidth
            && _lastIsWordwrap == _IsWordwrap
            && !_dirty._IsDirtySize)
        {
            return false;
        }

        _lastText = _Text;
        _lastAlignment = _Alignment;
        _lastLineSpacing = _LineSpacing;
        _lastWordwrapWidth = _WordwrapWidth;
        _lastIsWordwrap = _IsWordwrap;

        _cachedTextMesh.text = MakeLines(_lastText);
        _cachedTextMesh.alignment = _lastAlignment;
        _cachedTextMesh.lineSpacing = _lastLineSpacing;
        // The anchor follows the alignment, and Center or any other value centres the text.
        switch (_lastAlignment)
        {
            case TextAlignment.Left:
                _cachedTextMesh.anchor = TextAnchor.MiddleLeft;
                break;
            case TextAlignment.Right:
                _cachedTextMesh.anchor = TextAnchor.MiddleRight;
                break;
            default:
                _cachedTextMesh.anchor = TextAnchor.MiddleCenter;
                break;
        }

        return true;
    }

    //return false if false
    virtual protected bool UpdateColour()
    {
        // Only rgb is checked here because UpdateAlpha handles alpha. The colour is written with
        // the current _resultAlpha, which UpdateAlpha, running next, may replace.
        if (_lastColour.r == _Colour.r
            && _lastColour.g == _Colour.g
            && _lastColour.b == _Colour.b
            && !_dirty._IsDirtyColour)
        {
            return false;
        }

        _lastColour.r = _Colour.r;
        _lastColour.g = _Colour.g;
        _lastColour.b = _Colour.b;
        _cachedTextMesh.color = new Color(_lastColour.r, _lastColour.g, _lastColour.b, _resultAlpha);

        return true;
    }

    //return false if false
    override protected bool UpdateAlpha()
    {
        if (_lastColour.a == _Colour.a && !_dirty._IsDirtyAlpha)
        {
            return false;
        }

        // Flags the children so they recompute their alpha from this one.
        _childrenDirty._IsDirtyAlpha = true;
        _lastColour.a = _Colour.a;
        // For example, an own alpha of 0.5 under a parent at 0.8 gives 0.4, and without a parent
        // the own alpha is used.
        _resultAlpha = _lastColour.a * (_parentEntity ? _parentEntity.ResultAlpha : 1.0f);
        Color colour = _cachedTextMesh.color;
        colour.a = _resultAlpha;
        _cachedTextMesh.color = colour;

        return true;
    }

    //<w> breaks the line; wrapping keeps each line within the wordwrap width
    protected string MakeLines(string text)
    {
        // A null text becomes empty, and each <w> becomes a line break before wrapping, so
        // explicit breaks survive.
        string broken = (text ?? "").Replace("<w>", "\n");
        if (_lastIsWordwrap == false || _lastWordwrapWidth <= 0.0f)
        {
            return broken;
        }

        string[] lines = broken.Split('\n');
        // Characters per line. For example, a width of 320 with a glyph of 16 at size 0.5 gives
        // 40, and the limit is never below 1.
        int limit = Mathf.Max(1, (int)(_lastWordwrapWidth / (GLYPH_WIDTH * _Size.x)));
        System.Text.StringBuilder result = new System.Text.StringBuilder();
        for (int i = 0; i < lines.Length; i++)
        {
            int length = 0;
            foreach (string word in lines[i].Split(' '))
            {
                // With a limit of 10, "aaaa bbbbbb" needs 4+1+6=11, so bbbbbb starts a new line. A
                // word longer than the limit stays whole on its own line.
                if (length > 0 && length + 1 + word.Length > limit)
                {
                    result.Append('\n');
                    length = 0;
                }
                else if (length > 0)
                {
                    result.Append(' ');
                    length++;
                }
                result.Append(word);
                length += word.Length;
            }
            // Puts back the breaks between the original lines, but none after the last.
            if (i < lines.Length - 1)
            {
                result.Append('\n');
            }
        }
        return result.ToString();
    }
}

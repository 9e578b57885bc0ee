/*
 * Draws a multi-line string from a FontRenderer's glyph atlas at the GameObject's world transform.
 * Setting Text splits the string on newlines and sizes three rect arrays from the renderer's
 * character count. The next Update decomposes the world matrix and has the renderer fill the
 * source and destination rects. Every Draw then copies the destination rects, adds the camera
 * offset, and hands them to DrawText.
 */
namespace IxdaTec.Core.Components;

using SDL2;
using BMFont;
using System.Numerics;
using System;

public class TextBox : Component
{
    readonly FontRenderer _fontRenderer;
    double _renderRotation;
    Vector2 _direction;
    Vector3    _renderTranslation;
    Vector3    _renderScale;
    Quaternion _renderQuaternion;

    string _text;
    string[] _lines;
    SDL.SDL_Rect[] _textSourceRects;
    SDL.SDL_Rect[] _textDestRects;
    SDL.SDL_Rect[] _finalRects;
    public SDL.SDL_Color Color { get; set; }

    public string Text
    {
        get => _text;
        set
        {
            _text = value;
            // Setting Text resizes the rect buffers and marks the component dirty, so the next
            // Update rebuilds the glyph map.
            _lines = value.Split('\n');
            int characterCount = _fontRenderer.CalculateCharacterCount(ref _lines);
            _textSourceRects = new SDL.SDL_Rect[characterCount];
            _textDestRects = new SDL.SDL_Rect[characterCount];
            _finalRects = new SDL.SDL_Rect[characterCount];
            IsDirty = true;
        }
    }

    public TextBox(string text, FontRenderer fontRenderer)
    {
        // _fontRenderer must be set before Text, because the Text setter calls
        // CalculateCharacterCount on it.
        _fontRenderer = fontRenderer;
        Text          = text;
        Color         = new SDL.SDL_Color{r = 255, g = 255, b = 255, a = 255};
    }

    public override void Update(float deltaTime)
    {
        if (IsDirty)
        {
            UpdateTextMap();
            IsDirty = false;
        }
    }

    public override void Draw(IntPtr renderer)
    {
        // The font atlas texture is shared, so the color is applied right before this box's glyphs
        // are drawn.
        SDL.SDL_SetTextureColorMod(_fontRenderer.SpriteData.AtlasTexture2D, Color.r, Color.g, Color.b);

        UpdateFinalRects();

        _fontRenderer.DrawText(renderer, ref _textSourceRects, ref _finalRects, ref _renderRotation);
    }

    void UpdateFinalRects()
    {
        // This runs on every Draw, so a camera move needs no rebuild. The three arrays always have
        // the same length because the Text setter allocates them together.
        for (int i = 0; i < _finalRects.Length; i++) {
            _finalRects[i].x = _textDestRects[i].x + Game.CameraOffsetX;
            _finalRects[i].y = _textDestRects[i].y + Game.CameraOffsetY;
            _finalRects[i].w = _textDestRects[i].w;
            _finalRects[i].h = _textDestRects[i].h;
        }

    }

    void UpdateTextMap()
    {
        Matrix4x4.Decompose(GameObject.Transform.WorldTransform, out _renderScale, out _renderQuaternion, out _renderTranslation);
        _direction      = Vector2.Transform(Vector2.UnitX, _renderQuaternion);
        // As in Sprite, the angle comes from turning unit X by the world rotation, so any parent
        // rotation is included.
        _renderRotation = Math.Atan2(_direction.Y, _direction.X);

        _fontRenderer.GenerateTextMap(
            ref _lines,
            ref _renderTranslation,
            ref _renderRotation,
            ref _renderScale,
            ref _textSourceRects,
            ref _textDestRects);
    }
}

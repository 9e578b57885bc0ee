namespace IxdaTec.Core.BMFont;

using System;
using System.Collections.Generic;
using System.Numerics;
using Data;
using SDL2;

/// <summary>
/// Lays out and draws text from one font page. SpriteData is the page's region inside the atlas,
/// so every glyph box is offset by its rect.
/// </summary>
public class FontRenderer
{
    readonly FontFile                  _fontFile;
    readonly Dictionary<char, FontChar> _characterMap;

    public SpriteData SpriteData { get; }

    public FontRenderer(FontFile fontFile, SpriteData spriteData)
    {
        _fontFile     = fontFile;
        SpriteData    = spriteData;
        _characterMap = new Dictionary<char, FontChar>();
        foreach (var fontChar in fontFile.Chars)
        {
            _characterMap[(char)fontChar.Id] = fontChar;
        }
    }

    public int CalculateCharacterCount(ref string[] lines)
    {
        int count = 0;
        foreach (var line in lines)
        {
            count += line.Length;
        }
        return count;
    }

    /// <summary>
    /// Each line is centred on translation.X, the first line's top at translation.Y and each next
    /// line LineHeight lower. Scale and rotation apply about the translation. A character the font
    /// lacks gets an empty rect.
    /// </summary>
    public void GenerateTextMap(ref string[] lines, ref Vector3 translation, ref double rotation, ref Vector3 scale,
        ref SDL.SDL_Rect[] sourceRects, ref SDL.SDL_Rect[] destRects)
    {
        var pivot = new Vector2(translation.X, translation.Y);
        int index = 0;
        for (int line = 0; line < lines.Length; line++)
        {
            int lineWidth = 0;
            foreach (var character in lines[line])
            {
                if (_characterMap.TryGetValue(character, out var fontChar))
                {
                    lineWidth += fontChar.XAdvance;
                }
            }

            float penX = translation.X - lineWidth * scale.X / 2F;
            float penY = translation.Y + line * _fontFile.Common.LineHeight * scale.Y;
            foreach (var character in lines[line])
            {
                if (!_characterMap.TryGetValue(character, out var fontChar))
                {
                    // A character the font lacks keeps its empty rects.
                    index++;
                    continue;
                }

                sourceRects[index] = new SDL.SDL_Rect
                {
                    x = fontChar.X + SpriteData.Rect.x, y = fontChar.Y + SpriteData.Rect.y,
                    w = fontChar.Width, h = fontChar.Height
                };

                // The glyph's centre turns about the translation; SDL then turns the glyph about
                // its own centre by the same angle when it is drawn.
                float width  = fontChar.Width * scale.X;
                float height = fontChar.Height * scale.Y;
                var centre = Utilities.RotateAround(
                    new Vector2(penX + fontChar.XOffset * scale.X + width / 2F, penY + fontChar.YOffset * scale.Y + height / 2F),
                    pivot, rotation);
                destRects[index] = new SDL.SDL_Rect
                {
                    x = (int)MathF.Round(centre.X - width / 2F), y = (int)MathF.Round(centre.Y - height / 2F),
                    w = (int)width, h = (int)height
                };

                penX += fontChar.XAdvance * scale.X;
                index++;
            }
        }
    }

    /// <summary>
    /// SDL takes the angle in degrees, as in Sprite.
    /// </summary>
    public void DrawText(IntPtr renderer, ref SDL.SDL_Rect[] sourceRects, ref SDL.SDL_Rect[] destRects, ref double rotation)
    {
        for (int i = 0; i < sourceRects.Length; i++)
        {
            SDL.SDL_RenderCopyEx(
                renderer,
                SpriteData.AtlasTexture2D,
                ref sourceRects[i],
                ref destRects[i],
                rotation * Utilities.RadiansToDegrees,
                IntPtr.Zero,
                SDL.SDL_RendererFlip.SDL_FLIP_NONE);
        }
    }
}

using System;
using System.Linq;
using System.Numerics;
using IxdaTec.Core;
using IxdaTec.Core.BMFont;
using IxdaTec.Core.Components;
using IxdaTec.Core.Data;
using SDL2;
using Xunit;

namespace IxdaTec.Ggj.Tests;

public class TextTests
{
    const uint White = 0xFFFFFF;
    const uint Red = 0xFF0000;

    /// <summary>
    /// Draws the scene with the camera put so that world (0, top) lands on the target's centre
    /// (100, 135).
    /// </summary>
    static void DrawAt(SceneRun run, int top)
    {
        Game.CameraOffsetX = 100;
        Game.CameraOffsetY = 135 - top;
        SDL.SDL_SetRenderDrawColor(run.Renderer, 0, 0, 0, 255);
        SDL.SDL_RenderClear(run.Renderer);
        run.Scene.PreDraw();
        run.Scene.Draw(run.Renderer);
    }

    [Fact]
    public void TitleAndSignpostGlyphsLandCentredWhereTheLevelPutsThem()
    {
        using var run = new SceneRun();
        run.Step();

        // "Deep" in m6x11: four 6x11 boxes 7 apart, 28 wide in all, centred on x 0 from y 64.
        DrawAt(run, 64);
        Assert.Equal([0u, White, White, 0u, White, White, 0u], new[] { -15, -14, -9, -8, -7, 12, 13 }
            .Select(x => run.Pixel(100 + x, 140)));
        Assert.Equal(0u, run.Pixel(100, 135 + 11));

        // New text on a title that does not move is laid out on the next step: "Up" is 14 wide.
        run.Find("Game Title").GetComponent<TextBox>().Text = "Up";
        run.Step();
        DrawAt(run, 64);
        Assert.Equal([0u, White, White, 0u, White, White, 0u], new[] { -14, -7, -2, -1, 0, 5, 6 }
            .Select(x => run.Pixel(100 + x, 140)));

        // The first signpost's text, 27 characters of m3x6 4 apart, starts 8 above its board at
        // y -138; red glyphs on the white board.
        GameObject signpost = run.All("TextBox")[0];
        signpost.Children[0].GetComponent<TextBox>().Color = new SDL.SDL_Color { r = 255, a = 255 };
        DrawAt(run, -146);
        Assert.Equal([White, Red, Red, White, Red, Red, White], new[] { -55, -54, -52, -51, -50, 52, 54 }
            .Select(x => run.Pixel(100 + x, 137)));
    }

    [Fact]
    public void LinesMissingCharactersAndRotation()
    {
        var font = new FontRenderer(FontLoader.Load("Assets/Fonts/m3x6.fnt"),
            new SpriteData(IntPtr.Zero, new SDL.SDL_Rect { x = 2, y = 164, w = 128, h = 64 }, default));
        string[] lines = ["ab\u00e9", "a"];
        var translation = new Vector3(0, 10, 0);
        var scale = Vector3.One;
        double rotation = 0;
        var sourceRects = new SDL.SDL_Rect[font.CalculateCharacterCount(ref lines)];
        var destRects = new SDL.SDL_Rect[sourceRects.Length];
        font.GenerateTextMap(ref lines, ref translation, ref rotation, ref scale, ref sourceRects, ref destRects);

        // 'a' is the page's glyph in column 1, row 2, offset by the page's place in the atlas.
        Assert.Equal((2 + 4, 164 + 14), (sourceRects[0].x, sourceRects[0].y));
        Assert.Equal(default, destRects[2]);
        Assert.Equal(default, sourceRects[2]);
        // The second line sits LineHeight (7) lower and is centred on its own.
        Assert.Equal((-2, 17), (destRects[3].x, destRects[3].y));
        Assert.Equal((-4, 10), (destRects[0].x, destRects[0].y));

        // Turned a quarter about the translation, the line runs down the screen.
        rotation = Utilities.PiOver2;
        font.GenerateTextMap(ref lines, ref translation, ref rotation, ref scale, ref sourceRects, ref destRects);
        Assert.Equal(destRects[0].x, destRects[1].x);
        Assert.Equal(4, destRects[1].y - destRects[0].y);
    }
}

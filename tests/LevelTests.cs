/*
 * Tests of the level layout and draw order. The first builds MainScene through SceneRun and
 * compares the positions of named objects with the level's fixed layout. The second draws two
 * tinted blocks in a bare Scene and reads pixels back from the renderer.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using IxdaTec.Core;
using IxdaTec.Core.Components;
using SDL2;
using Xunit;

namespace IxdaTec.Ggj.Tests;

public class LevelTests
{
    /// <summary>
    /// Positions come in scene list order, which the expected arrays must keep.
    /// </summary>
    static Vector3[] Places(SceneRun run, string name) => run.All(name).Select(g => g.Transform.Position).ToArray();

    static Vector3 V(float x, float y) => new(x, y, 0);

    [Fact]
    public void InitLoadsEveryAssetAndBuildsTheLayout()
    {
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // Setup output is captured so that any Unable to load message fails the test, and the
        // console is restored before the asserts.
        Console.SetOut(log);
        using var run = new SceneRun();
        Console.SetOut(console);

        Assert.DoesNotContain("Unable to load", log.ToString());
        Assert.NotEqual(IntPtr.Zero, run.Scene.Atlas.AtlasTexture2D);
        // Fourteen handles sit in private fields named with a leading underscore, and none is
        // zero.
        Assert.Equal(14, run.Sounds("_").Length);
        Assert.DoesNotContain(IntPtr.Zero, run.Sounds("_"));
        Assert.Equal(1, SDL_mixer.Mix_PlayingMusic());

        Assert.Equal(V(0, -32), run.Ball.Transform.Position);
        Assert.Equal(
        [
            V(0, 0), V(0, -92), V(0, -184), V(0, -276), V(92, -276), V(184, -276), V(276, -276), V(368, -276),
            V(368, -368), V(368, -552), V(460, -552), V(644, -552), V(644, -644), V(644, -828), V(736, -828),
            V(920, -828), V(920, -920), V(920, -1012), V(920, -1104), V(920, -1288)
        ], Places(run, "Bubble"));
        // Worked: the bubbles at x 460 and 644 are 184 apart, and two obstacles split that gap in
        // thirds, at about 521.3 and 582.7; the pair between y −644 and −828 does the same.
        Assert.Equal([V(322, -276), V(368, -460), V(460 + 184 / 3f, -552), V(460 + 368 / 3f, -552),
            V(644, -644 - 184 / 3f), V(644, -644 - 368 / 3f)], Places(run, "Obstacle"));
        Assert.Equal([V(828, -828), V(920, -1196)], Places(run, "ObstaclePivot"));
        Assert.Equal([2, 4], run.All("ObstaclePivot").Select(p => p.Children.Count));
        Assert.Equal([V(0, -138), V(0, -322), V(184, -322), V(368, -414), V(460, -598), V(644, -874),
            V(920, -874), V(920, -1334), V(920, -1380)], Places(run, "TextBox"));
    }

    [Fact]
    public void TopLevelObjectsDrawByZAtTheCameraOffset()
    {
        using var run = new SceneRun(withScene: false);
        using var scene = new Scene("Z order");
        GameObject Block(float z, byte red, byte blue)
        {
            var block = new GameObject("Block");
            block.AddComponent(new Sprite(scene.Atlas.SpritesEnemiesBlock01) { Color = new SDL.SDL_Color { r = red, b = blue } });
            block.Transform.Position = new Vector3(0, 0, z);
            block.Update(0);
            scene.GameObjects.Add(block);
            return block;
        }
        GameObject red = Block(1, 255, 0);
        Block(0, 0, 255);
        // No Step runs here, so the offsets are set by hand.
        Game.CameraOffsetX = 50;
        Game.CameraOffsetY = 60;

        // The higher Z is drawn first, so the lower one covers it.
        scene.PreDraw();
        scene.Draw(run.Renderer);
        Assert.Equal(0x0000FFu, run.Pixel(50, 60));

        // A Z below blue's now puts red on top.
        red.Transform.Position = new Vector3(0, 0, -1);
        red.Update(0);
        scene.PreDraw();
        scene.Draw(run.Renderer);
        Assert.Equal(0xFF0000u, run.Pixel(50, 60));
        // The 32x32 block is centred on the camera offset.
        Assert.Equal(0xFF0000u, run.Pixel(50 - 16, 60 - 16));
        // The block covers x from 34 and y from 44 upward, so the pixel at (33,43) lies outside
        // it.
        Assert.NotEqual(0xFF0000u, run.Pixel(50 - 17, 60 - 17));
    }
}

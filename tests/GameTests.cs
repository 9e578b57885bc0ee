/*
 * End-to-end tests that start the real game on its own thread through GameRun and act on it from
 * outside, with pushed SDL events and keys sent by xdotool. Each run ends the game loop, either by
 * a quit event or in Dispose.
 */
using System;
using System.Linq;
using IxdaTec.Core;
using IxdaTec.Core.Components;
using SDL2;
using Xunit;

namespace IxdaTec.Ggj.Tests;

public class GameTests
{
    [Fact]
    public void StartsWithTheLevelAndQuitsOnAQuitEvent()
    {
        using var run = new GameRun();
        IntPtr window = GameRun.Window();
        SDL.SDL_GetWindowSize(window, out int width, out int height);
        Assert.Equal((400, 540), (width, height));
        Assert.NotEqual(0u, SDL.SDL_GetWindowFlags(window) & (uint)SDL.SDL_WindowFlags.SDL_WINDOW_RESIZABLE);
        var scene = Assert.IsType<MainScene>(Game.ActiveScene);
        Assert.Contains(scene.GameObjects, g => g.Name == "Ball");

        // Quit pushes SDL_QUIT, then waits up to five seconds for the game thread.
        Assert.True(run.Quit(), "the loop did not end on a quit event");
        // Close disposed the scene, which frees the atlas texture.
        Assert.Equal(IntPtr.Zero, scene.Atlas.AtlasTexture2D);
    }

    [Fact]
    public void EscapeQuits()
    {
        using var run = new GameRun();
        GameRun.Xdotool("search --name Deep windowfocus %1 keydown Escape");
        Assert.True(run.Ended(), "Escape did not end the loop");
        // Key is not used here, so Escape is released by hand.
        GameRun.Xdotool("keyup Escape");
    }

    [Fact]
    public void FTogglesDesktopFullscreen()
    {
        using var run = new GameRun();
        IntPtr window = GameRun.Window();
        // SDL's desktop fullscreen flag contains the plain fullscreen bit, so all of its bits are
        // required, not just any overlap.
        Func<bool> fullscreen = () => (SDL.SDL_GetWindowFlags(window) & (uint)SDL.SDL_WindowFlags.SDL_WINDOW_FULLSCREEN_DESKTOP)
            == (uint)SDL.SDL_WindowFlags.SDL_WINDOW_FULLSCREEN_DESKTOP;
        Assert.True(GameRun.Key("f", fullscreen), "F did not go fullscreen");
        Assert.True(GameRun.Key("f", () => !fullscreen()), "a second F did not leave fullscreen");
    }

    [Fact]
    public void LeftButtonShowsTheClickCursorUntilReleased()
    {
        using var run = new GameRun();
        IntPtr normal = SDL.SDL_GetCursor();
        // Button 1 is SDL's left mouse button.
        GameRun.Push(SDL.SDL_EventType.SDL_MOUSEBUTTONDOWN, 1);
        Assert.True(GameRun.Wait(() => SDL.SDL_GetCursor() != normal), "no click cursor");
        GameRun.Push(SDL.SDL_EventType.SDL_MOUSEBUTTONUP, 1);
        Assert.True(GameRun.Wait(() => SDL.SDL_GetCursor() == normal), "the normal cursor did not come back");
    }

    [Fact]
    public void QOutlinesTheObstaclesOnly()
    {
        using var run = new GameRun();
        // Gathers the sprites of top-level objects and of their direct children, one level deep.
        var sprites = Game.ActiveScene.GameObjects
            .SelectMany(g => g.Children.Append(g))
            .Select(g => g.GetComponent<Sprite>())
            .Where(s => s != null).ToArray();
        // Q turns Debug on for every sprite that builds a bounding polygon, and for no other.
        Assert.True(GameRun.Key("q", () => sprites.Where(s => s.CalculateBoundingPolygon).All(s => s.Debug)));
        Assert.DoesNotContain(sprites, s => !s.CalculateBoundingPolygon && s.Debug);
    }
}

using System;
using System.Diagnostics;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using IxdaTec.Core;
using IxdaTec.Ggj;
using SDL2;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxdaTec.Ggj.Tests;

/// <summary>
/// Sets SDL up as Game.Init does, with SDL's virtual game controller attached before Input.Init,
/// and steps a MainScene as Game.Update and Game.Draw do.
/// </summary>
public sealed class SceneRun : IDisposable
{
    public readonly IntPtr Window;
    public readonly IntPtr Renderer;
    public readonly IntPtr Joystick;
    public readonly MainScene Scene;

    public SceneRun(bool withScene = true)
    {
        // Without a window manager the harness window may never get the focus, and SDL drops
        // controller input while no window has it.
        SDL.SDL_SetHint(SDL.SDL_HINT_JOYSTICK_ALLOW_BACKGROUND_EVENTS, "1");
        SDL.SDL_Init(SDL.SDL_INIT_EVERYTHING);
        Window = SDL.SDL_CreateWindow("Harness", 0, 0, Game.RenderWidth, Game.RenderHeight, SDL.SDL_WindowFlags.SDL_WINDOW_SHOWN);
        Renderer = SDL.SDL_CreateRenderer(Window, -1, SDL.SDL_RendererFlags.SDL_RENDERER_SOFTWARE);
        SDL_image.IMG_Init(SDL_image.IMG_InitFlags.IMG_INIT_PNG);
        SDL_mixer.Mix_Init(SDL_mixer.MIX_InitFlags.MIX_INIT_OGG);
        SDL_mixer.Mix_OpenAudio(22050, SDL_mixer.MIX_DEFAULT_FORMAT, 2, 4096);
        Joystick = SDL.SDL_JoystickOpen(SDL.SDL_JoystickAttachVirtual((int)SDL.SDL_JoystickType.SDL_JOYSTICK_TYPE_GAMECONTROLLER, 6, 15, 0));
        Utilities.Init(Renderer);
        Input.Init();
        Game.CameraPosition = Vector3.Zero;
        if (withScene)
        {
            Scene = new MainScene("Test Scene");
        }
    }

    public void Stick(float x, float y)
    {
        SDL.SDL_JoystickSetVirtualAxis(Joystick, (int)SDL.SDL_GameControllerAxis.SDL_CONTROLLER_AXIS_LEFTX, (short)(x * 32767));
        SDL.SDL_JoystickSetVirtualAxis(Joystick, (int)SDL.SDL_GameControllerAxis.SDL_CONTROLLER_AXIS_LEFTY, (short)(y * 32767));
    }

    public void Button(SDL.SDL_GameControllerButton button, bool down)
    {
        SDL.SDL_JoystickSetVirtualButton(Joystick, (int)button, (byte)(down ? 1 : 0));
    }

    /// <summary>
    /// One frame: Input.Update, the camera offsets, the scene's Update, PreDraw and Draw.
    /// </summary>
    public void Step(float deltaTime = 1 / 60F)
    {
        Input.Update();
        Game.CameraOffsetX = (int)(Game.RenderWidth / 2f - Game.CameraPosition.X);
        Game.CameraOffsetY = (int)(Game.RenderHeight / 2f - Game.CameraPosition.Y);
        Scene?.Update(deltaTime);
        SDL.SDL_RenderClear(Renderer);
        Scene?.PreDraw();
        Scene?.Draw(Renderer);
    }

    /// <summary>
    /// Steps with a short sleep (the ball's fall speed grows with wall-clock time) until the
    /// condition holds; false after maxSteps.
    /// </summary>
    public bool StepUntil(Func<bool> condition, int maxSteps = 600, float deltaTime = 1 / 60F)
    {
        for (int i = 0; i < maxSteps; i++)
        {
            Step(deltaTime);
            if (condition())
            {
                return true;
            }
            Thread.Sleep(2);
        }
        return false;
    }

    /// <summary>
    /// Presses the button, steps until Input reads the press, then releases it and steps until
    /// Input reads the release.
    /// </summary>
    public void Press(SDL.SDL_GameControllerButton button)
    {
        Button(button, true);
        StepUntil(() => Input.GetButtonDown(button), 5);
        Button(button, false);
        StepUntil(() => !Input.GetButtonDown(button), 5);
    }

    public GameObject Find(string name) => Scene.GameObjects.First(g => g.Name == name);

    public GameObject Ball => Find("Ball");

    public GameObject[] All(string name) => Scene.GameObjects.Where(g => g.Name == name).ToArray();

    /// <summary>
    /// The sound handles that MainScene loaded into the named private fields.
    /// </summary>
    public IntPtr[] Sounds(string prefix) => typeof(MainScene)
        .GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
        .Where(f => f.Name.StartsWith(prefix))
        .Select(f => (IntPtr)f.GetValue(Scene)).ToArray();

    /// <summary>
    /// True when one of the given chunks is playing on some channel.
    /// </summary>
    public static bool Playing(IntPtr[] chunks) => Enumerable.Range(0, SDL_mixer.Mix_AllocateChannels(-1))
        .Any(c => SDL_mixer.Mix_Playing(c) != 0 && chunks.Contains(SDL_mixer.Mix_GetChunk(c)));

    public uint Pixel(int x, int y)
    {
        var rect = new SDL.SDL_Rect { x = x, y = y, w = 1, h = 1 };
        IntPtr pixel = Marshal.AllocHGlobal(4);
        SDL.SDL_RenderReadPixels(Renderer, ref rect, SDL.SDL_PIXELFORMAT_ARGB8888, pixel, 4);
        uint color = (uint)Marshal.ReadInt32(pixel) & 0xFFFFFF;
        Marshal.FreeHGlobal(pixel);
        return color;
    }

    public void Dispose()
    {
        Scene?.Dispose();
        SDL_mixer.Mix_HaltChannel(-1);
        Input.Close();
        Input.Controller = IntPtr.Zero;
        SDL.SDL_DestroyRenderer(Renderer);
        SDL.SDL_DestroyWindow(Window);
        SDL_mixer.Mix_CloseAudio();
        SDL_mixer.Mix_Quit();
        SDL_image.IMG_Quit();
        SDL.SDL_Quit();
    }
}

/// <summary>
/// Runs `new Game()` on its own thread, as the program's Main does, with no game controller.
/// </summary>
public sealed class GameRun : IDisposable
{
    readonly Thread _thread;

    public GameRun()
    {
        Game.ActiveScene = null;
        Game.CameraPosition = Vector3.Zero;
        Input.Quit = false;
        Input.Controller = IntPtr.Zero;
        _thread = new Thread(() => new Game());
        _thread.Start();
        Assert.True(Wait(() => Game.ActiveScene != null && Window() != IntPtr.Zero), "the game did not load its scene");
    }

    public static IntPtr Window() => Enumerable.Range(1, 20).Select(i => SDL.SDL_GetWindowFromID((uint)i)).FirstOrDefault(w => w != IntPtr.Zero);

    public static bool Wait(Func<bool> condition, int milliseconds = 5000)
    {
        var stopwatch = Stopwatch.StartNew();
        while (!condition())
        {
            if (stopwatch.ElapsedMilliseconds > milliseconds)
            {
                return false;
            }
            Thread.Sleep(10);
        }
        return true;
    }

    /// <summary>
    /// Focuses the X window of that name and holds the key down (xdotool, through XTEST, so that
    /// the X server's key state agrees) until the condition holds, then releases it and waits
    /// until Input has read the release. frame runs before each check, for a caller that steps
    /// Input itself. A busy X server now and then misses the focus, so a press is tried thrice.
    /// </summary>
    public static bool Key(string key, Func<bool> condition, string window = "Deep", Action frame = null)
    {
        bool seen = false;
        for (int attempt = 0; attempt < 3 && !seen; attempt++)
        {
            Xdotool($"search --name {window} windowfocus %1 keydown {key}");
            seen = Wait(() => { frame?.Invoke(); return condition(); }, 2000);
            Xdotool($"keyup {key}");
        }
        var scancode = SDL.SDL_GetScancodeFromName(key);
        return Wait(() => { frame?.Invoke(); return !Input.GetKeyDown(scancode); }) && seen;
    }

    public static void Xdotool(string arguments)
    {
        Process.Start("xdotool", arguments).WaitForExit();
    }

    public static void Push(SDL.SDL_EventType type, byte button = 0)
    {
        var e = new SDL.SDL_Event { type = type };
        e.button.button = button;
        SDL.SDL_PushEvent(ref e);
    }

    public bool Quit()
    {
        Push(SDL.SDL_EventType.SDL_QUIT);
        return Ended();
    }

    public bool Ended() => _thread.Join(5000);

    public void Dispose()
    {
        if (_thread.IsAlive)
        {
            Quit();
        }
    }
}

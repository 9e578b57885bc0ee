/*
 * Unit tests for engine parts, each driving single objects by hand through Update. Tests that need
 * SDL open a SceneRun with no scene. Keyboard tests hold a real key through xdotool on the Harness
 * window and pass run.Step as the frame action, so Input is polled while they wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using IxdaTec.Core;
using IxdaTec.Core.Components;
using IxdaTec.Core.Data;
using SDL2;
using Xunit;

namespace IxdaTec.Ggj.Tests;

public class EngineTests
{
    /// <summary>
    /// Adds a sibling under its object's parent on every Update.
    /// </summary>
    class Spawner : Component
    {
        /// <summary>
        /// Each call adds one new object under this object's parent, so it becomes a sibling, not a
        /// child.
        /// </summary>
        public override void Update(float deltaTime) => new GameObject("Spawned", GameObject.Parent);
    }

    static bool Near(Vector3 a, Vector3 b, float tolerance = 0.01f) => Vector3.Distance(a, b) < tolerance;

    [Fact]
    public void MoveRandomEasesToARandomPointInOneSecond()
    {
        using var run = new SceneRun(withScene: false);
        var mover = new GameObject("Mover");
        mover.AddComponent(new MoveRandom());
        // Updates in half-second steps until the mover leaves the origin while space is held, and
        // run.Step keeps Input polled meanwhile.
        Assert.True(GameRun.Key("space", () =>
        {
            mover.Update(0.5f);
            return mover.Transform.Position != Vector3.Zero;
        }, "Harness", () => run.Step()));

        // Quad.Out has covered three quarters of the way after half the second.
        Vector3 half = mover.Transform.Position;
        mover.Update(0.5f);
        Vector3 target = mover.Transform.Position;
        // Worked: Quad.Out(0.5) = 0.5 × (2 − 0.5) = 0.75, so starting at the origin the half-time
        // position is 0.75 of the target.
        Assert.True(Near(half, target * 0.75f), $"{half} is not three quarters of {target}");
        Assert.InRange(target.X, 0, 1920);
        Assert.InRange(target.Y, 0, 1080);
        mover.Update(0.5f);
        Assert.Equal(target, mover.Transform.Position);
    }

    [Fact]
    public void MouseFollowTakesTheMousePosition()
    {
        using var run = new SceneRun(withScene: false);
        var follower = new GameObject("Follower");
        follower.AddComponent(new MouseFollow());
        // The motion event goes into SDL's queue, and the Step after it polls Input before the
        // component reads it.
        var e = new SDL.SDL_Event { type = SDL.SDL_EventType.SDL_MOUSEMOTION };
        e.motion.x = 30;
        e.motion.y = 40;
        SDL.SDL_PushEvent(ref e);
        run.Step();
        follower.Update(0.1f);
        Assert.Equal(new Vector3(30, 40, 0), follower.Transform.Position);
    }

    [Fact]
    public void PlayRandomSfxPlaysOneOfItsSoundsOnSpace()
    {
        using var run = new SceneRun(withScene: false);
        IntPtr[] sounds = [SDL_mixer.Mix_LoadWAV("Assets/Sfx/Woosh01.ogg"), SDL_mixer.Mix_LoadWAV("Assets/Sfx/Woosh02.ogg")];
        var player = new GameObject("Player");
        player.AddComponent(new PlayRandomSfx(sounds));
        Assert.True(GameRun.Key("space", () =>
        {
            player.Update(0.1f);
            return SceneRun.Playing(sounds);
        }, "Harness", () => run.Step()));
    }

    [Fact]
    public void RotateArrowsTurnsWhileAOrDIsHeld()
    {
        using var run = new SceneRun(withScene: false);
        var arrow = new GameObject("Arrow");
        arrow.AddComponent(new RotateArrows());
        // The check stops at the first update that turns the arrow, so one 0.1 s update with a
        // held gives the −0.5 asserted below.
        Assert.True(GameRun.Key("a", () =>
        {
            arrow.Update(0.1f);
            return arrow.Transform.Rotation != 0;
        }, "Harness", () => run.Step()));
        Assert.Equal(-0.5f, arrow.Transform.Rotation, 4);
        Assert.True(GameRun.Key("d", () =>
        {
            arrow.Update(0.1f);
            return arrow.Transform.Rotation > -0.5f;
        }, "Harness", () => run.Step()));
        Assert.Equal(0f, arrow.Transform.Rotation, 4);
    }

    [Fact]
    public void GeometryAndListHelpers()
    {
        // The same 10 by 10 square is given in both windings: the inside test accepts either, and
        // a point to the right of it is outside.
        Vector2[] square = [new(0, 0), new(10, 0), new(10, 10), new(0, 10)];
        Vector2[] reversed = square.Reverse().ToArray();
        Vector2 inside = new(5, 5);
        Vector2 outside = new(15, 5);
        Assert.True(Utilities.IsInConvexPolygon(ref inside, ref square));
        Assert.True(Utilities.IsInConvexPolygon(ref inside, ref reversed));
        Assert.False(Utilities.IsInConvexPolygon(ref outside, ref square));

        // Worked: (2,1) is one unit right of the pivot (1,1), and a quarter turn makes that offset
        // (0,1), giving (1,2).
        Vector2 turned = Utilities.RotateAround(new Vector2(2, 1), new Vector2(1, 1), Utilities.PiOver2);
        Assert.True(Vector2.Distance(new Vector2(1, 2), turned) < 0.001f);
        // Worked: 5 is halfway through 0..10, and halfway through 100..200 is 150.
        Assert.Equal(150f, 5f.Remap(0, 10, 100, 200));

        Utilities.Init(IntPtr.Zero);
        var items = Enumerable.Range(0, 20).ToList();
        items.Shuffle();
        // The order is random, so only the contents are checked: sorted, they are still 0 to 19.
        Assert.Equal(Enumerable.Range(0, 20), items.Order());
    }

    [Fact]
    public void AnimationPlaysForwardReverseAndStops()
    {
        SpriteData[] frames = Enumerable.Range(0, 3).Select(_ => new SpriteData(IntPtr.Zero, default, default)).ToArray();
        var data = new AnimationData(10, frames);
        var gameObject = new GameObject("Animated");
        var sprite = new Sprite(frames[0]);
        gameObject.AddComponent(sprite);
        var animation = new Animation();
        gameObject.AddComponent(animation);

        // A frame lasts more than 1/Fps: each second update of 0.11 s moves one frame on.
        var shown = new List<SpriteData>();
        animation.Play(data);
        for (int i = 0; i < 8; i++)
        {
            gameObject.Update(0.11f);
            shown.Add(sprite.SpriteData);
        }
        // Past the last frame the animation holds it rather than looping.
        Assert.Equal([frames[0], frames[1], frames[2], frames[2], frames[2], frames[2], frames[2], frames[2]], shown);

        // Playing again shows the first frame at once, not the one left from the last play.
        animation.Play(data);
        Assert.Same(frames[0], sprite.SpriteData);

        shown.Clear();
        // Reverse play starts at the last frame and holds on the first.
        animation.Play(data, reverse: true);
        for (int i = 0; i < 6; i++)
        {
            gameObject.Update(0.11f);
            shown.Add(sprite.SpriteData);
        }
        Assert.Equal([frames[2], frames[1], frames[0], frames[0], frames[0], frames[0]], shown);

        animation.Play(data);
        // Stop comes right after Play, so later updates leave the sprite on the first frame that
        // Play set.
        animation.Stop();
        gameObject.Update(0.11f);
        gameObject.Update(0.11f);
        Assert.Same(frames[0], sprite.SpriteData);
    }

    [Fact]
    public void ControllerButtonsTellPressedThisFrameFromHeld()
    {
        using var run = new SceneRun(withScene: false);
        var a = SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A;
        // The virtual button changes only the joystick state, and Input sees it on a later Step,
        // so up to five steps are allowed.
        run.Button(a, true);
        Assert.True(run.StepUntil(() => Input.GetButtonDown(a), 5));
        // From these asserts: GetButton is true only on the frame the press is seen, GetButtonDown
        // is true while the button is held, and GetButtonUp is true only on the frame the release
        // is seen.
        Assert.True(Input.GetButton(a));
        run.Step();
        Assert.False(Input.GetButton(a));
        Assert.True(Input.GetButtonDown(a));
        run.Button(a, false);
        Assert.True(run.StepUntil(() => !Input.GetButtonDown(a), 5));
        Assert.True(Input.GetButtonUp(a));
        run.Step();
        Assert.False(Input.GetButtonUp(a));
    }

    [Fact]
    public void GameObjectComponentsParentsAndDirtyFlags()
    {
        var first = new AutoRotate();
        var gameObject = new GameObject("Holder");
        gameObject.AddComponent(first);
        // Of two components of one type, GetComponent returns the first added, and a base-type
        // lookup finds neither.
        gameObject.AddComponent(new AutoRotate());
        Assert.Same(first, gameObject.GetComponent<AutoRotate>());
        Assert.Null(gameObject.GetComponent<Component>());
        // This removes both AutoRotate instances and detaches the first one from its object.
        gameObject.RemoveComponent<AutoRotate>();
        Assert.Null(gameObject.GetComponent<AutoRotate>());
        Assert.Null(first.GameObject);

        var other = new GameObject("Other");
        var child = new GameObject("Child", gameObject);
        child.SetParent(other);
        Assert.Empty(gameObject.Children);
        Assert.Same(other, child.Parent);
        Assert.Contains(child, other.Children);

        // A child's Update may add an object under the parent that is walking its children.
        child.AddComponent(new Spawner());
        // One update of other runs the child's Spawner once, so Children ends with the child and
        // one new object, and the same update clears the child's dirty flag.
        other.Update(0);
        Assert.Equal(2, other.Children.Count);
        Assert.False(child.Transform.IsDirty);
        other.Transform.Position = Vector3.One;
        Assert.True(child.Transform.IsDirty);
    }

    [Fact]
    public void WorldTransformFollowsARotatedParent()
    {
        var parent = new GameObject("Parent", position: new Vector3(10, 0, 0));
        parent.Transform.Rotation = Utilities.PiOver2;
        parent.Transform.Scale = new Vector3(2, 2, 1);
        // Worked: the child's local (5,0) is scaled by 2 to (10,0), turned a quarter to (0,10) and
        // moved by (10,0) to (10,10).
        var child = new GameObject("Child", parent, new Vector3(5, 0, 0));
        parent.Update(0);
        Assert.True(Near(new Vector3(10, 10, 0), child.Transform.WorldTransform.Translation),
            child.Transform.WorldTransform.Translation.ToString());
    }
}

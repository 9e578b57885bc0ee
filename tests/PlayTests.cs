/*
 * Gameplay tests on a full MainScene, driven through SDL's virtual controller with Stick and
 * Press. Capture is the common starting point, leaving the ball settled in the first bubble at the
 * origin. The tests then check aiming, jumps, drops, respawns and deaths through positions, sprite
 * frames and which sound chunks are playing.
 */
using System;
using System.Linq;
using System.Numerics;
using IxdaTec.Core;
using IxdaTec.Core.Components;
using SDL2;
using Xunit;

namespace IxdaTec.Ggj.Tests;

/// <summary>
/// Plays MainScene through SDL's virtual game controller.
/// </summary>
public class PlayTests
{
    const SDL.SDL_GameControllerButton A = SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A;
    const SDL.SDL_GameControllerButton B = SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B;

    /// <summary>
    /// A wider tolerance than in the engine tests, for positions reached over many frames.
    /// </summary>
    static bool Near(Vector3 a, Vector3 b, float tolerance = 0.5f) => Vector3.Distance(a, b) < tolerance;

    /// <summary>
    /// Lets the ball fall into the first bubble and waits until the trap tween has ended at its
    /// centre.
    /// </summary>
    static void Capture(SceneRun run)
    {
        // The pop sound marks the capture, and the fall may take up to 600 steps.
        Assert.True(run.StepUntil(() => SceneRun.Playing(run.Sounds("_sfxPopBubble0"))), "no pop sound");
        // The trap tween lasts 0.35 s, 21 steps.
        for (int i = 0; i < 22; i++)
        {
            run.Step();
        }
        // 22 steps leave one step of margin, and the ball ends exactly on the first bubble, at the
        // origin.
        Assert.Equal(Vector3.Zero, run.Ball.Transform.Position);
    }

    [Fact]
    public void TheFallingBallIsCapturedByTheFirstBubble()
    {
        using var run = new SceneRun();
        GameObject bubble = run.Find("Bubble");
        Capture(run);
        Assert.Contains(bubble.GetComponent<Sprite>().SpriteData, run.Scene.Atlas.SpritesBubbleActive.FramesSpriteData);

        GameObject arrow = bubble.Children[0];
        // Stick right turns the arrow a quarter turn and stick up brings it back to 0, so rotation
        // 0 points up.
        run.Stick(1, 0);
        Assert.True(run.StepUntil(() => arrow.GetComponent<Sprite>().Enabled, 5), "the arrow did not show");
        Assert.Equal(Utilities.PiOver2, arrow.Transform.Rotation, 3);
        run.Stick(0, -1);
        Assert.True(run.StepUntil(() => arrow.Transform.Rotation == 0, 5), "the arrow did not follow the stick");
    }

    [Fact]
    public void AJumpsAlongTheStickAndOnceMoreInTheAir()
    {
        using var run = new SceneRun();
        GameObject ball = run.Ball;
        Capture(run);

        // With the stick centred, A does not launch the ball.
        run.Press(A);
        Assert.Equal(Vector3.Zero, ball.Transform.Position);

        run.Stick(1, 0);
        run.Press(A);
        Assert.True(SceneRun.Playing(run.Sounds("_sfxWoose")), "no woosh");
        // The ball leaves rightward in its jump frames, turned a quarter, and stays on the
        // bubble's line at y 0.
        Assert.True(run.StepUntil(() => ball.Transform.Position.X > 40, 60));
        Assert.Contains(ball.GetComponent<Sprite>().SpriteData, run.Scene.Atlas.SpritesBallJump.FramesSpriteData);
        Assert.Equal(Utilities.PiOver2, ball.Transform.Rotation, 3);
        Assert.Equal(0f, ball.Transform.Position.Y, 3);
        Assert.True(SceneRun.Playing(run.Sounds("_sfxPopBubbleWooze")), "the bubble left behind did not re-form");
        // The camera has followed only partway: its X lies between 1 and 40.
        Assert.Equal(Game.CameraPosition.X, Math.Clamp(Game.CameraPosition.X, 1, 40));

        // A single jump reaches about 92 units; the second one, from x > 40, goes past 140.
        run.Press(A);
        Assert.True(run.StepUntil(() => ball.Transform.Rotation == 0, 60), "the jump did not end in a fall");
        Assert.True(ball.Transform.Position.X > 140, $"no second jump: {ball.Transform.Position}");

        float x = ball.Transform.Position.X;
        float y = ball.Transform.Position.Y;
        run.Press(A);
        run.Step();
        // A third press leaves X alone, and Y keeps growing as the ball falls, so no jump
        // happened.
        Assert.Equal(x, ball.Transform.Position.X);
        Assert.True(ball.Transform.Position.Y > y, "a third jump happened");
    }

    [Fact]
    public void BDropsOrResetsAndObstaclesAndFallingSendTheBallBack()
    {
        using var run = new SceneRun();
        GameObject ball = run.Ball;
        // Below y 400 before any bubble was left, the ball goes back to its start above the first.
        run.Step();
        ball.Transform.Position = new Vector3(0, 450, 0);
        Capture(run);

        // B in a bubble drops the ball; B in the air puts it back at the bubble it left.
        run.Press(B);
        Assert.True(run.StepUntil(() => ball.Transform.Position.Y > 20, 300), "B did not drop the ball");
        run.Press(B);
        Assert.True(SceneRun.Playing(run.Sounds("_sfxRespawn")), "no respawn sound");
        Capture(run);

        // Falling below y 400 does the same.
        SDL_mixer.Mix_HaltChannel(-1);
        run.Press(B);
        Assert.True(run.StepUntil(() => SceneRun.Playing(run.Sounds("_sfxRespawn")), 1000), "no respawn after the fall");
        // The check is near rather than equal: the respawn leaves the ball close to the origin
        // bubble.
        Assert.True(Near(Vector3.Zero, ball.Transform.Position));
        Capture(run);

        // So does touching a single block or a rotator's block, with a die sound.
        foreach (GameObject block in new[] { run.Find("Obstacle"), run.Find("ObstaclePivot").Children[0] })
        {
            SDL_mixer.Mix_HaltChannel(-1);
            ball.Transform.Position = block.Transform.WorldTransform.Translation;
            run.Step();
            Assert.True(SceneRun.Playing(run.Sounds("_sfxDie")), $"no die sound at {block.Name}");
            Assert.True(Near(Vector3.Zero, ball.Transform.Position));
            Capture(run);
        }
    }

    [Fact]
    public void RotatorsSpinAndBlockPolygonsFollowThem()
    {
        using var run = new SceneRun();
        GameObject pivot = run.All("ObstaclePivot")[1];
        Assert.Equal(4, pivot.Children.Count);
        GameObject obstacle = run.Find("Obstacle");
        // One step runs first, so the start angles are read after the scene has run.
        run.Step();
        float start = pivot.Transform.Rotation;
        float obstacleStart = obstacle.Transform.Rotation;
        for (int i = 0; i < 30; i++)
        {
            run.Step(0.05f);
        }
        // Worked: 30 steps of 0.05 s make 1.5 s, so at 2 radians a second the pivot turns 3
        // radians, and the single obstacle does likewise.
        Assert.Equal(start + 30 * 0.05f * 2, pivot.Transform.Rotation, 3);
        Assert.Equal(obstacleStart + 3f, obstacle.Transform.Rotation, 3);

        foreach (GameObject block in pivot.Children)
        {
            Vector2[] polygon = block.GetComponent<Sprite>().BoundingPolygon;
            // The mean of the four corners is the polygon's centre, which is compared with the
            // block's world position.
            Vector2 centre = polygon.Aggregate(Vector2.Zero, (sum, p) => sum + p) / 4;
            Vector3 world = block.Transform.WorldTransform.Translation;
            Assert.True(Vector2.Distance(centre, new Vector2(world.X, world.Y)) < 1.5f, $"{centre} is not at {world}");
            // Each side is the block's 32 units long, turned with it.
            Assert.Equal(32f, Vector2.Distance(polygon[0], polygon[1]), 0);
        }
    }

    [Fact]
    public void BubblesIdleAtRandomTimes()
    {
        using var run = new SceneRun();
        // The first bubble, which the falling ball reaches, is left out.
        var bubbles = run.All("Bubble").Skip(1).ToArray();
        var firstIdle = new int[bubbles.Length];
        // firstIdle keeps the step at which each bubble first showed a frame other than
        // SpritesBubbleIdle01, with 0 meaning not yet; at most 60 steps of 0.1 s run.
        for (int step = 1; step <= 60 && firstIdle.Contains(0); step++)
        {
            run.Step(0.1f);
            for (int i = 0; i < bubbles.Length; i++)
            {
                if (firstIdle[i] == 0 && bubbles[i].GetComponent<Sprite>().SpriteData != run.Scene.Atlas.SpritesBubbleIdle01)
                {
                    firstIdle[i] = step;
                }
            }
        }
        Assert.DoesNotContain(0, firstIdle);
        Assert.True(firstIdle.Distinct().Count() > 1);
    }
}

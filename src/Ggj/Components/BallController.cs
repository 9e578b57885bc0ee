/*
 * Drives the player ball as a small state machine that runs once per frame. Falling pulls it down
 * faster the longer it has fallen, timed by a stopwatch. Jumping moves it along the stick
 * direction with a speed that eases down to zero. Bubble holds it at a bubble until it jumps or
 * drops out. Jump, JumpStop, DropBubble and Die switch states and restart the shared free-fall
 * stopwatch, so each new fall starts from zero speed. EnterBubble and ExitBubble are called from
 * outside; the last bubble left becomes the respawn point, and every Update also pulls the camera
 * toward the ball.
 */
using System;
using System.Diagnostics;
using System.Numerics;
using Betwixt;
using IxdaTec.Core;
using IxdaTec.Core.Components;
using IxdaTec.Core.Data;
using SDL2;

namespace IxdaTec.Ggj.Components;

public class BallController(Animation animation, AnimationData jumpAnim, IntPtr[] wooshes, IntPtr[] diefx, IntPtr respawn) : Component
{
    public enum BallState
    {
        Idle,
        Falling,
        Jumping,
        Bubble,
    }
    
    /// <summary>
    /// Screen Y grows downward here: falling adds to Y and a jump toward the top subtracts from it.
    /// The same constant is also the first jump's force.
    /// </summary>
    private const float _gravityForce = 500;
    private float _jumpTime = 0.5f;
    private float _currentJumpTime;
    private float _jumpForce = _gravityForce;
    private Vector3 _movePosition = Vector3.Zero;
    /// <summary>
    /// Counts time since the ball last started falling. Falling speed is proportional to it, so
    /// every path into Falling restarts it.
    /// </summary>
    private Stopwatch _freeFallStopwatch = Stopwatch.StartNew();

    /// <summary>
    /// Moves the ball from where it touched a bubble to the bubble's centre. Only EnterBubble
    /// creates it, and that is the only way into the Bubble state, so it is set whenever the Bubble
    /// case runs.
    /// </summary>
    private Tweener<Vector3> _trapTweener;

    private BallState _state = BallState.Falling;
    
    private Animation _animation = animation;
    private readonly AnimationData _jumpAnim = jumpAnim;

    private Bubble _currentBubble;
    private Bubble _lastBubble;
    /// <summary>
    /// Where the ball stood on its first Update; Die sends it back here until it has left a bubble.
    /// </summary>
    private Vector3? _startPosition;

    private Vector3 _jumpDirection;

    private int _maxJumps = 2;
    /// <summary>
    /// Jumps used since the ball last sat in a bubble. The Bubble state sets it back to zero, so
    /// the cap of two applies between bubbles.
    /// </summary>
    private int _currentJumps;

    private IntPtr[] _wooshes = wooshes;
    private IntPtr[] _diefx = diefx;
    private IntPtr _respawn = respawn;


    public override void Update(float deltaTime)
    {
        // Set only on the first frame, so later moves never change the start point.
        _startPosition ??= GameObject.Transform.Position;
        // Moves the camera 2 * deltaTime of the remaining distance each frame. At 60 fps that is
        // about 3.3% per frame, so the camera trails the ball.
        Game.CameraPosition = Vector3.Lerp(Game.CameraPosition, GameObject.Transform.Position, 2 * deltaTime);
        
        // Going below Y 400 counts as a death. The switch below still runs in the same frame, now
        // from the respawn position.
        if (GameObject.Transform.Position.Y > 400)
        {
            Die();
        }

        // _movePosition is a velocity in units per second. It is rebuilt from zero each frame and
        // multiplied by deltaTime when applied.
        _movePosition = Vector3.Zero;
        switch (_state)
        {
            case BallState.Idle:
                if (Input.GetButton(SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A))
                    Jump();
                break;
            case BallState.Falling:
                
                if (Input.GetButton(SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A) && _currentJumps < _maxJumps)
                    Jump();
                if (Input.GetButton(SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B))
                {
                    Die();
                    break;
                }
                
                // Speed grows linearly with fall time: after 0.5 s it is 500 * 0.5 = 250 units per
                // second downward.
                _movePosition.Y += _gravityForce * (float)_freeFallStopwatch.Elapsed.TotalSeconds;
                GameObject.Transform.Position += _movePosition * deltaTime;
                break;
            case BallState.Jumping:
                
                if (Input.GetButton(SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A) && _currentJumps < _maxJumps)
                    Jump();
                if (Input.GetButton(SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B))
                {
                    Die();
                    break;
                }
                
                _currentJumpTime += deltaTime;
                if (_currentJumpTime > _jumpTime)
                {
                    JumpStop();
                    break;
                }

                // The factor 1 - QuadOut(t) starts at 1 and reaches 0 as t goes from 0 to 1, so
                // the jump starts at full force and slows to a stop. _jumpDirection.Y already
                // holds the negated stick Y, so the subtraction cancels it and stick Y maps
                // straight onto screen Y. Example: first jump, stick (0, -1), t = 0.5 gives
                // QuadOut 0.75, factor 0.25, and velocity Y = -125.
                _movePosition.Y -= (1.0f - Ease.Quad.Out(_currentJumpTime / _jumpTime)) * _jumpForce * _jumpDirection.Y;
                _movePosition.X = (1.0f - Ease.Quad.Out(_currentJumpTime / _jumpTime)) * _jumpForce * _jumpDirection.X;
                // Points the sprite along its motion. Moving straight up (X 0, Y negative) gives
                // atan2(0, positive) = 0, the unrotated pose.
                GameObject.Transform.Rotation = (float)Math.Atan2(_movePosition.X, -_movePosition.Y);
                
                GameObject.Transform.Position += _movePosition * deltaTime;
                
                break;
            case BallState.Bubble:
                // Resetting this every frame spent in a bubble means leaving it always restores
                // both jumps.
                _currentJumps = 0;
                if (_trapTweener.Running)
                {
                    _trapTweener.Update(deltaTime);
                    GameObject.Transform.Position = _trapTweener.Value;
                }
                
                if (Input.GetButton(SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_A))
                {
                    // A 0.1 dead-zone on both axes: with a centred stick the jump direction would
                    // be near zero, so the press is ignored and the ball stays put.
                    if (Math.Abs(Input.GameControllerAxisX) < 0.1f && Math.Abs(Input.GameControllerAxisY) < 0.1f)
                    {
                        break;
                    }
                    Jump();
                }
                if (Input.GetButton(SDL.SDL_GameControllerButton.SDL_CONTROLLER_BUTTON_B))
                    DropBubble();
                break;
            default: throw new ArgumentOutOfRangeException();
        }
    }

    private void Jump()
    {
        // The first jump lasts 0.55 s at force 500 and the second 0.5 s at force 600. With a
        // higher count the values stay as last set.
        if (_currentJumps == 0)
        {
            _jumpTime = .55f;
            _jumpForce = _gravityForce;
        }
        else if (_currentJumps == 1)
        {
            _jumpTime = 0.5f;
            _jumpForce = 600;
        }
        

        PlayRandomWoosh();
        _currentJumps++;
        // The direction is read once at the start of the jump, so it can't be steered mid-jump.
        _jumpDirection = new Vector3(Input.GameControllerAxisX, -Input.GameControllerAxisY, 0);

        _animation.Play(_jumpAnim, false, true);
        
        _currentJumpTime = 0;
        // Reset stops the stopwatch at zero and JumpStop restarts it, so time spent jumping never
        // adds to fall speed.
        _freeFallStopwatch.Reset();
        _state = BallState.Jumping;
    }

    private void JumpStop()
    {
        GameObject.Transform.Rotation = 0;
        _freeFallStopwatch.Restart();
        _state = BallState.Falling;
    }
    
    public void EnterBubble(Bubble bubble)
    {
        _currentBubble = bubble;
        // JumpStop clears the rotation and restarts the stopwatch. The Falling state it sets is
        // overwritten below.
        JumpStop();
        
        // An elastic ease over 0.35 s pulls the ball from its contact point to the bubble centre.
        // It is advanced in the Bubble case of Update.
        _trapTweener = new Tweener<Vector3>(GameObject.Transform.Position, _currentBubble.GameObject.Transform.Position, .35f, Ease.Elastic.Out, Vector3.Lerp);
        
        _state = BallState.Bubble;
    }

    public void ExitBubble(Bubble bubble)
    {
        // Whichever bubble was current becomes the respawn point used by Die.
        _lastBubble = _currentBubble;
        _currentBubble = null;
    }

    public void DropBubble()
    {
        _freeFallStopwatch.Restart();
        _state = BallState.Falling;
    }

    /// <summary>
    /// A death from an obstacle plays a random die sound, any other death plays the respawn sound.
    /// The state is left as is; with no bubble left yet, the ball goes back to its start.
    /// </summary>
    public void Die(bool fromObstacle = false)
    {
        if (fromObstacle)
        {
            PlayRandomDiefx();
        }
        else
        {
            SDL_mixer.Mix_PlayChannel(-1, _respawn, 0);
        }

        // The respawned ball starts its fall from zero speed.
        _freeFallStopwatch.Restart();
        
        if (_lastBubble is not null)
            GameObject.Transform.Position = _lastBubble.GameObject.Transform.Position;
        else
            GameObject.Transform.Position = _startPosition.Value;
    }
    
    private void PlayRandomWoosh()
    {
        // Random.Next(0, Length) picks an index from 0 to Length - 1, so the array needs at least
        // one entry. Channel -1 lets SDL_mixer use the first free channel.
        SDL_mixer.Mix_PlayChannel(-1, _wooshes[Utilities.Random.Next(0, _wooshes.Length)], 0);
    }

    private void PlayRandomDiefx()
    {
        SDL_mixer.Mix_PlayChannel(-1, _diefx[Utilities.Random.Next(0, _diefx.Length)], 0);
    }
}

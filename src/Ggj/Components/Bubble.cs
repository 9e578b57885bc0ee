/*
 * A bubble that captures the ball and lets the controller stick aim it. While empty, it replays an
 * idle animation at random intervals and watches for the ball within 16 units. When the ball
 * enters, it plays the burst animation and a random sound, shows the arrows and tells the
 * BallController. While occupied, it points the arrows along the left stick each frame until the
 * ball moves past the radius. Then it plays the burst animation again with a true flag, plays an
 * exit sound, hides the arrows and becomes empty.
 */
using System;
using System.Numerics;
using IxdaTec.Core;
using IxdaTec.Core.Components;
using IxdaTec.Core.Data;
using SDL2;

namespace IxdaTec.Ggj.Components
{
    public class Bubble : Component
    {
        private const float _radius = 16;

        private readonly BallController _ballController;
        private readonly Animation _animation;
        private readonly AnimationData _idleAnim;
        private readonly AnimationData _burstAnim;
        private readonly Sprite _arrow;
        private readonly Sprite _arrowDown;

        private float _idleRandomTimer;
        private float _idleCurrentTimer;
        
        /// <summary>
        /// Entry needs a distance below 16 and exit one above it, so a ball at exactly 16 changes
        /// neither state.
        /// </summary>
        private bool _empty = true;

        private IntPtr[] _burstSounds;
        private IntPtr[] _inverseBurstSounds;

        public Bubble(BallController ballController, Animation animation, AnimationData idleAnim,
            AnimationData burstAnim, Sprite arrow, IntPtr[] burstSounds, IntPtr[] inverseBurstSounds, Sprite arrowDown)
        {
            _ballController    = ballController;
            _animation        = animation;
            _idleAnim         = idleAnim;
            _burstAnim        = burstAnim;
            _arrow            = arrow;
            _burstSounds      = burstSounds;
            _inverseBurstSounds = inverseBurstSounds;
            _arrowDown = arrowDown;

            // Each bubble draws its own first idle delay of 0 to 5 seconds, so bubbles created
            // together start their idle animations at different times.
            _idleRandomTimer = (float)Utilities.Random.NextDouble(0, 5);

            _arrow.Enabled = false;
        }

        public override void Update(float deltaTime)
        {
            if (_empty)
            {
                Idle(deltaTime);
                if (Vector3.Distance(GameObject.Transform.Position, _ballController.GameObject.Transform.Position) <
                    _radius)
                {
                    _animation.Play(_burstAnim, false, restart:true);
                    _arrow.Enabled = true;
                    _arrowDown.Enabled = true;
                    _ballController.EnterBubble(this);
                    PlayRandomBurstSfx();
                    _empty = false;
                }
            }
            else
            {
                // Within 0.1 on both axes the stick counts as centred: the down arrow resets to
                // rotation 0 and the aiming arrow hides.
                if (Math.Abs(Input.GameControllerAxisX) < 0.1f && Math.Abs(Input.GameControllerAxisY) < 0.1f)
                {
                    _arrowDown.GameObject.Transform.Rotation = 0;
                    _arrowDown.Enabled = true;
                    _arrow.Enabled = false;
                }
                else
                {
                    _arrowDown.Enabled = true;
                    _arrow.Enabled = true;
                    // Atan2(x, -y) gives an angle in radians measured from straight up: stick up
                    // (y -1) gives Atan2(0, 1) = 0, and stick right gives Atan2(1, 0) = π/2.
                    _arrow.GameObject.Transform.Rotation = (float)Math.Atan2(Input.GameControllerAxisX, -Input.GameControllerAxisY);
                    _arrowDown.GameObject.Transform.Rotation = _arrow.GameObject.Transform.Rotation;
                }
                if (Vector3.Distance(GameObject.Transform.Position, _ballController.GameObject.Transform.Position) >
                    _radius)
                {
                    _ballController.ExitBubble(this);
                    _animation.Play(_burstAnim, true, restart:true);
                    PlayRandomInverseBurstSfx();
                    _arrow.Enabled = false;
                    _arrowDown.Enabled = false;
                    _empty = true;
                    
                }
            }
        }

        private void Idle(float deltaTime)
        {
            if (_idleCurrentTimer >= _idleRandomTimer)
            {
                // Later idle gaps are 2 to 12 seconds, and the timer restarts at 0, dropping any
                // overshoot.
                _idleRandomTimer   = (float)Utilities.Random.NextDouble(2, 12);
                _idleCurrentTimer = 0;
                _animation.Play(_idleAnim, restart:true);
            }
            else
            {
                _idleCurrentTimer += deltaTime;
            }
        }

        private void PlayRandomBurstSfx()
        {
            // Channel -1 lets SDL_mixer pick a free channel, and 0 loops plays the sound once;
            // Next(0, Length) picks any entry, and an empty array throws.
            SDL_mixer.Mix_PlayChannel(-1, _burstSounds[Utilities.Random.Next(0, _burstSounds.Length)], 0);
        }

        private void PlayRandomInverseBurstSfx()
        {
            SDL_mixer.Mix_PlayChannel(-1, _inverseBurstSounds[Utilities.Random.Next(0, _inverseBurstSounds.Length)], 0);
        }
    }
}

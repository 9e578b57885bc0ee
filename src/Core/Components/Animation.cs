/*
 * Steps a Sprite through an AnimationData's frames. Play picks the clip, the direction and the
 * start frame. Each Update adds elapsed time and, once that passes one frame interval, moves one
 * frame forward or back. Past either end, the _loop flag chooses between wrapping and Stop.
 */
namespace IxdaTec.Core.Components;

using Data;
using SDL2;


public class Animation : Component
{
    Sprite            _sprite;
    private float    _timePerFrame;
    AnimationData    _currentAnimationData;
    bool             _playing;
    float            _timer;
    bool             _loop;
    bool             _reverse;
    int              _currentAnimIndex;


    public Animation()
    {
    }

    public override void OnAdded(GameObject gameObject)
    {
        // The lookup happens only here, so a Sprite added to the GameObject afterwards is never
        // picked up.
        _sprite = gameObject.GetComponent<Sprite>();
    }

    public override void Update(float deltaTime)
    {
        if (_playing) {
            // The check runs before this update's time is added, and the timer restarts at zero,
            // so overshoot is dropped. At 20 fps (0.05 s) with 0.02 s updates, the timer reads
            // 0.06 when the frame advances, so each frame holds three updates, or 0.06 s.
            if (_timer > _timePerFrame) {
                _timer = 0F;
                if (_reverse) {
                    _currentAnimIndex--;
                    if (_currentAnimIndex < 0) {
                        if (_loop) {
                            _currentAnimIndex = _currentAnimationData.FramesSpriteData.Length - 1;
                            _sprite.SpriteData = _currentAnimationData.FramesSpriteData[_currentAnimIndex];
                        } else {
                            Stop();
                        }
                    } else {
                        _sprite.SpriteData = _currentAnimationData.FramesSpriteData[_currentAnimIndex];
                    }
                } else {
                    _currentAnimIndex++;
                    if (_currentAnimIndex >= _currentAnimationData.FramesSpriteData.Length) {
                        if (_loop) {
                            _currentAnimIndex = 0;
                            _sprite.SpriteData = _currentAnimationData.FramesSpriteData[_currentAnimIndex];
                        } else {
                            // Stop only clears _playing, so the sprite keeps the last frame shown
                            // and the index stays one past the end.
                            Stop();
                        }
                    } else {
                        _sprite.SpriteData = _currentAnimationData.FramesSpriteData[_currentAnimIndex];
                    }
                }
            }

            _timer += deltaTime;
        }
    }

    public void Play(AnimationData animationData, bool reverse = false, bool restart = true)
    {
        _currentAnimationData = animationData;
        // Fps is an int, so 1F / 0 gives positive infinity and the timer never passes it; no frame
        // ever advances.
        _timePerFrame         = 1F / animationData.Fps;
        if(restart)
        {
            if (reverse)
            {
                _reverse            = true;
                _currentAnimIndex   = animationData.FramesSpriteData.Length - 1;
            }
            else
            {
                _reverse            = false;
                _currentAnimIndex   = 0;
            }
            // The start frame shows at once, for one interval, before the first advance.
            _sprite.SpriteData = animationData.FramesSpriteData[_currentAnimIndex];
        }
        
        _timer              = 0F;
        _playing            = true;
    }

    public void Stop(bool reset = false)
    {
        _playing = false;
    }
}

// Stand-in for the Betwixt tweening library, which no package source here serves: only the
// members that MoveRandom and BallController call.
namespace Betwixt;

using System;

/// <summary>
/// Eases Value from start to end over duration seconds. A new tweener is already running, with
/// Value at the start.
/// </summary>
public class Tweener<T>
{
    readonly T                     _start;
    readonly T                     _end;
    readonly float                 _duration;
    readonly Func<float, float>    _ease;
    readonly Func<T, T, float, T>  _lerp;
    float                          _elapsed;

    public T    Value   { get; private set; }
    public bool Running { get; private set; }

    public Tweener(T start, T end, float duration, Func<float, float> ease, Func<T, T, float, T> lerp)
    {
        _start    = start;
        _end      = end;
        _duration = duration;
        _ease     = ease;
        _lerp     = lerp;
        Value     = start;
        Running   = true;
    }

    public void Start()
    {
        Running = true;
    }

    public void Update(float deltaTime)
    {
        _elapsed += deltaTime;
        if (_elapsed >= _duration)
        {
            Value   = _end;
            Running = false;
        }
        else
        {
            Value = _lerp(_start, _end, _ease(_elapsed / _duration));
        }
    }
}

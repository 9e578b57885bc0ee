/*
 * Spins the GameObject about Z at _speed radians per second; the default of 2 makes a full turn in
 * about 3.1 s.
 */
namespace IxdaTec.Core.Components;

using System.Numerics;
using SDL2;

public class AutoRotate : Component
{
    float _speed = 2F;

    public AutoRotate(float speed = 2.0F)
    {
        _speed = speed;
    }
    
    public override void Update(float deltaTime)
    {
        GameObject.Transform.Rotation += _speed * deltaTime;
    }
}

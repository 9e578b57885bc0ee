/*
 * Tweens the GameObject to a random point whenever the space-key check passes, and writes the
 * eased position back each update until the Betwixt tweener finishes.
 */
namespace IxdaTec.Core.Components;

using SDL2;
using Betwixt;
using System.Numerics;
using System;

public class MoveRandom : Component
{
    Tweener<Vector3> _tweener;

    public override void Update(float deltaTime)
    {
        if (Input.GetKey(SDL.SDL_Scancode.SDL_SCANCODE_SPACE))
        {
            // A new tweener starts from the current position, so a repeat press retargets it
            // mid-flight; x falls in 0..1919 and y in 0..1079.
            _tweener = new Tweener<Vector3>(
	            GameObject.Transform.Position, 
	            new Vector3(Utilities.Random.Next(0, 1920), Utilities.Random.Next(0, 1080), (float)Utilities.Random.NextDouble(0, 0.5)),
                1F,
                Ease.Quad.Out,
                Vector3.Lerp);
            _tweener.Start();
        }

        if (_tweener != null && _tweener.Running)
        {
            _tweener.Update(deltaTime);
            GameObject.Transform.Position = _tweener.Value;
        }
    }
}

/*
 * Turns the GameObject while A or D passes the key check, at 5 radians per second; A lowers
 * Rotation and D raises it.
 */
namespace IxdaTec.Core.Components;

using SDL2;

public class RotateArrows : Component
{
    public override void Update(float deltaTime)
    {
        if (Input.GetKeyDown(SDL.SDL_Scancode.SDL_SCANCODE_A))
        {
            GameObject.Transform.Rotation -= 5f * deltaTime;
        }

        if (Input.GetKeyDown(SDL.SDL_Scancode.SDL_SCANCODE_D))
        {
            GameObject.Transform.Rotation += 5f * deltaTime;
        }
    }
}

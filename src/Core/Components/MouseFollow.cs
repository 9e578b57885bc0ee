/*
 * Pins the local position to the mouse every frame, with z reset to zero.
 */
namespace IxdaTec.Core.Components;

using System.Numerics;

public class MouseFollow : Component
{
    public override void Update(float deltaTime)
    {
        GameObject.Transform.Position = new Vector3(Input.MouseX, Input.MouseY, 0);
    }
}

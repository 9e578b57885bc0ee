/*
 * Kills the ball whenever its X and Y fall inside the sprite's bounding polygon; Z is ignored and
 * the test repeats every frame while the component is enabled.
 */
using System.Numerics;
using IxdaTec.Core;
using IxdaTec.Core.Components;
using IxdaTec.Core.Data;
using SDL2;

namespace IxdaTec.Ggj.Components
{
    public class Obstacle : Component
    {
        private Sprite _sprite;
        private BallController _ballController;

        private Vector2 _ballPosition;

        private Vector2[] _boundingPolygon;

        public Obstacle(BallController ballController, Sprite sprite)
        {
            _ballController = ballController;
            _sprite = sprite;
        }

        public override void Update(float deltaTime)
        {
            // The ball position is copied into a field because the polygon test takes it by ref;
            // Die is called again on every frame the ball stays inside.
            _ballPosition.X = _ballController.GameObject.Transform.Position.X;
            _ballPosition.Y = _ballController.GameObject.Transform.Position.Y;

            _boundingPolygon = _sprite.BoundingPolygon;

            if (Utilities.IsInConvexPolygon(ref _ballPosition, ref _boundingPolygon))
            {
                _ballController.Die(fromObstacle:true);
            }
        }
    }
}

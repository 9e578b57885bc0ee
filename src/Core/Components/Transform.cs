/*
 * Keeps a GameObject's position, Z rotation in radians and scale, and turns them into local and
 * world matrices. Each setter marks the GameObject dirty. Update then rebuilds LocalTransform and
 * combines it with the parent's WorldTransform to give this WorldTransform.
 */
namespace IxdaTec.Core.Components;

using System.Numerics;
using BMFont;

public class Transform : Component
{
    Vector3 _position;
    float   _rotation;
    Vector3 _scale;
    public Matrix4x4 LocalTransform;
    public Matrix4x4 WorldTransform;

    public Transform(GameObject gameObject)
    {
        // GameObject is assigned first because the property setters below call
        // GameObject.SetDirty.
        GameObject = gameObject;
        Position = Vector3.Zero;
        Rotation = 0.0f;
        Scale    = new Vector3(1, 1, 1);
    }

    public Vector3 Position
    {
        get => _position;
        set
        {
            _position = value;
            GameObject.SetDirty();
        }
    }

    public float Rotation
    {
        get => _rotation;
        set
        {
            _rotation = value;
            GameObject.SetDirty();
        }
    }

    public Vector3 Scale
    {
        get => _scale;
        set
        {
            _scale = value;
            GameObject.SetDirty();
        }
    }

    public override void Update(float deltaTime)
    {
        if(!IsDirty) return;

        CalculateLocalTransform();
        CalculateWorldTransform();
        
        IsDirty = false;
    }

    void CalculateLocalTransform()
    {
        // With System.Numerics row vectors, this applies scale first, then rotation, then
        // translation.
        LocalTransform = Matrix4x4.CreateScale(_scale) * Matrix4x4.CreateRotationZ(_rotation) * Matrix4x4.CreateTranslation(_position);
    }

    void CalculateWorldTransform()
    {
        if (GameObject.Parent != null)
        {
            // The parent's WorldTransform is read as it stands now, so the parent must be updated
            // first to give this frame's value.
            WorldTransform = Matrix4x4.Multiply(LocalTransform, GameObject.Parent.Transform.WorldTransform);
        }
        else
        {
            WorldTransform = LocalTransform;
        }
    }
}

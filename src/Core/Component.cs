/*
 * Base class for behaviours attached to a GameObject. The owner links a component through Added
 * and Removed. While Enabled is true, the owner calls Update and Draw on it each frame. Subclasses
 * override the empty hooks.
 */
using System;
using SDL2;

namespace IxdaTec.Core
{
    public abstract class Component
    {
        private bool _enabled = true;
        
        public bool IsDirty;
        public GameObject GameObject;
        public bool Enabled
        {
            get => _enabled;
            // Every assignment fires a hook, even when the value does not change, so setting true
            // twice calls OnEnable twice.
            set
            {
                _enabled = value;
                if (value)
                {
                    OnEnable();
                }
                else
                {
                    OnDisable();
                }
            }
        }

        public void Added(GameObject gameObject)
        {
            GameObject = gameObject;
            OnAdded(gameObject);
        }

        public void Removed(GameObject gameObject)
        {
            // GameObject is cleared before OnRemoved runs, so an override must use its argument
            // rather than the field.
            GameObject = null;
            OnRemoved(gameObject);
        }

        public virtual void OnEnable(){}
        public virtual void OnDisable(){}
        public virtual void OnRemoved(GameObject gameObject){}
        public virtual void OnAdded(GameObject gameObject){}
        public virtual void Update(float deltaTime){}
        public virtual void Draw(IntPtr renderer){}

        public void SetDirty()
        {
            IsDirty = true;
        }

    }
}

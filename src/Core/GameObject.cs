/*
 * A named node in a scene tree that holds at most one component per concrete type and a list of
 * child objects. Update and Draw run the node's enabled components, then recurse into enabled
 * children, so disabling a node silences its whole subtree. Every node gets a Transform as its
 * first component at construction. SetParent keeps the Children lists and Parent link in step.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using IxdaTec.Core.Components;
using SDL2;

namespace IxdaTec.Core
{
    public class GameObject
    {
        public string Name;
        public Transform Transform;
        public bool Enabled = true;

        /// <summary>
        /// Keyed by each component's runtime type, which is why a type can appear only once and why
        /// lookups must name that exact type.
        /// </summary>
        private Dictionary<Type, Component> _componentsDictionary;
        public List<GameObject> Children;
        public GameObject Parent;
        
        public GameObject(string name = "New GameObject", GameObject parent = null, Vector3 position = default)
        {
            _componentsDictionary = new Dictionary<Type, Component>();
            Children = new List<GameObject>();

            Transform = new Transform(this);
            // The Transform is registered before parenting and positioning, so it is already in
            // the dictionary when the position is set.
            AddComponent(Transform);
            
            Name = name;

            if (parent != null)
            {
                SetParent(parent);
            }

            Transform.Position = position;
        }

        public void Update(float deltaTime)
        {
            if (Enabled == false)
            {
                return;
            }
            
            // Components run in the order they were added, then children. A disabled object skips
            // its whole subtree. The children are copied first, since an Update may add or move
            // objects under this one.
            foreach (var component in _componentsDictionary)
            {
                if (component.Value.Enabled)
                {
                    component.Value.Update(deltaTime);
                }
            }

            foreach (var child in Children.ToArray())
            {
                if (child.Enabled)
                {
                    child.Update(deltaTime);
                }
            }
        }

        public void Draw(IntPtr renderer)
        {
            if (Enabled == false)
            {
                return;
            }
            
            foreach (var component in _componentsDictionary)
            {
                if (component.Value.Enabled)
                {
                    component.Value.Draw(renderer);
                }
            }

            // Unlike Update, this walks Children directly, so a Draw override must not add, remove
            // or reparent objects under this node or the enumeration throws.
            foreach (var child in Children)
            {
                if (child.Enabled)
                {
                    child.Draw(renderer);
                }
            }
        }

        public void AddComponent(Component component)
        {
            // A second component of a type already present is ignored without error, and the first
            // one stays attached.
            if (_componentsDictionary.ContainsKey(component.GetType()))
            {
                return;
            }
            _componentsDictionary.Add(component.GetType(), component);
            component.Added(this);
        }

        public void RemoveComponent(Component component)
        {
            if (!_componentsDictionary.ContainsKey(component.GetType()))
            {
                return;
            }
            component.Removed(this);
            _componentsDictionary.Remove(component.GetType());
        }

        public void RemoveComponent<T>()
        {
            if (!_componentsDictionary.ContainsKey(typeof(T)))
            {
                return;
            }
            
            _componentsDictionary[typeof(T)].Removed(this);
            _componentsDictionary.Remove(typeof(T));
        }

        public T GetComponent<T>()
        {
            if (_componentsDictionary.ContainsKey(typeof(T)))
            {
                // Only the exact registered type matches, so asking for a base class returns
                // default, which is null for reference types.
                return (T)(object)_componentsDictionary[typeof(T)];
            }
            return default;
        }

        public void SetParent(GameObject gameObject)
        {
            // Detaches from the old parent first so the node never sits in two Children lists; a
            // null argument throws at the Add.
            Parent?.Children.Remove(this);
            gameObject.Children.Add(this);
            Parent = gameObject;
        }

        public void SetDirty()
        {
            // Marks every component here and in all descendants dirty; nothing in this class
            // clears the flag again.
            foreach (var component in _componentsDictionary)
            {
                component.Value.SetDirty();
            }

            foreach (var child in Children)
            {
                child.SetDirty();
            }
        }

    }
}

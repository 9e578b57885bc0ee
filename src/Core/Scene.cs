/*
 * A named list of top-level GameObjects with a texture atlas, updated in list order and drawn in Z
 * order. PreDraw must run before Draw each frame: it fills two 200-slot buffers with each object's
 * index and Z and sorts them together. Draw then walks the sorted indexes from the end. Subclasses
 * fill the scene in Init, which the constructor calls only when the atlas loads.
 */
using System;
using System.Collections.Generic;
using IxdaTec.Core.Data;
using SDL2;

namespace IxdaTec.Core
{
    public class Scene : IDisposable
    {
        public string Name { get; set; }
        public Atlas Atlas;
        public List<GameObject> GameObjects;
        
        private readonly int[] _sortedGameObjectsIndexes;
        private readonly float[] _sortedPositions;
        
        public Scene(string name)
        {
            Name = name;
            GameObjects = new List<GameObject>();
            Atlas = new Atlas();
            // The sort buffers hold 200 slots, which bounds the number of top-level objects
            // PreDraw can place.
            _sortedGameObjectsIndexes = new int[200];
            _sortedPositions = new float[200];

            if (Atlas.Load())
            {
                Init();
            }
        }

        public void Update(float deltaTime)
        {
            // The list must not gain or lose objects during this loop, since enumerating a List
            // throws on change.
            foreach (GameObject gameObject in GameObjects)
            {
                gameObject.Update(deltaTime);
            }
        }

        public void PreDraw()
        {
            // Initialize arrays with -1 for safe operations
            for (int i = 0; i < _sortedGameObjectsIndexes.Length; i++)
            {
                _sortedGameObjectsIndexes[i] = -1;
            }

            for (int i = 0; i < _sortedPositions.Length; i++)
            {
                _sortedPositions[i] = -1;
            }

            // Assign indexes and positions for sorting
            for (int i = 0; i < GameObjects.Count; i++)
            {
                // Slots past Count keep key -1 and index -1. The sort moves them along with the
                // keys, so they land among any objects whose Z is -1, and Draw skips them.
                _sortedGameObjectsIndexes[i] = i;
                _sortedPositions[i] = GameObjects[i].Transform.Position.Z;
            }

            // Sort arrays based on Z positions (ascending)
            Array.Sort(_sortedPositions, _sortedGameObjectsIndexes);
        }

        public void Draw(IntPtr renderer)
        {
            // Walking from the last slot draws the largest Z first and the smallest last, on top:
            // Z values 5, 0 and -3 draw in that order.
            for (int i = _sortedGameObjectsIndexes.Length - 1; i >= 0; i--)
            {
                // Skip invalid indexes
                if (_sortedGameObjectsIndexes[i] != -1)
                {
                    GameObjects[_sortedGameObjectsIndexes[i]].Draw(renderer);
                }
            }
        }

        public virtual void Dispose()
        {
            Atlas?.Dispose();
        }

        public virtual void Init(){}
    }
    
}

// Stand-in for Unity's modules and TextMeshPro that src/ calls (UnityEngine.AI, UnityEngine.UI,
// UnityEngine.Pool, TMPro): not Unity; no navigation mesh, no UI drawing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination;

        /// <summary>
        /// This stub only stores the target and returns true; Unity's NavMeshAgent computes a path
        /// on the navigation mesh and moves the agent along it.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1;
    }
}

namespace UnityEngine.Pool
{
    public class ObjectPool<T> where T : class
    {
        private readonly Func<T> _createFunc;
        private readonly Action<T> _actionOnGet, _actionOnRelease, _actionOnDestroy;
        private readonly bool _collectionCheck;
        private readonly int _maxSize;
        private readonly Stack<T> _released = new Stack<T>();

        public ObjectPool(Func<T> createFunc, Action<T> actionOnGet, Action<T> actionOnRelease, Action<T> actionOnDestroy,
            bool collectionCheck, int defaultCapacity, int maxSize)
        {
            (_createFunc, _actionOnGet, _actionOnRelease, _actionOnDestroy) = (createFunc, actionOnGet, actionOnRelease, actionOnDestroy);
            (_collectionCheck, _maxSize) = (collectionCheck, maxSize);
        }

        public T Get()
        {
            var item = _released.Count > 0 ? _released.Pop() : _createFunc();
            _actionOnGet?.Invoke(item);
            return item;
        }

        public void Release(T element)
        {
            if (_collectionCheck && _released.Contains(element))
            {
                throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
            }
            _actionOnRelease?.Invoke(element);
            if (_released.Count < _maxSize) _released.Push(element);
            else _actionOnDestroy?.Invoke(element);
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text;
        public Color color = new Color(1, 1, 1);
    }
}

/*
 * A pool of copies of one prefab, held as children of the pool's own game object. Get hands out a
 * recycled copy or a new inactive one; the caller places and activates it. Recycle returns a copy
 * to the pool, deactivating it when asked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Welvalin.Utils.Pooling
{
    public class PoolContainer : MonoBehaviour
    {
        private readonly Stack<IPoolObject> _freeObjects = new Stack<IPoolObject>();
        private GameObject _prefab;
        private Func<GameObject, IPoolObject> _getComponent;

        public static PoolContainer CreatePool<T>(GameObject prefab) where T : Component, IPoolObject
        {
            var pool = new GameObject("Pool_" + prefab.name).AddComponent<PoolContainer>();
            pool._prefab = prefab;
            pool._getComponent = go => go.GetComponent<T>();
            return pool;
        }

        public IPoolObject Get()
        {
            if (_freeObjects.Count > 0)
            {
                return _freeObjects.Pop();
            }

            var copy = Instantiate(_prefab, transform);
            copy.SetActive(false);
            var poolObject = _getComponent(copy);
            poolObject.PoolContainer = this;
            return poolObject;
        }

        public void Recycle(IPoolObject poolObject, bool deactivate)
        {
            if (deactivate)
            {
                poolObject.PoolTransform.gameObject.SetActive(false);
            }

            poolObject.PoolTransform.SetParent(transform, false);
            if (!_freeObjects.Contains(poolObject))
            {
                _freeObjects.Push(poolObject);
            }
        }
    }
}

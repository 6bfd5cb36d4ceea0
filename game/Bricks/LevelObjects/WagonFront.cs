/*
 * Watches the front of a wagon for contact with bricks, walls, shields and other level objects. It
 * reports through OnCollisionChanged whenever the front goes from free to blocked or back.
 * Touching colliders are kept in a dictionary keyed by instance ID: enter and stay add, exit
 * removes, and IsStayCollided is true while any remain. Each frame, LateUpdate also drops entries
 * whose collider is destroyed or disabled. WagonObject reads IsStayCollided before moving and
 * stops a slide when the event reports true.
 */
using System.Collections.Generic;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public class WagonFront : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField] private WagonObject _wagonObject;

        #endregion

        #region Fields

        private bool _isStayCollided;

        // optimization (collisions some times aren't exit by the reasons)
        private readonly Dictionary<int, Collider> _collidedObjects = new Dictionary<int, Collider>();

        #endregion

        public QAction<bool> OnCollisionChanged = new QAction<bool>();

        #region Properties

        /// <summary>
        /// The setter raises OnCollisionChanged only on an actual change, so listeners see one
        /// event per transition.
        /// </summary>
        public bool IsStayCollided
        {
            get { return _isStayCollided; }
            private set
            {
                if (_isStayCollided == value)
                {
                    return;
                }

                _isStayCollided = value;
                OnCollisionChanged.Invoke(_isStayCollided);
            }
        }

        #endregion

        #region MonoBehaviour

        private void LateUpdate()
        {
            if (_collidedObjects.Count == 0)
            {
                return;
            }

            ControlOnCollisionExit();
        }

        /// <summary>
        /// A collider is added only once; repeats, the wagon itself and untracked tags are ignored.
        /// </summary>
        private void OnCollisionEnter(Collision other)
        {
            if (IsSelfCollided(other) || !CanCollideWithWagon(other.gameObject) ||
                _collidedObjects.ContainsKey(other.collider.GetInstanceID()))
            {
                return;
            }

            _collidedObjects.Add(other.collider.GetInstanceID(), other.collider);
            IsStayCollided = _collidedObjects.Count > 0;
        }

        /// <summary>
        /// Stay reuses the enter logic, so a touching collider that is not yet tracked is added on
        /// the next physics step.
        /// </summary>
        private void OnCollisionStay(Collision other)
        {
            OnCollisionEnter(other);
        }

        private void OnCollisionExit(Collision other)
        {
            if (IsSelfCollided(other) || !CanCollideWithWagon(other.gameObject) ||
                !_collidedObjects.ContainsKey(other.collider.GetInstanceID()))
            {
                return;
            }

            _collidedObjects.Remove(other.collider.GetInstanceID());
            IsStayCollided = _collidedObjects.Count > 0;
        }

        #endregion

        #region Collisions

        private bool CanCollideWithWagon(GameObject go)
        {
            return go.CompareTag("Brick") || go.CompareTag("WagonBrick") || go.CompareTag("CannonBrick")
                                          || go.CompareTag("ProtectiveWall") || go.CompareTag("ShieldBrickShield")
                                          || go.CompareTag("BombBrick");
        }

        private bool IsSelfCollided(Collision other)
        {
            return other.gameObject == _wagonObject.gameObject;
        }

        /// <summary>
        /// Keys are collected first because a dictionary cannot be changed while it is enumerated.
        /// The null test uses Unity's overloaded equality, which treats a destroyed collider as
        /// null.
        /// </summary>
        private void ControlOnCollisionExit()
        {
            var disabledKeys = new List<int>();
            foreach (var keyValuePair in _collidedObjects)
            {
                if (keyValuePair.Value == null || !keyValuePair.Value.enabled)
                {
                    disabledKeys.Add(keyValuePair.Key);
                }
            }

            foreach (var key in disabledKeys)
            {
                _collidedObjects.Remove(key);
            }

            IsStayCollided = _collidedObjects.Count > 0;
        }

        #endregion
    }
}

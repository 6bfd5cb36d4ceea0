/*
 * Projectile fired by a cannon. Launch places it at the start point's x and z at height 1, and
 * turns off its collisions with every ball now in the level and every wall-section collider.
 * Update then moves it along the direction at the cannon's CannonCoreSpeed and destroys it once it
 * leaves the field. On hitting a wall, shield, brick or level object, it spawns a simple clash
 * ball at its position, destroys itself and passes CannonCoreDamage to the brick or level object
 * struck.
 */
using Welvalin.Balls.Enums;
using UnityEngine;

namespace Welvalin.Bricks.LevelObjects
{
    public class CannonCore : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField] private Collider _collider;

        #endregion

        #region Fields

        private Vector3 _direction;
        private CannonObject _cannonObject;
        private Transform _transform;
        /// <summary>
        /// Guards Update and collisions, because _transform and _cannonObject are set only by
        /// Launch.
        /// </summary>
        private bool _isLaunched;

        #endregion

        #region Initialisation

        public void Launch(Vector3 startPoint, Vector3 direction, CannonObject cannonObject)
        {
            _direction = direction;
            _cannonObject = cannonObject;
            _transform = transform;
            _transform.position = new Vector3(startPoint.x, 1, startPoint.z);
            _isLaunched = true;

            for (var i = 0; i < _cannonObject.Level.Balls.Count; i++)
            {
                Physics.IgnoreCollision(_collider, _cannonObject.Level.Balls[i].Collider);
            }

            var allWalls = FindObjectsOfType<WallSection>();
            for (int i = 0; i < allWalls.Length; i++)
            {
                for (int j = 0; j < allWalls[i].BoxColliders.Length; j++)
                {
                    Physics.IgnoreCollision(_collider, allWalls[i].BoxColliders[j]);
                }
            }
        }

        #endregion

        #region MonoBehaviour

        private void Update()
        {
            if (!_isLaunched)
            {
                return;
            }

            // The distance per frame scales with the direction's length; the cannon passes a
            // transform axis, which has unit length.
            _transform.position += _direction * _cannonObject.LevelObjectConfig.CannonCoreSpeed * Time.deltaTime;

            if (!_cannonObject.Level.IsObjectInField(_transform.position))
            {
                Destroy(gameObject);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            var go = collision.gameObject;

            // Ignores contact with its own cannon.
            if (!_isLaunched || go == _cannonObject.gameObject)
            {
                return;
            }

            if (go.CompareTag("Wall") || go.CompareTag("ShieldBrickShield")
                                      || go.CompareTag("Brick") || LevelObject.IsLevelObject(go))
            {
                // Destroy is deferred to the end of the frame, so the damage code below still runs
                // for this collision.
                _cannonObject.Level.PrefabFactory.InstantiateClashBall(BallCategory.Simple, transform.position);
                Destroy(gameObject);
            }

            if (go.CompareTag("Brick"))
            {
                // GetComponentInParent also finds a Brick on an ancestor of the struck collider.
                var brick = go.GetComponentInParent<Brick>();
                if (brick != null)
                {
                    brick.CauseDamage(_cannonObject.LevelObjectConfig.CannonCoreDamage, false);
                }
            }
            else if (LevelObject.IsLevelObject(go))
            {
                var levelObject = go.GetComponent<LevelObject>();
                if (levelObject != null)
                {
                    levelObject.CauseDamage(_cannonObject.LevelObjectConfig.CannonCoreDamage);
                }
            }
        }

        #endregion
    }
}

/*
 * Exposes the fence's box collider and forwards every physics collision it receives to the
 * subscribers of OnFenceCollision.
 */
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Level.Scenes.Scripts
{
    public class DecorationFenceCollider : MonoBehaviour
    {
        [SerializeField]
        private BoxCollider _boxCollider;

        public BoxCollider BoxCollider
        {
            get { return _boxCollider; }
        }

        public QAction<Collision> OnFenceCollision = new QAction<Collision>();

        private void OnCollisionEnter(Collision col)
        {
            OnFenceCollision.Invoke(col);
        }
    }
}

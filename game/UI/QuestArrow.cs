/*
 * Singleton arrow that marks a world position on the episode's world-space canvas, which is found
 * by tag the first time it is needed. Show makes it visible, and the next finger touch anywhere
 * hides it. Both clear the quest manager's selected quest. While visible, it keeps itself as the
 * last child of its parent.
 */
using JetBrains.Annotations;
using Lean.Touch;
using Welvalin.Quests.Behaviour;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welvalin.UI
{
    public class QuestArrow : MonoSingleton<QuestArrow>
    {
        private Canvas _worldSpaceCanvas;
        private Transform _transform;
        private Transform _parent;
        private bool _isShow;

        /// <summary>
        /// Lazily caches the transform, its parent and the canvas so the lookups run once.
        /// </summary>
        private Transform Transform => _transform ?? (_transform = transform);
        private Transform Parent => _parent ?? (_parent = Transform.parent);

        private Canvas WorldSpaceCanvas => _worldSpaceCanvas ?? (_worldSpaceCanvas = GameObject.FindGameObjectWithTag("EpisodeWorldSpaceCanvas").GetComponent<Canvas>());

        protected override void Init()
        {
            base.Init();
            // Starts hidden until Show is called.
            gameObject.SetActive(false);
        }
        
        public void Init(Vector3 position)
        {
            // Reparents to the world-space canvas and resets scale and rotation, so the arrow is
            // not stretched or turned by its previous parent.
            SetPositionAndParent(position, WorldSpaceCanvas.transform);
        }

        public void UpdatePosition(Vector3 position)
        {
            transform.position = position;
        }

        private void SetPositionAndParent(Vector3 position, Transform parent)
        {
            transform.SetParent(parent);
            transform.position = position;
            transform.localScale = Vector3.one;
            transform.localEulerAngles = Vector3.zero;
        }
        
        public void Show()
        {
            _isShow = true;
            gameObject.SetActive(_isShow);

            MonoSingleton<QuestController>.Instance.QuestManager.SelectedQuest = null;
        }
        
        private void Close(LeanFinger finger)
        {
            _isShow = false;
            gameObject.SetActive(_isShow);

            MonoSingleton<QuestController>.Instance.QuestManager.SelectedQuest = null;
        }

        /// <summary>
        /// The touch handler is attached only while the arrow is active, so touches while hidden
        /// are ignored.
        /// </summary>
        private void OnEnable()
        {
            LeanTouch.OnFingerDown += Close;
        }
        
        private void OnDisable()
        {
            LeanTouch.OnFingerDown -= Close;
        }
        
        private void Update()
        {
            gameObject.SetActive(_isShow);
            // If another child was added after the arrow, reparenting to the grandparent and back
            // makes the arrow the last child again, keeping it drawn over its siblings.
            if (Parent.childCount > 1 && Parent.GetChild(Parent.childCount - 1) != Transform)
            {
                Transform.SetParent(Parent.parent);
                Transform.SetParent(Parent);
            }
        }

    }
}

/*
 * Visual effect of the king brick's super hit, and the skill that spawns it. SuperHitSkill starts
 * the animation on Activate. The animator's callback instantiates the effect prefab at the skill's
 * position and raises the end event immediately. The effect shuffles its renderers, gives them
 * materials in array order, plays its animation, and destroys itself when OnAnimationEnd is
 * called.
 */
namespace Welvalin.Bricks.BrickSkills
{
    using System;
    using System.Linq;
    using UnityEngine;

    [RequireComponent(typeof(Animator))]
    public class SuperHit : MonoBehaviour
    {
        private const string ActivateTrigger = "Activate";
        [SerializeField]
        private Material[] _items2;
        [SerializeField]
        private MeshRenderer[] _items;
        [SerializeField]
        private Animator _animator;

        private void Start()
        {
            // Shuffling the renderers pairs each material with a random renderer on every spawn.
            // _items2 needs at least as many entries as _items.
            var random = new System.Random(DateTime.Now.Millisecond);
            this._items = this._items.OrderBy(x => random.Next()).ToArray();

            for (int i = 0; i < this._items.Length; i++)
            {
                this._items[i].material = this._items2[i];
            }

            this._animator.SetTrigger(ActivateTrigger);
        }

        public void OnAnimationEnd()
        {
            Destroy(this.gameObject);
        }
    }

    public class SuperHitSkill : SkillBase
    {
        [SerializeField]
        private SuperHit _superHitPrefab;

        private Animations.KingBrickAnimator _animator;

        public override void Init(King.KingBrick king)
        {
            this._animator = king.KingBrickAnimator;

            this._animator.OnSupperSkillAnimation += OnSupperSkillAnimationHandler;
            this._animator.OnSupperSkillAnimationEnd += OnSupperSkillAnimationEndHandler;
        }

        public override void Activate()
        {
            this._animator.ActivateSupperHitSkill();
            this.OnStartEvent();
        }

        private void OnSupperSkillAnimationHandler()
        {
            var superHit = Instantiate(this._superHitPrefab);
            superHit.transform.position = this.Transform.position;
            // The end event fires as soon as the effect is spawned, without waiting for its
            // animation.
            this.OnEndEvent();
        }

        private void OnSupperSkillAnimationEndHandler()
        {
        }
    }
}

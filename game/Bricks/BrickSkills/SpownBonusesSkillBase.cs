/*
 * Skill of the king brick that drops a set number of bonuses one at a time. Activate only resets
 * the counter and the timer. Update then, whenever the countdown runs out and the king is not
 * moving, restarts the countdown, triggers the animator and raises the start event. Each animation
 * callback spends one charge and spawns a random bonus at the king's position. The animation-end
 * callback raises the end event or the wait-next event, depending on what remains.
 */
namespace Welvalin.Bricks.BrickSkills
{
    using Welvalin.Enums;
    using Welvalin.Shared.Scripts;
    using UnityEngine;

    public class SpownBonusesSkillBase : SkillBase
    {
        [SerializeField]
        private BonusMode[] _bonusTypes;

        [SerializeField]
        private int _bonusesCount;

        [SerializeField]
        private float _maxDelay;

        /// <summary>
        /// Bonuses still to drop. Update does nothing while it is zero or below, which is also the
        /// state before the first Activate.
        /// </summary>
        private int _count;
        /// <summary>
        /// Seconds left until the next animation may start. It is zero right after Activate, so the
        /// first drop starts on the next frame.
        /// </summary>
        private float _delay;

        private King.KingBrick _brick;

        private PrefabFactory PrefabFactory
        {
            get { return this._prefabFactory ?? (this._prefabFactory = FindObjectOfType<PrefabFactory>()); }
        }

        private PrefabFactory _prefabFactory;

        public override void Init(King.KingBrick king)
        {
            this._brick = king;

            this._brick.KingBrickAnimator.OnDefaultSkillAnimation += this.OnDefaultSkillAnimationHandler;
            this._brick.KingBrickAnimator.OnDefaultSkillAnimationEnd += this.OnDefaultSkillAnimationEndHandler;
        }

        public override void Activate()
        {
            this._count = this._bonusesCount;
            this._delay = 0;
        }

        private void OnDefaultSkillAnimationHandler()
        {
            this._count--;

            // Going below zero means every charge is spent, so no bonus is spawned.
            if (this._count < 0)
            {
                this.OnEndEvent();
                return;
            }

            // Random.Range with int arguments excludes the upper bound, so every array index can
            // be chosen.
            var bonus = this._bonusTypes[Random.Range(0, this._bonusTypes.Length)];
            // Spawns at height 3 above the king's x-z position.
            this.PrefabFactory.InstantiateBonus(bonus, new Vector3(this.transform.position.x, 3, this.transform.position.z));
        }

        private void OnDefaultSkillAnimationEndHandler()
        {
            if (this._count <= 0)
            {
                this.OnEndEvent();
            }
            else
            {
                this.OnWaitNextEvent();
            }
        }

        private void Update()
        {
            if (this._count <= 0)
            {
                return;
            }

            if (this._delay > 0)
            {
                this._delay -= Time.deltaTime;
            }
            else
            {
                // Waits while the king is moving, without restarting the countdown.
                if (this._brick.KingJumpBehaviour.IsMove)
                {
                    return;
                }

                this._delay = this._maxDelay;
                this._brick.KingBrickAnimator.ActivateAntibonusesSkill();
                this.OnStartEvent();
            }
        }
    }
}

/*
 * Skill of the king brick that brings destroyed bricks back to life inside one chosen area.
 * Activate takes a snapshot of every other Brick in the scene, raises the start event and asks the
 * king's animator to play the recovery animation. The animator's callback then takes the dead
 * bricks in the area at NextAreaId, shuffles them and starts a coroutine that revives a share of
 * them one at a time, with a pause after each. The end event fires when there is nothing to
 * revive, when the king has no health left, or when the coroutine finishes. Break stops the
 * coroutine without raising it.
 */
namespace Welvalin.Bricks.BrickSkills
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using Random = UnityEngine.Random;

    public class BricksRecoverySkill : SkillBase
    {
        /// <summary>
        /// Lower bound, in percent of the dead bricks found in the area, for how many of them are
        /// revived.
        /// </summary>
        [Range(0, 100), SerializeField]
        private float _minBricks;

        /// <summary>
        /// Upper bound, in percent, paired with _minBricks.
        /// </summary>
        [Range(0, 100), SerializeField]
        private float _maxBricks;

        /// <summary>
        /// Seconds waited after each revived brick.
        /// </summary>
        [SerializeField]
        private float _delay;

        [SerializeField]
        private Area[] _areas;

        private King.KingBrick _brick;

        private Animations.KingBrickAnimator _animator;

        /// <summary>
        /// Snapshot of all bricks except the king, taken on each Activate and searched by
        /// GetBricksForRegion. It stays null until the first Activate.
        /// </summary>
        private Brick[] _bricks;

        public bool IsPlaying { get; private set; }

        public Area[] Areas
        {
            get { return this._areas; }
        }

        /// <summary>
        /// Index into Areas, set from outside. It is read when the animation callback fires, not
        /// when Activate runs.
        /// </summary>
        public int NextAreaId { get; set; }

        /// <summary>
        /// Must run before Activate, because Activate and the animation handler use the animator
        /// and king stored here.
        /// </summary>
        public override void Init(King.KingBrick king)
        {
            this._animator = king.KingBrickAnimator;
            this._animator.OnRecoverySkillAnimation += this.OnRecoverySkillAnimationHandler;
            this._animator.OnRecoverySkillAnimationEnd += this.OnRecoverySkillAnimationEndHandler;
            this._brick = king;
        }

        public override void Activate()
        {
            // Excludes the king, so it is never counted among an area's bricks or revived.
            this._bricks = this._bricks = FindObjectsOfType<Brick>().Where(b => b != this._brick).ToArray();
            this.OnStartEvent();
            this._animator.ActiveRecoverySkill();
        }

        public void Break()
        {
            this.StopAllCoroutines();
            this.IsPlaying = false;
        }

        private void OnRecoverySkillAnimationHandler()
        {
            // A king with no health left ends the skill without reviving anything.
            if (this._brick.Health > 0)
            {
                var now = DateTime.Now;

                // Seeded from the current millisecond, so the shuffle order differs between calls.
                var builtRandom = new System.Random(now.Millisecond);
                var bricks = this.GetBricksForRegion(this.Areas[this.NextAreaId].Regions);
                // Only bricks with no health left are candidates, and sorting them by random keys
                // shuffles them.
                bricks = bricks.Where(b => b.Health <= 0).OrderBy(x => builtRandom.Next()).ToList();

                // Example: 10 dead bricks and a roll of 35 give (int)(35 * 10 / 100) = 3 bricks. A
                // single dead brick is always revived, and zero dead bricks give 0. Truncation can
                // also round a small share down to 0.
                int amount = bricks.Count != 1 ? (int) (Random.Range(this._minBricks, this._maxBricks) * bricks.Count / 100.0f) : 1;
                // With nothing to revive, the skill ends at once instead of starting the
                // coroutine.
                if (amount <= 0)
                {
                    this.IsPlaying = false;
                    this.OnEndEvent();
                    return;
                }

                this.IsPlaying = true;
                this.StartCoroutine(this.RecoveryBricks(bricks.ToArray(), amount));
                return;
            }

            this.OnEndEvent();
        }

        private void OnRecoverySkillAnimationEndHandler()
        {
        }

        private List<Brick> GetBricksForRegion(Region[] regions)
        {
            var brickList = new List<Brick>();

            for (int regionId = 0; regionId < regions.Length; regionId++)
            {
                for (int brickId = 0; brickId < this._bricks.Length; brickId++)
                {
                    var brickPosition = this._bricks[brickId].Position;
                    var region = regions[regionId];

                    if (brickPosition.x >= region.Left && brickPosition.x <= region.Right && brickPosition.z >= region.Bottom && brickPosition.z <= region.Top)
                    {
                        brickList.Add(this._bricks[brickId]);
                    }
                }
            }

            return brickList;
        }

        /// <summary>
        /// Revives the first len bricks of the shuffled array, waiting _delay after each. len stays
        /// within the array, because the percentage is capped at 100.
        /// </summary>
        private IEnumerator RecoveryBricks(Brick[] bricks, int len)
        {
            for (int i = 0; i < len; i++)
            {
                // Stops early if the king dies during recovery; the end event still fires after
                // the loop.
                if (this._brick.Health <= 0)
                {
                    break;
                }

                bricks[i].Recovery();

                yield return new WaitForSeconds(this._delay);
            }

            this.IsPlaying = false;
            this.OnEndEvent();
        }
    }
}

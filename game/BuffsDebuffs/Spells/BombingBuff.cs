/*
 * Casts a bombing spell that sends up to three bombs at random bricks not already being bombed.
 * Activate charges one spell only if bombing actually started. Instance IDs of targeted bricks are
 * kept so that a repeated cast picks other bricks, and each ID is dropped when the Level reports
 * that brick destroyed. The spell is instantaneous: it enables, spawns the bombs and deactivates
 * right away, and the bombs then run on their own.
 */
using System.Collections.Generic;
using FMODUnity;
using Welvalin.Bricks;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class BombingBuff : BaseSpell
    {
        [SerializeField] private GameObject _bombingPrefab;

        public override SpellCategory SpellCategory => SpellCategory.Bombing;

        private const int BombsCount = 3;

        /// <summary>
        /// Instance IDs of bricks that currently have a bomb heading for them.
        /// </summary>
        private readonly List<int> _targetBrickIds = new List<int>();

        #region Life Cycle Methods

        public override void Activate()
        {
            if (StartBombing(BombsCount))
            {
                Player.DecreaseSpell(SpellCategory, 1);

                // The magic-use statistic is sent only for the house whose settings Id is 2.
                if (Level.HouseModel.Settings.Id == 2)
                {
                    MonoSingleton<DevToDevController>.Instance.SendNpe_MagicUse();
                }
            }
        }

        private void OnEnable()
        {
            Level.OnBrickDestroyed += OnBrickDestroyed;
        }

        private void OnDisable()
        {
            Level.OnBrickDestroyed -= OnBrickDestroyed;
        }

        #endregion

        private void OnBrickDestroyed(Brick brick)
        {
            if (_targetBrickIds.Contains(brick.GetInstanceID()))
            {
                _targetBrickIds.Remove(brick.GetInstanceID());
            }
        }

        /// <summary>
        /// Returns every current brick except those already targeted; an empty result means the
        /// cast does nothing and costs nothing.
        /// </summary>
        private List<Brick> FindBricksToBomb()
        {
            var bricks = new List<Brick>();
            var currBricks = Level.GetBricks();

            for (var i = 0; i < currBricks.Length; i++)
            {
                if (_targetBrickIds.Contains(currBricks[i].GetInstanceID()))
                {
                    continue;
                }

                bricks.Add(currBricks[i]);
            }

            return bricks;
        }

        /// <summary>
        /// Picks bricks without repeats by swapping each chosen entry with the last live one: with
        /// 5 bricks, choosing index 1 copies index 4 into slot 1 and shrinks the range to 4. The
        /// requested count is capped at the number of bricks available.
        /// </summary>
        private void MarkBricksToBomb(int numBricks, List<Brick> bricks)
        {
            if (numBricks > bricks.Count)
            {
                numBricks = bricks.Count;
            }

            int count = bricks.Count;
            for (var i = 0; i < numBricks; i++)
            {
                int randIndex = Random.Range(0, count);
                Brick brick = bricks[randIndex];

                GameObject comet = Instantiate(_bombingPrefab);
                // The comet is parented to the brick so it starts at the brick; Bomb detaches it
                // on impact.
                comet.transform.parent = brick.transform;
                comet.transform.position = brick.Position;
                comet.GetComponentInChildren<Bomb>().TargetBrick = brick;

                bricks[randIndex] = bricks[count - 1];
                _targetBrickIds.Add(brick.GetInstanceID());
                count--;
            }
        }

        private bool StartBombing(int numBricks)
        {
            var bricks = FindBricksToBomb();

            if (bricks.Count == 0)
            {
                return false;
            }

            // Base Activate sets the flag and plays the sound, and Deactivate then fires
            // OnDeactivate in the same call, so listeners see a complete cast.
            base.Activate();
            MarkBricksToBomb(numBricks, bricks);
            Deactivate();

            return true;
        }
    }
}

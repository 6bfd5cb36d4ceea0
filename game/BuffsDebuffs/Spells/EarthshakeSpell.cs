/*
 * Casts an earthquake that damages every brick once, spread over a fixed duration. It can be used
 * only while the level is in the ball-selection phase and there are at least two bricks. The
 * bricks are shuffled, and then a coroutine damages them in equal-sized batches separated by
 * waits, with a camera shake that lasts the whole duration. Deactivate runs only after the last
 * wait.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Bricks;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class EarthshakeSpell : BaseSpell
    {
        [SerializeField] private int _brickDamage;
        [SerializeField] private float _duration;

        public override SpellCategory SpellCategory => SpellCategory.Earthshake;
        public float Duration => _duration;

        /// <summary>
        /// Caps the number of damage batches, so larger levels get more bricks per batch rather
        /// than more batches.
        /// </summary>
        private const int MaxShakeIterations = 5;

        #region Life cycle methods

        public override void Activate()
        {
            if (Level.LevelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            var bricks = Level.GetBricks().ToList();
            if (bricks.Count <= 1)
            {
                return;
            }

            base.Activate();
            Player.DecreaseSpell(SpellCategory, 1);
            bricks.Shuffle();

            float spellDuration = Duration;
            Level.ShakeController.PlayEarthshakeSpellShake(spellDuration);

            // With 12 bricks and a duration of 2: 5 batches, a wait of 0.4, and ceil(12/5) = 3
            // bricks per batch, so the batches take 3, 3, 3, 3 and 0 bricks.
            var shakeIterations = bricks.Count <= MaxShakeIterations ? bricks.Count : MaxShakeIterations;
            var waitFor = spellDuration / shakeIterations;

            var damageBricksPerShake = Mathf.CeilToInt((float)bricks.Count / shakeIterations);
            StartCoroutine(DamageBrick(bricks, waitFor, damageBricksPerShake, shakeIterations));

            Welvalin.Shared.Scripts.Game.MapManager.SpellHintCounterHelper.OnSpellUsedOnLevel(Level.HouseModel.Settings.Id, SpellCategory);
        }

        #endregion

        private IEnumerator DamageBrick(ICollection<Brick> bricks, float waitFor, int damageBricksPerShake,
            int shakeIterations)
        {
            for (var j = 0; j < shakeIterations; j++)
            {
                for (var i = 0; i < damageBricksPerShake; i++)
                {
                    // Taking the first brick and removing it damages each shuffled brick exactly
                    // once; once the list is empty the remaining slots in a batch are skipped.
                    var brick = bricks.FirstOrDefault();
                    if (brick == null)
                    {
                        continue;
                    }

                    brick.CauseDamage(_brickDamage, false);
                    bricks.Remove(brick);
                }

                // The wait comes after every batch, including the last, so Deactivate fires a full
                // duration after the cast.
                yield return new WaitForSeconds(waitFor);
            }

            Deactivate();
        }
    }
}

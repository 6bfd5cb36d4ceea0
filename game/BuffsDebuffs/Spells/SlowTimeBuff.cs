/*
 * Casts a slow-time field during the ball-selection phase and charges one spell for it. Other code
 * reads the three speed divisors and checks positions with IsObjectInBuffZone. Deactivating while
 * still in ball selection refunds the charge, and the particle field is shown only while the spell
 * is active.
 */
using FMOD.Studio;
using FMODUnity;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class SlowTimeBuff : BaseSpell
    {
        [SerializeField] private float _ballSpeedDivider;
        [SerializeField] private float _bonusSpeedDivider;
        [SerializeField] private float _resourceSpeedDivider;
        [SerializeField] private ParticleSystem _plazmaField;

        [SerializeField] private Transform _topBorderTransform;
        [SerializeField] private Transform _bottomBorderTransform;

        public override SpellCategory SpellCategory => SpellCategory.SlowTime;

        /// <summary>
        /// Only the z axis is checked, with both borders inclusive: with the bottom at z -5 and the
        /// top at 3, an object at z 0 or z 3 counts as inside.
        /// </summary>
        public bool IsObjectInBuffZone(Transform tr)
        {
            var position = tr.position;
            var min = _bottomBorderTransform.position;
            return min.z <= position.z && position.z <= _topBorderTransform.position.z;
        }

        public float BallSpeedDivider => _ballSpeedDivider;

        public float BonusSpeedDivider => _bonusSpeedDivider;

        public float ResourceSpeedDivider => _resourceSpeedDivider;

        #region Life Cycle Methods

        public override void Activate()
        {
            if (Level.LevelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            base.Activate();
            Player.DecreaseSpell(SpellCategory, 1);

            _plazmaField.gameObject.SetActive(true);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            // A charge is refunded only if the ball has not been launched yet, so cancelling
            // before play costs nothing.
            if (Level.LevelPhase == LevelPhase.SelectBall)
            {
                Player.IncreaseSpell(SpellCategory, 1);
            }

            _plazmaField.gameObject.SetActive(false);
        }

        #endregion
    }
}

/*
 * Casts a protective wall that absorbs a set number of fence hits. Activate, allowed only in ball
 * selection, charges one spell, subscribes to the fence collider's collision event and shows the
 * wall. ActivateForTutorial does the same without a charge and with lives that never drop. Each
 * hit either plays the hit effect or, once lives run out, hides the wall. Deactivate refunds the
 * charge if still in ball selection, then unsubscribes and hides the wall.
 */
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class WallSpell : BaseSpell
    {
        [SerializeField] private int _lifes;
        private Decoration _decoration;
        public override SpellCategory SpellCategory => SpellCategory.Wall;
        
        private int _currentLifes;
        private bool _isNeverDying;

        #region Life Cycle Methods

        public override void Activate()
        {
            if (Level.LevelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            // Lives are refilled before the enabled check, so activating again while the wall is
            // up restores its lives without charging or subscribing twice.
            _isNeverDying = false;
            _currentLifes = _lifes;

            if (IsSpellEnabled)
            {
                return;
            }

            base.Activate();
            Player.DecreaseSpell(SpellCategory, 1);

            // The Decoration is found lazily in the scene, so this is where the fence event is
            // first hooked up.
            Decoration.FenceCollider.OnFenceCollision += OnFenceCollision;
            Decoration.ShowWall();
        }
        
        /// <summary>
        /// A tutorial wall never loses lives and costs no spell charge.
        /// </summary>
        public void ActivateForTutorial()
        {
            _isNeverDying = true;
            _currentLifes = _lifes;

            if (IsSpellEnabled)
            {
                return;
            }

            base.Activate();

            Decoration.FenceCollider.OnFenceCollision += OnFenceCollision;
            Decoration.ShowWall();
        }

        public override void Deactivate()
        {
            base.Deactivate();

            if (Level.LevelPhase == LevelPhase.SelectBall)
            {
                Player.IncreaseSpell(SpellCategory, 1);
            }

            Decoration.FenceCollider.OnFenceCollision -= OnFenceCollision;
            Decoration.HideWall();
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Lazily finds and caches the scene Decoration; Unity's bool test also treats a destroyed
        /// Decoration as missing.
        /// </summary>
        private Decoration Decoration
        {
            get
            {
                if (_decoration)
                {
                    return _decoration;
                }

                return _decoration = FindObjectOfType<Decoration>();
            }
        }

        private void OnFenceCollision(Collision col)
        {
            // With 3 lives, the first two hits play HitWall and the third hides the wall; hiding
            // here does not call Deactivate, so the spell stays enabled and subscribed.
            if (!_isNeverDying)
            {
                _currentLifes--;
            }

            if (_currentLifes > 0)
            {
                Decoration.HitWall();
            }
            else
            {
                Decoration.HideWall();
            }
        }

        #endregion
    }
}

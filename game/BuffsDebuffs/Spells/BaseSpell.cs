/*
 * Base for spells that a player casts during a level. Activate marks the spell enabled and plays
 * its FMOD activation sound, and Deactivate clears the flag and notifies OnDeactivate listeners.
 * Subclasses override both to add charging, refunds and effects, and call back into these
 * versions. The Level is found lazily in the scene on first use and cached.
 */
using FMODUnity;
using Welvalin.Arkanoid;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.BuffsDebuffs.Spells
{
    public abstract class BaseSpell : MonoBehaviour
    {
        [SerializeField, EventRef] private string _spellActivate;

        public abstract SpellCategory SpellCategory { get; }

        public bool IsSpellEnabled { get; private set; }

        private Arkanoid.Level _level;

        public QAction OnDeactivate = new QAction();

        protected Arkanoid.Level Level
        {
            get
            {
                // Unity's overloaded bool test is false for a destroyed Level as well as for null,
                // so a stale reference leads to a fresh scene search.
                if (_level)
                {
                    return _level;
                }

                return _level = FindObjectOfType<Arkanoid.Level>();
            }
        }

        protected BaseSpell()
        {
            IsSpellEnabled = false;
        }

        #region Life Cycle Methods

        public virtual void Activate()
        {
            IsSpellEnabled = true;
            
            RuntimeManager.PlayOneShot(_spellActivate);
        }

        public virtual void Deactivate()
        {
            IsSpellEnabled = false;

            // Listeners run after the flag is cleared, so they already see IsSpellEnabled as
            // false.
            OnDeactivate.Invoke();
        }

        #endregion
    }
}

/*
 * Spell button for the SlowTime buff, found in the scene on first use and cached.
 */
using Welvalin.BuffsDebuffs.Spells;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class SlowTimeSpellController : AbstractSpellController
    {
        private BaseSpell _spell;
        
        public override BaseSpell Spell => _spell ?? (_spell = FindObjectOfType<SlowTimeBuff>());
    }
}

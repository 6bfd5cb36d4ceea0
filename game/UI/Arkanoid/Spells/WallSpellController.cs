/*
 * Provides the WallSpell found in the scene as this controller's spell, searching for it on first
 * access and caching the result.
 */
using Welvalin.BuffsDebuffs.Spells;

namespace Welvalin.UI.Arkanoid.Spells
{
    public class WallSpellController : AbstractSpellController
    {
        private BaseSpell _spell;

        public override BaseSpell Spell => _spell ?? (_spell = FindObjectOfType<WallSpell>());
    }
}

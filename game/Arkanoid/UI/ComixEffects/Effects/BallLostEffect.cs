/*
 * Comic effect the manager selects for the BallLost type; it adds nothing to its base.
 */
using Welvalin.Arkanoid.UI.ComixEffects.Enums;

namespace Welvalin.Arkanoid.UI.ComixEffects.Effects
{
    public class BallLostEffect : AbstractComixEffect
    {
        private Level _level;

        public override ComixEffectType EffectType => ComixEffectType.BallLost;
    }
}

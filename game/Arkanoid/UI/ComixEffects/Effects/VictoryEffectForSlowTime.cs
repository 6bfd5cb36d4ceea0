/*
 * Comic effect registered under the VictoryForSlowTime type, using the base show-and-close
 * behaviour.
 */
using Welvalin.Arkanoid.UI.ComixEffects.Enums;

namespace Welvalin.Arkanoid.UI.ComixEffects.Effects
{
    public class VictoryEffectForSlowTime : AbstractComixEffect
    {
        public override ComixEffectType EffectType => ComixEffectType.VictoryForSlowTime;
    }
}

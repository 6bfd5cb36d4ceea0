/*
 * Comic effect registered under the LastBall type, with base behaviour only.
 */
using Welvalin.Arkanoid.UI.ComixEffects.Enums;

namespace Welvalin.Arkanoid.UI.ComixEffects.Effects
{
    public class LastBallEffect : AbstractComixEffect
    {
        public override ComixEffectType EffectType => ComixEffectType.LastBall;
    }
}

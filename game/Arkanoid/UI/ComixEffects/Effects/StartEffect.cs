/*
 * Comic effect registered under the Start type, with base behaviour only.
 */
using Welvalin.Arkanoid.UI.ComixEffects.Enums;

namespace Welvalin.Arkanoid.UI.ComixEffects.Effects
{
    public class StartEffect : AbstractComixEffect
    {
        public override ComixEffectType EffectType => ComixEffectType.Start;
    }
}

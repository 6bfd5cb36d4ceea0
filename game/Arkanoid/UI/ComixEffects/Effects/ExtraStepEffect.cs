/*
 * Comic effect registered under the ExtraStep type, with base behaviour only.
 */
using Welvalin.Arkanoid.UI.ComixEffects.Enums;

namespace Welvalin.Arkanoid.UI.ComixEffects.Effects
{
    public class ExtraStepEffect : AbstractComixEffect
    {
        public override ComixEffectType EffectType => ComixEffectType.ExtraStep;

    }
}

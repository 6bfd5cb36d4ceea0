/*
 * Comic effect registered under the VictoryNormal type, which the manager's ShowVictory requests.
 */
using Welvalin.Arkanoid.UI.ComixEffects.Enums;

namespace Welvalin.Arkanoid.UI.ComixEffects.Effects
{
    public class VictoryEffectNormal : AbstractComixEffect
    {
        public override ComixEffectType EffectType => ComixEffectType.VictoryNormal;
    }
}

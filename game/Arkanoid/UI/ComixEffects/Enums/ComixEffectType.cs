/*
 * Comic-style effects for level moments such as the start, a lost ball or a victory, numbered 1 to
 * 6 with no member at 0.
 */
namespace Welvalin.Arkanoid.UI.ComixEffects.Enums
{
    public enum ComixEffectType
    {
        Start                   = 1,
        BallLost                = 2,
        LastBall                = 3,
        ExtraStep               = 4,
        VictoryForSlowTime      = 5,
        VictoryNormal           = 6,
    }
}

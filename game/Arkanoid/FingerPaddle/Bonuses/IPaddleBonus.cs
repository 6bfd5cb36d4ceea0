/*
 * A paddle bonus can be switched on and off, and it reports whether it is on.
 */
namespace Welvalin.Arkanoid.FingerPaddle.Bonuses
{
    public interface IPaddleBonus
    {
        bool IsEnabled { get; }
        void Activate();
        void Deactivate();
    }
}

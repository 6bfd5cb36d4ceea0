/*
 * Horizontal paddle move direction; None is 0, the default.
 */
namespace Welvalin.Arkanoid.FingerPaddle.Views
{
    public enum MoveSide
    {
        None,
        Left,
        Right
    }
}

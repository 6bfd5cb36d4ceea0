/*
 * Identifies which side, left or right, a slingshot rope part is on.
 */
namespace Welvalin.Arkanoid
{
    public enum SlingshotRopeSide
    {
        Left,
        Right
    }
}

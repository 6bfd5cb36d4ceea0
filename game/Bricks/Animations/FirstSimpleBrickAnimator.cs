/*
 * Brick animator that inherits BrickAnimator unchanged, with no overrides.
 */
namespace Welvalin.Bricks.Animations
{
    public class FirstSimpleBrickAnimator : BrickAnimator
    {
        

    }
}

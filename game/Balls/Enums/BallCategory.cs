/*
 * Ball kinds; None is -1, so a field left at its default value reads Simple.
 */
namespace Welvalin.Balls.Enums
{
    public enum BallCategory
    {
        None = -1,
        Simple = 0,
        Fire = 1,
    }
}

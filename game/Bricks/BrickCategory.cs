/*
 * Brick categories with fixed, sparse values, the colours of protective walls, and the four
 * directions a shield can face.
 */
namespace Welvalin.Bricks
{
    public enum BrickCategory
    {
        Simple          = 0,
        Shield          = 7,
        King            = 9,
        Simple2         = 10,
        Simple5         = 11,
    }

    public enum ProtectiveWallCategory
    {
        None,
        Purple,
        Green,
        Blue,
        Orange,
    }

    public enum ShieldOrientation
    {
        South,
        West,
        East,
        North,
    }
}

/*
 * Brick colour groups and brick types, both with explicit integer codes.
 */
namespace Welvalin.Bricks.Enums
{
    public enum BrickColorName // Color group // code representation
    {
        /// <summary>
        /// Declaration order does not follow the codes: code 2 converts to GrayGreen4, the fourth
        /// member listed.
        /// </summary>
        Gray7       = 0,
        Blue6       = 3,
        Red5        = 5,
        GrayGreen4  = 2,
        Green3      = 1,
        GrayOrange2 = 4,
        Orange1     = 6,
        Yellow0     = 7,
        Unlit       = 8,
    }

    public enum BrickName
    {
        Simple1     = 0,
        Simple2     = 1,
        Simple4     = 2,
        Simple5     = 3,
        Shield      = 6,
    }
}

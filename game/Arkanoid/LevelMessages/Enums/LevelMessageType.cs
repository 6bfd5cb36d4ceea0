/*
 * Kinds of in-level message; values start at 1, so 0 names none.
 */
namespace Welvalin.Arkanoid.LevelMessages.Enums
{
    public enum LevelMessageType
    {
        Dialog      = 1,
        InfoCard    = 2,
        ComixEffect = 3,
    }
}

/*
 * Level decoration themes with fixed codes; 1 to 3 are unassigned.
 */
namespace Welvalin.Level.Scenes.Scripts.Enums
{
    public enum DecorationType
    {
        Simple  = 0,
        Iron    = 4,
        Winter  = 5,
        Fire    = 6,
        FifaEvent = 7,
    }
}

/*
 * Chest kinds; None is -1 and the real kinds start at 1.
 */
namespace Welvalin.UI.Shop.Enums
{
    public enum ChestType
    {
        None = -1,
        Wood = 1,
        Steel,
        Silver,
        Gold,
        Stone,
        Daily
    }
}

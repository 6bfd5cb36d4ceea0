/*
 * Kinds of combo action, with None as the default zero value.
 */
namespace Welvalin.UI.Arkanoid.Combo.Enums
{
    public enum ComboActionType
    {
        None,
        BombingSpell,
        Text,
        LightingSpell
    }
}

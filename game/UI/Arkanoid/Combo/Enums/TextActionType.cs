/*
 * Text action variants Text1 to Text5, with None as zero.
 */
namespace Welvalin.UI.Arkanoid.Combo.Enums
{
    public enum TextActionType
    {
        None,
        Text1,
        Text2,
        Text3,
        Text4,
        Text5,
    }
}

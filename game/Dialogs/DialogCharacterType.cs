/*
 * Dialog speakers; None is -1, so a field left at its default value reads Ball.
 */
namespace Welvalin.Dialogs
{
    public enum DialogCharacterType
    {
        None = -1,
        Ball = 0,
        King = 1,
    }
}

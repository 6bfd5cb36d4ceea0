/*
 * Audio channels and their on/off setting; None is -1, so an unset mode reads On.
 */
namespace Welvalin.Shared.Scripts.Enums
{
    public enum AudioType
    {
        Music   = 0,
        Effects = 1,
    }

    public enum AudioMode
    {
        None    = -1,
        On      = 0,
        Off     = 1,
    }
}

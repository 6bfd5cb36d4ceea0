/*
 * Names resource kinds with explicit values; None is -1 and VideoAdv is 45.
 */
namespace Welvalin.Shared.Scripts.Enums
{
    public enum ResourceType
    {
        None = -1,
        Elixir = 0,
        Wood = 1,
        Crystal = 2,
        Coin = 3,
        VideoAdv = 45
    }
}

/*
 * Names the publishers, numbered from 1, so zero matches no member.
 */
namespace Welvalin.Shared.Scripts.Enums
{
    public enum PublisherType
    {
        Teldevel = 1,
        Cmge,
        Fbg,
        Dorsalio,
        Elvevio
    }
}

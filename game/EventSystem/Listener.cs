/*
 * Event-bus listener priorities, and the handler delegate signature, which returns a bool.
 */
namespace Welvalin.EventSystem
{
    using Welvalin.EventSystem.Messages;

    public enum ListenerPriority
    {
        LowLevel,
        MiddleLevel,
        HighLevel
    }

    public delegate bool MessageHandlerDelegate(IMessage message);
}

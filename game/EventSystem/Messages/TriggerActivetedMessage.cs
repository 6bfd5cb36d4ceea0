/*
 * Carries the activated Trigger to TriggerActiveted listeners. The reference is set once, in the
 * constructor.
 */
using Welvalin.Triggers;

namespace Welvalin.EventSystem.Messages
{
  public class TriggerActivetedMessage : IMessage
  {
    public Trigger Trigger { get; private set; }

    public TriggerActivetedMessage(Trigger trigger)
    {
      Trigger = trigger;
    }

    #region IMessage implementation

    public MessageType Type
    {
      get { return MessageType.TriggerActiveted; }
    }

    #endregion
  }
}

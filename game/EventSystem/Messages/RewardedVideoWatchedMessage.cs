/*
 * Payload-free signal whose Type is RewardedAdvWatched, so listeners must register under that key.
 */
namespace Welvalin.EventSystem.Messages {
    public class RewardedVideoWatchedMessage : IMessage {
        #region IMessage implementation

        public MessageType Type {
            get { return MessageType.RewardedAdvWatched; }
        }

        #endregion
    }
}

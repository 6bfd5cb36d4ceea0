/*
 * Message naming an interaction object alias that was built, identified by
 * MessageType.InteractiveObjectBuilded.
 */
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.EventSystem.Messages.InteractiveObjects
{
    public class InteractiveObjectBuildedMessage : IMessage
    {
        public MessageType Type => MessageType.InteractiveObjectBuilded;
        public InteractionObjectAlias ObjectAlias { get; private set; }
        
        public InteractiveObjectBuildedMessage(InteractionObjectAlias objectAlias)
        {
            ObjectAlias = objectAlias;
        }

        /// <summary>
        /// True for exactly the three episode-blocker aliases for episodes 1 to 3, and false for
        /// any other alias.
        /// </summary>
        public bool IsEpisodeBlockerMessage()
        {
            return ObjectAlias == InteractionObjectAlias.EpisodeBlockerEpisode1 ||
                   ObjectAlias == InteractionObjectAlias.EpisodeBlockerEpisode2 ||
                   ObjectAlias == InteractionObjectAlias.EpisodeBlockerEpisode3;
        }
    }
}

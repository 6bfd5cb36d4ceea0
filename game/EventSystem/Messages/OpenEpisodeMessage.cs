/*
 * Carries an episode id. Its Type is EnterToEpisode, so listeners must register under that key
 * rather than one named after the class.
 */
namespace Welvalin.EventSystem.Messages
{
    public class OpenEpisodeMessage : IMessage
    {
        public OpenEpisodeMessage(int episodeId)
        {
            EpisodeId = episodeId;
        }

        #region IMessage implementation

        public MessageType Type
        {
            get { return MessageType.EnterToEpisode; }
        }

        public int EpisodeId { get; private set; }

        #endregion
    
    }
}

/*
 * Message carrying a completed achievement object, identified by MessageType.AchievmentComplete
 * through its Type.
 */
using Welvalin.App.Achievments;


namespace Welvalin.EventSystem.Messages
{
    public class AchievmentCompleteMessage: IMessage
    {
        public MessageType Type => MessageType.AchievmentComplete;
        /// <summary>
        /// Set only in the constructor, so it keeps the instance passed in.
        /// </summary>
        public BaseAchievment Achievment { get; private set; }
        
        public AchievmentCompleteMessage(BaseAchievment achievment)
        {
            Achievment = achievment;
        }
    }
}

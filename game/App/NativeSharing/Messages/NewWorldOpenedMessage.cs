/*
 * Builds the share text for a newly opened world from its localized template and the app name,
 * followed by a space and Config.AppLink.
 */
using I2.Loc;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.NativeSharing.Messages {
    public class NewWorldOpenedMessage : IBaseMessage {
        public MessageType MessageType => MessageType.NewWorldOpened;

        public string BuildMessage() {
            return string.Format(ScriptLocalization.Main.native_sharing_message_new_world_no_link, ScriptLocalization.Main.App_name) + " " + Config.AppLink;
        }
    }
}

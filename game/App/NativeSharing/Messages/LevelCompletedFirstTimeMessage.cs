/*
 * Builds the share text for a level won the first time. The localized template gets the house's
 * settings Id as argument 0 and the app name as argument 1, then a space and Config.AppLink are
 * appended.
 */
using I2.Loc;
using Welvalin.Map.Houses.Models;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.App.NativeSharing.Messages {
    public class LevelCompletedFirstTimeMessage : IBaseMessage {
        readonly HouseModel _houseModel;

        public LevelCompletedFirstTimeMessage(HouseModel houseModel) {
            _houseModel = houseModel;
        }

        public MessageType MessageType => MessageType.LevelCompletedFirstTime;

        public string BuildMessage() {
            return string.Format(ScriptLocalization.Main.native_sharing_message_win_no_link, _houseModel.Settings.Id, ScriptLocalization.Main.App_name) + " " + Config.AppLink;
        }
    }
}

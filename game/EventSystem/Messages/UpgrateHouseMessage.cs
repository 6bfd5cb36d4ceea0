/*
 * Carries a house id and a house level. Its Type is UpgradeHouse, so listeners must register under
 * that spelling, not the class's.
 */
namespace Welvalin.EventSystem.Messages
{
    public class UpgrateHouseMessage : IMessage
    {
        public UpgrateHouseMessage(int houseId, int houseLevel)
        {
            HouseId = houseId;
            HouseLevel = houseLevel;
        }

        #region IMessage implementation

        public MessageType Type
        {
            get { return MessageType.UpgradeHouse; }
        }

        public int HouseId { get; private set; }
        public int HouseLevel { get; private set; }

        #endregion   
    }
}

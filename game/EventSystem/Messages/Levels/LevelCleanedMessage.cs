/*
 * Passes a HouseModel to LevelCleaned listeners. The value is set once in the constructor and is
 * read-only afterwards.
 */
using Welvalin.Map.Houses.Models;

namespace Welvalin.EventSystem.Messages.Levels
{
	public class LevelCleanedMessage : IMessage
	{
		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.LevelCleaned; }
		}

		public HouseModel HouseModel { get; private set; }

		#endregion

		public LevelCleanedMessage(HouseModel houseModel)
		{
			HouseModel = houseModel;
		}
	}
}

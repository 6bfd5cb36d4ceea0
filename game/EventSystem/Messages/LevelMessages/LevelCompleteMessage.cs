/*
 * Reports a level id and its points to LevelComplete listeners, with a flag marking a cheat
 * completion.
 */
namespace Welvalin.EventSystem.Messages.LevelMessages
{
	public class LevelCompleteMessage : IMessage
	{
		/// <summary>
		/// isCheat defaults to false, so a caller that passes only the id and points produces an
		/// ordinary completion.
		/// </summary>
		public LevelCompleteMessage(int levelId, int points, bool isCheat = false)
		{
			LevelId = levelId;
			Points = points;
			IsCheat = isCheat;
		}

		#region IMessage implementation

		public MessageType Type
		{
			get { return MessageType.LevelComplete; }
		}

		public int LevelId { get; private set; }
		public int Points { get; private set; }
		public bool IsCheat { get; private set; }
		#endregion

	}
}

/*
 * A shareable message reports its kind and builds its own text; kinds start at 1, so 0 names none.
 */
namespace Welvalin.App.NativeSharing.Messages
{
    public interface IBaseMessage
    {
        MessageType MessageType { get; }
        string BuildMessage ();
    }

    public enum MessageType
    {
        LevelCompletedFirstTime = 1,
        NewWorldOpened = 2,
        AchievementCompleted = 3,
    }
}

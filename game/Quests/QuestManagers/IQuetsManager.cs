/*
 * A quest manager exposes a single call to refresh its quests.
 */
namespace Welvalin.Quests.QuestManagers
{
    public interface IQuetsManager
    {
        void UpdateQuests();
    }
}

/*
 * Quest states numbered 0 to 4; an unset field reads Pending.
 */
namespace Welvalin.Quests.Enums
{
    public enum QuestState
    {
        Pending = 0,
        Started = 1,
        Opening = 2,
        Finished = 3,
        Closed = 4,
    }
}

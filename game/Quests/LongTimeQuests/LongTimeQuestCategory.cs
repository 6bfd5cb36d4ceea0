/*
 * Kinds of long-running quest goal, implicitly numbered 0 to 2.
 */
namespace Welvalin.Quests.LongTimeQuests
{
    public enum LongTimeQuestCategory
    {
        UplockEpisodeBlocker,
        ConnectFacebook,
        WatchRewardedVideo,
    }
}

// Quests: through the game as the start joins it; the quest panel is the episode scene's.
using System;
using System.Collections.Generic;
using System.Linq;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Quests;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Quests.LongTimeQuests;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Quests.Rewards;
using Welvalin.Quests.SmallTimeQuests;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Welvalin.UI.CleanLevelModal;
using Welvalin.UI.Facebook;
using Xunit;

namespace Tests
{
    public class QuestTests
    {
        /// <summary>
        /// The singleton every test reads quests from; TestGame's start joins it to the game, so it
        /// is only valid inside a using block.
        /// </summary>
        private static QuestController Quests => MonoSingleton<QuestController>.Instance;

        /// <summary>
        /// Queues a message on the shared MessagingSystem and runs the engine three steps, so the
        /// quest state the caller asserts next has already reacted to it.
        /// </summary>
        private static void Send(IMessage message)
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(message);
            Engine.Run(3);
        }

        /// <summary>
        /// Single throws unless exactly one active quest is of type T, so it also checks that no
        /// second quest of that kind was started.
        /// </summary>
        private static T Active<T>() where T : Quest => Quests.GetActiveQuests().OfType<T>().Single();

        private static int Wallet(ResourceType type) => Game.Player.GetResources(type);

        /// <summary>
        /// Builds the wallet a claim should leave: the current balance of the four resource types
        /// plus each reward's value times modifier. With 100 coins, a 30-coin reward and modifier 2
        /// it gives 160. It must be taken before the claim, since it reads the live wallet.
        /// </summary>
        private static Dictionary<ResourceType, int> Expected(Quest quest, int modifier)
        {
            var types = new[] {ResourceType.Elixir, ResourceType.Wood, ResourceType.Crystal, ResourceType.Coin};
            var expected = types.ToDictionary(t => t, Wallet);
            foreach (var reward in quest.Rewards)
            {
                // A reward that is not a ResourceQuestReward is counted as coins. A resource type
                // outside the four would make the indexer below throw.
                var type = reward is ResourceQuestReward r ? r.Type : ResourceType.Coin;
                expected[type] += reward.GetValue() * modifier;
            }

            return expected;
        }

        private static void AssertWallet(Dictionary<ResourceType, int> expected)
        {
            foreach (var pair in expected)
            {
                Assert.Equal(pair.Value, Wallet(pair.Key));
            }
        }

        [Fact]
        public void QuestsFromSettings_LevelTarget_DoubledRewardInThePanel_SavedAndLoadedBack()
        {
            // Disposing the TestGame ends the game this test started. The game variable is kept
            // here because Restart is needed after saving.
            using (var game = new TestGame())
            {
                var active = Quests.GetActiveQuests();
                Assert.Contains(active, q => q is CompleteLevelAndBuildBuildingQuest);
                Assert.Contains(active, q => q is WatchRewardedVideoQuest);
                // No small-time quest is active at start; finishing a level is what brings one in.
                Assert.Empty(active.OfType<SmallTimeQuest>());

                Send(new LevelCompleteMessage(1, 150));
                // The small quest asks for level 1 and needs a second completion of it to finish.
                var small = Active<SmallTimeQuest>();
                Assert.Equal(1, small.GetCurrentLevelId());
                Assert.Equal(QuestState.Started, small.QuestState);
                Send(new LevelCompleteMessage(1, 150));
                Assert.Equal(QuestState.Finished, small.QuestState);

                // Marks a rewarded video as loaded before the episode scene builds the panel, so
                // its Watch button has an ad to play.
                Appodeal.LoadedAdTypes = Appodeal.REWARDED_VIDEO;
                EpisodeScene.Install();
                Game.SceneManager.LoadEpisode(1);
                QuestPopUpPanel panel = null;
                // Waits up to 600 engine steps. The panel is assigned inside the condition so it
                // can be used once the wait succeeds.
                Assert.True(Engine.RunUntil(() => (panel = EpisodeScene.Find<QuestPopUpPanel>()) != null && panel.QuestItems.Count > 0, 600));
                Assert.Equal(Quests.GetActiveQuests().Count, panel.QuestItems.Count);
                // The level-and-building quest is listed first, ahead of the other items.
                Assert.IsType<CompleteLevelAndBuildBuildingQuest>(panel.QuestItems[0].Quest);
                var item = panel.QuestItems.Single(i => i.Quest == small);

                // Modifier 2 because the Watch button pays the reward doubled.
                var expected = Expected(small, 2);
                item.GetComponentsInChildren<Button>(true).Single(b => b.name == "Watch").onClick.Invoke();
                Engine.Run(10);
                AssertWallet(expected);
                Assert.DoesNotContain(small, Quests.GetActiveQuests());
                // Watching the video for the doubled reward also counts towards the long-time
                // video quest.
                Active<WatchRewardedVideoQuest>().GetQuestProgressState(out var watched, out _);
                Assert.Equal(1, watched);

                // States are keyed by quest Id, so after the restart the reloaded quest objects
                // can be compared with the saved ones.
                var states = Quests.GetActiveQuests().ToDictionary(q => q.Id, q => q.QuestState);
                Game.SaveManager.SaveAll();
                game.Restart();

                Assert.Equal(states, Quests.GetActiveQuests().ToDictionary(q => q.Id, q => q.QuestState));
                Active<WatchRewardedVideoQuest>().GetQuestProgressState(out watched, out _);
                Assert.Equal(1, watched);
            }
        }

        [Fact]
        public void RewardIsGivenOnlyForAFinishedQuest_LongQuestFinishesOnVideosAndCloses()
        {
            using (new TestGame())
            {
                var completed = new List<QuestCompleteMessage>();
                // Collects every QuestCompleteMessage so the completion of the long quest can be
                // checked after the fact.
                MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.QuestComplete, m =>
                {
                    completed.Add((QuestCompleteMessage) m);
                    return false;
                });
                var video = Active<WatchRewardedVideoQuest>();
                var coins = Wallet(ResourceType.Coin);
                // Claiming an unfinished quest must leave the coins unchanged.
                Quests.TakeQuestReward(video);
                Assert.Equal(coins, Wallet(ResourceType.Coin));

                Send(new RewardedVideoWatchedMessage());
                Assert.Equal(QuestState.Started, video.QuestState);
                Send(new RewardedVideoWatchedMessage());
                Assert.Equal(QuestState.Finished, video.QuestState);
                // The message carries the quest's SortId as QuestId, not its Id.
                Assert.Contains(completed, m => m.QuestId == video.SortId && m.QuestType == QuestType.LongTimeQuest);

                // Modifier 1: a direct TakeQuestReward pays the plain value, not the doubled one.
                var expected = Expected(video, 1);
                Quests.TakeQuestReward(video);
                AssertWallet(expected);
                Assert.Equal(QuestState.Closed, video.QuestState);
                Assert.DoesNotContain(video, Quests.GetActiveQuests());
            }
        }

        [Fact]
        public void BuildingQuest_StartsOnItsTrigger_FinishesAfterItsLevelsAndTheRepairedBuilding()
        {
            using (new TestGame())
            {
                // The first middle-time upgrade quest stays Pending until its trigger, the first
                // level completion.
                var upgrade = Quests.QuestManager.MiddleTimeQuests.OfType<UpgradeBuildingQuest>().First();
                Assert.Equal(QuestState.Pending, upgrade.QuestState);

                Send(new LevelCompleteMessage(1, 150));
                Assert.Equal(QuestState.Started, upgrade.QuestState);
                Assert.Contains(upgrade, Quests.GetActiveQuests());

                // Building its own object before its levels are done must not finish it.
                Send(new InteractiveObjectBuildedMessage(upgrade.ObjectAlias));
                Assert.Equal(QuestState.Started, upgrade.QuestState);
                foreach (var level in upgrade.LevelsList)
                {
                    Send(new LevelCompleteMessage(level.LevelId, 150));
                }

                // A different object being built does not count; only upgrade.ObjectAlias does,
                // and only after all of LevelsList is completed.
                Send(new InteractiveObjectBuildedMessage(InteractionObjectAlias.MarketPlaceEpisode1));
                Assert.Equal(QuestState.Started, upgrade.QuestState);
                Send(new InteractiveObjectBuildedMessage(upgrade.ObjectAlias));
                Assert.Equal(QuestState.Finished, upgrade.QuestState);

                // its two rewards taken through the quest panel
                Appodeal.LoadedAdTypes = Appodeal.REWARDED_VIDEO;
                EpisodeScene.Install();
                Game.SceneManager.LoadEpisode(1);
                QuestPopUpPanel panel = null;
                Assert.True(Engine.RunUntil(() => (panel = EpisodeScene.Find<QuestPopUpPanel>()) != null && panel.QuestItems.Count > 0, 600));
                var expected = Expected(upgrade, 2);
                panel.QuestItems.Single(i => i.Quest == upgrade).GetComponentsInChildren<Button>(true).Single(b => b.name == "Watch").onClick.Invoke();
                Engine.Run(10);
                AssertWallet(expected);
            }
        }

        [Fact]
        public void RefreshAfter240Minutes_DropsUnfinishedSmallQuests_KeepsFinishedOnes()
        {
            using (new TestGame())
            {
                Send(new LevelCompleteMessage(1, 150));
                var small = Active<SmallTimeQuest>();
                // Every small quest's weight is set to 0 before the refresh; this quest's weight
                // is set back to 1 later, before it is made active again.
                Quests.QuestManager.SmallTimeQuests.ForEach(q => q.Weight = 0);
                // 239 minutes is under the 240-minute refresh interval, so the unfinished quest
                // stays.
                Quests.SetLastUpdateDateTime(DateTime.Now.AddMinutes(-239));
                Engine.Run(2);
                Assert.Contains(small, Quests.GetActiveQuests());

                // At 241 minutes the refresh runs: the unfinished quest leaves the active list and
                // goes back to Pending.
                Quests.SetLastUpdateDateTime(DateTime.Now.AddMinutes(-241));
                Engine.Run(2);
                Assert.DoesNotContain(small, Quests.GetActiveQuests());
                Assert.Equal(QuestState.Pending, small.QuestState);
                // The refresh resets LastUpdateDateTime to about now, within one minute.
                Assert.True(DateTime.Now - Quests.LastUpdateDateTime < TimeSpan.FromMinutes(1));

                small.Weight = 1;
                // Restarts the small quest so it can be finished before the next refresh.
                Quests.UpdateQuestsAndChangeLastUpdate();
                Send(new LevelCompleteMessage(small.GetCurrentLevelId(), 150));
                Quests.SetLastUpdateDateTime(DateTime.Now.AddMinutes(-241));
                Engine.Run(2);
                // A finished small quest survives the 241-minute refresh.
                Assert.Contains(small, Quests.GetActiveQuests());
                Assert.Equal(QuestState.Finished, small.QuestState);
            }
        }

        [Fact]
        public void FacebookTutorialOpensTheConnectWindowOnACancelledRepair_FacebookQuestFinishesOnConnect()
        {
            using (MapTests.OnMap(1, () =>
            {
                // Setup before the map loads: levels 1 to 3 are completed and houses 1 and 2
                // cleaned, leaving level 3 to be cleaned through its modal.
                MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.FacebookTutorial).IsComplete = false; // the others are played in TutorialTests
                foreach (var id in new[] {1, 2, 3})
                {
                    Send(new LevelCompleteMessage(id, 150));
                    if (id < 3) Game.MapManager.GetHouseById(id).Clean();
                }
            }))
            {
                // Cleaning level 3's house leaves the elixir farm Damaged, which the following
                // assertion checks.
                EpisodeScene.Controller.LevelControllers[3].OpenCleaningLevelModal();
                MapTests.Run(10);
                MapTests.Tap(EpisodeScene.Panel<CleanLevelModal>(), "_cleanButton");
                MapTests.Run(200);

                var farm = Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.ElixirFarmEpisode1);
                Assert.Equal(InteractionObjectStatus.Damaged, farm.Status);
                RepairInteractionObjectModal.Show(farm); // what a tap on the damaged farm opens
                MapTests.Run(5);
                // Closing the repair modal without repairing is what opens the Facebook connect
                // window.
                EpisodeScene.Panel<RepairInteractionObjectModal>().CloseButton.onClick.Invoke();
                MapTests.Run(10);
                var connect = EpisodeScene.Panel<FacebookConnectModal>();
                Assert.True(connect.IsOpened);
                var facebook = Active<ConnectFacebookQuest>();
                // A GooglePlay connection must not finish the Facebook quest.
                Send(new SocialNetworkConnectedMessage(SocialNetworkType.GooglePlay));
                Assert.Equal(QuestState.Started, facebook.QuestState);
                // Gives the Facebook sign-in a token, so the connect button's tap signs in and
                // finishes the quest.
                Facebook.Unity.FB.SignInToken = new Facebook.Unity.AccessToken("token-1", "fb-7");
                MapTests.Tap(connect, "_connectButton");
                Assert.Equal(QuestState.Finished, facebook.QuestState);
            }
        }
    }
}

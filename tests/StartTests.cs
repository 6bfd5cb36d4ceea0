/*
 * Starts the game through TestGame on a fresh temporary save folder, drives it through the Game
 * managers and singletons, then restarts on the same folder to check what a start keeps. The tests
 * cover the consent modal and the PlayerPrefs launch counters, the save round trip for resources,
 * energy, reward and house progress, the 1.1.0 save migration of elixir, and the in-game reload.
 * Each game sits in a using block, so Dispose deletes its folder when the test ends.
 */
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Save;
using Welvalin.Shared.Scripts.Save.JsonStructures;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        /// <summary>
        /// SaveAll writes no Save.dat until the first tutorial block is complete, so tests that
        /// save and restart call this before saving.
        /// </summary>
        private static void CompleteFirstTutorialBlock()
        {
            MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).IsComplete = true;
        }

        [Fact]
        public void FirstStartWaitsForConsentAndLoadsLevelOne_SecondStartSkipsTheModal()
        {
            // With consent withheld, Begin stops as soon as the modal shows, so ConsentAsked is
            // true and no first scene has loaded.
            using (var game = new TestGame(giveConsent: false))
            {
                Assert.True(game.ConsentAsked);
                // Thirty frames without an answer still leave Game.SaveManager null: startup does
                // not go on past the modal.
                Engine.Run(30);
                Assert.Null(Game.SaveManager);

                game.GiveConsent();
                // The first start lands directly in level 1, in the arcanoid mode, with the scene
                // named Empty active.
                Assert.Equal("Empty", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.True(Game.SceneManager.IsInArcanoid);
                Assert.Equal(1, Game.SceneManager.CurrentLevelId);
                Assert.Equal(1, PlayerPrefs.GetInt("LaunchCounter"));
                Assert.Equal(1, PlayerPrefs.GetInt("TrackNPE"));

                // Restart saves PlayerPrefs before starting again, so the stored consent stops the
                // modal and LaunchCounter goes from 1 to 2.
                game.Restart();
                Assert.False(game.ConsentAsked);
                // No save was written, so the second start again lands in Empty, unlike the saved
                // restarts further down that open Episode1.
                Assert.Equal("Empty", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal(2, PlayerPrefs.GetInt("LaunchCounter"));
            }
        }

        [Fact]
        public void SavedResourcesEnergyAndHouseProgressComeBackOnTheNextStart()
        {
            using (var game = new TestGame())
            {
                CompleteFirstTutorialBlock();
                Game.Player.AddResources(ResourceType.Wood, 25);
                Game.Player.AddResources(ResourceType.Coin, 7);
                Game.Player.DecreaseEnergyCount(2);
                // The level-complete message is only queued here; the five frames below deliver it
                // and credit house 1 and the score.
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new LevelCompleteMessage(1, 150));
                Game.Player.SetNextReward(new RewardToTake {LevelId = 1, Rewards = new[] {new Reward {ResourceType = ResourceType.Coin, Value = 10}}});
                Engine.Run(5);
                // Wood and energy are read after those frames and compared after the restart,
                // rather than being written as fixed numbers.
                var wood = Game.Player.Wood;
                var energy = Game.Player.GetEnergyCount();
                Assert.Equal(1, Game.MapManager.GetHouseById(1).Level);
                Game.SaveManager.SaveAll();
                Assert.True(File.Exists(Path.Combine(game.DataFolder, "Save.dat")));

                game.Restart();
                // With a save on disk, the restart opens the Episode1 map instead of level 1.
                Assert.Equal("Episode1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal(wood, Game.Player.Wood);
                Assert.Equal(7, Game.Player.Coin);
                Assert.Equal(150, Game.Player.TotalScore);
                var reward = Game.Player.GetNextReward().Rewards.Single();
                Assert.Equal((ResourceType.Coin, 10), (reward.ResourceType, reward.Value));
                Assert.Equal(energy, Game.Player.GetEnergyCount());
                var house = Game.MapManager.GetHouseById(1);
                Assert.Equal(1, house.Level);
                Assert.Equal(150, house.Points);
                Assert.Equal(1, house.TimesCompleted);
            }
        }

        [Fact]
        public void MigrateTo120TopsUpElixirOnAnOlderSaveOnly()
        {
            using (var game = new TestGame())
            {
                CompleteFirstTutorialBlock();
                // Takes exactly the elixir above 30, leaving 30.
                Game.Player.TakeResources(new PriceItem {Resource = ResourceType.Elixir, Count = Game.Player.Elixir - 30});
                Game.SaveManager.SaveAll();

                game.Restart();
                // A save already at 1.2.0 is not migrated, so the 30 stays.
                Assert.Equal("1.2.0", Game.SaveManager.SaveData.SaveVersion);
                Assert.Equal(30, Game.Player.Elixir);

                var saveFile = Path.Combine(game.DataFolder, "Save.dat");
                var save = SaveManager.CreateSaveDataFromString(File.ReadAllText(saveFile));
                // Rewrites the same player, map and local data with the version set back to 1.1.0,
                // so the next start migrates it.
                SaveManager.SaveDataToFile(new SaveData(save.Player, save.Map, save.LocalData, "1.1.0").ToString());

                game.Restart();
                // Loading the 1.1.0 save raises elixir from 30 to 200.
                Assert.Equal(200, Game.Player.Elixir);
            }
        }

        [Fact]
        public void ReloadGameResetsTheManagersAndStartsAgainFromTheSave()
        {
            using (var game = new TestGame())
            {
                // Holds the old player so the wait below can tell when a new one has been built.
                var player = Game.Player;
                Game.Player.AddResources(ResourceType.Wood, 5);
                MonoSingleton<Welvalin.SplashScreen.SplashScreen>.Instance.ReloadGame();

                // Waits for a different, non-null player and a loaded first scene, which together
                // mean the reload has finished.
                Assert.True(Engine.RunUntil(() => Game.Player != null && Game.Player != player && StartScenePlayer.IsFirstSceneLoaded, TestGame.MaxFrames));
                Assert.False(MonoSingleton<Welvalin.SplashScreen.SplashScreen>.Instance.ResetManagers);
                // The five wood added before the reload are gone: no save was written, and the
                // player is built again.
                Assert.Equal(100, Game.Player.Wood);
            }
        }
    }
}

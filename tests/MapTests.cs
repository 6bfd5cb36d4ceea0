/*
 * xUnit tests for the world map: house statuses, level results, upgrades, energy, buildings,
 * chests and episode travel, all driven through Game and the episode scene. Some tests work on
 * data only, inside a bare TestGame, and send level results as LevelCompleteMessage and
 * LevelLostMessage. Others use OnMap to load an episode scene with every tutorial closed, after an
 * optional setup step, and then tap the real panels. Taps go through Tap, which invokes a button
 * held in a private field, and time passes through Run, which steps frames and ends panel
 * animations. Timers are moved by shifting saved start times back instead of waiting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Welvalin.App.Cheats;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.CookingSlots.Controllers;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Welvalin.UI.CleanLevelModal;
using Welvalin.UI.StartLevelPopUp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Most tests chain several flows and check the saved data after each step, so a later
    /// assertion depends on every step before it.
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// Shorthands for the map manager, a house by id and an interaction object by alias cast to
        /// the expected building type; the cast throws if the alias holds another type.
        /// </summary>
        static MapManager Map => Game.MapManager;
        static HouseModel House(int id) => Game.MapManager.GetHouseById(id);
        static T Building<T>(InteractionObjectAlias alias) where T : InteractionBaseObject => (T)Game.MapManager.GetInteractionObjectByAlias(alias);

        /// <summary>
        /// Sends a level win through the messaging system as the level scene would, then runs three
        /// frames so the queued message is handled. cheat marks the win as made by cheat.
        /// </summary>
        static void Win(int houseId, int points = 100, bool cheat = false)
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new LevelCompleteMessage(houseId, points, cheat));
            Engine.Run(3);
        }

        /// <summary>
        /// For each house in order: win with the default 100 points, clean it, then recalculate
        /// statuses so the next house becomes Current before the next id is won.
        /// </summary>
        static void WinAndClean(params int[] houseIds)
        {
            foreach (var id in houseIds)
            {
                Win(id);
                House(id).Clean();
                Map.RecalculateHouseStatuses();
            }
        }

        /// <summary>The game started as the start program does, past the first tutorial block, on episode N.</summary>
        internal static TestGame OnMap(int episode = 1, System.Action beforeLoad = null)
        {
            ((System.Collections.IDictionary)typeof(Welvalin.App.TouchInputSwitcher)
                .GetField("DisabledTags", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
            // The static DisabledTags of TouchInputSwitcher is emptied first, because static state
            // outlives each TestGame and touch input could otherwise stay disabled from an earlier
            // test. Every tutorial type that exists is then marked complete.
            var game = new TestGame();
            foreach (TutorialType type in System.Enum.GetValues(typeof(TutorialType)))
            {
                var tutorial = MonoSingleton<TutorialController>.Instance.FindTutorialByType(type);
                if (tutorial != null) tutorial.IsComplete = true;
            }

            // beforeLoad runs on the fresh game but before the episode scene loads, so save data
            // changed here is what the map is built from.
            beforeLoad?.Invoke();
            EpisodeScene.Install();
            Game.SceneManager.LoadEpisode(episode);
            // Waits up to 600 frames for the scene controller and the panels manager, then runs
            // five more so panels and icons finish starting; the caller owns the returned TestGame
            // and disposes it.
            Assert.True(Engine.RunUntil(() => EpisodeScene.Controller != null && EpisodeScene.Find<Shared.Scripts.Panels.PanelsManager>() != null, 600));
            Engine.Run(5);
            return game;
        }

        /// <summary>
        /// button is the name of a private Button field on panel, read through Reflect; three
        /// frames follow so the click's effects show.
        /// </summary>
        internal static void Tap(Component panel, string button)
        {
            ((Button)Reflect.Get(panel, button)).onClick.Invoke();
            Run(3);
        }

        /// <summary>Frames, with the panels' clips ending as they would.</summary>
        internal static void Run(int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                Engine.Frame();
                EpisodeScene.Animate();
            }
        }

        /// <summary>
        /// activeInHierarchy is false when any parent is inactive, so a panel under a hidden parent
        /// counts as not shown.
        /// </summary>
        static bool Shown(Component panel) => panel.gameObject.activeInHierarchy;

        // ---- map state, level result, and the house status rules they rest on ----

        [Fact]
        public void MapIsBuiltFromSettingsAndSave_WithItsGates()
        {
            // Episode 1 starts with 15 houses, 6 interaction objects and only house 1 Current.
            // After one win the map state is saved and reloaded from that save.
            using (var game = new TestGame())
            {
                Assert.Equal(15, Map.Houses.Count);
                Assert.Equal(HouseStatus.Current, House(1).Status);
                Assert.Equal(HouseStatus.Closed, House(2).Status);
                Assert.Equal(6, Map.InteractionObjects.Count);
                Assert.IsType<FarmObject>(Map.GetInteractionObjectByAlias(InteractionObjectAlias.ElixirFarmEpisode1));
                Assert.NotNull(Map.AdvChest);
                Assert.NotNull(Map.DailyChest);
                // No house has been won yet, so the last opened id is 0 and spells are hidden.
                Assert.Equal(0, Map.GetLastOpenedHouseId());
                Assert.False(Map.CanShowSpells());
                Assert.True(Map.IsPlayableEpisode(1));
                Assert.False(Map.IsPlayableEpisode(2));

                WinAndClean(1);
                Assert.True(Map.CanShowSpells());
                Assert.Equal(1, Map.GetLastOpenedHouseId());
                Assert.Equal(new[] {1}, Map.GetOpenedHouseIds());
                Assert.False(Map.IsSpellUnlocked(SpellCategory.Wall));
                // SaveAll runs before Restart so the restarted game rebuilds the map from this
                // save; house 1 keeps the 100 points of its win.
                Game.SaveManager.SaveAll();

                game.Restart();
                Assert.Equal(HouseStatus.Opened, House(1).Status);
                Assert.Equal(HouseStatus.Current, House(2).Status);
                Assert.Equal(100, House(1).Points);
            }
        }

        [Fact]
        public void LevelResultIsRecorded_WinOpensTheNextHouseAfterCleaning_LossIsCounted()
        {
            // Follows house 2 through a win that carries a consumable, a loss, and a cheated win.
            using (new TestGame())
            {
                WinAndClean(1);
                var score = Game.Player.TotalScore;
                // The consumable placed on house 2 moves to the player on the win, and the house's
                // slot goes back to None.
                House(2).SetConsumable(InteractionObjectConsumable.ElixirFarmEpisode1);
                Win(2, 150);
                Assert.Equal(2, Game.SaveManager.MapSaveController.MapData.LastPlayedLevelId);
                Assert.Equal(2, Game.SaveManager.MapSaveController.MapData.LevelFinishedCount);
                // The 150 points of the win are added to the player's total score.
                Assert.Equal(score + 150, Game.Player.TotalScore);
                Assert.Equal(1, Game.Player.GetRepairConsumableCount(InteractionObjectConsumable.ElixirFarmEpisode1));
                Assert.Equal(InteractionObjectConsumable.None, House(2).Consumable);
                Assert.Equal(HouseStatus.Cleaning, House(2).Status);
                // A won house waits in Cleaning, and the next house stays BlockedByCleaning until
                // the clean.
                Assert.Equal(HouseStatus.BlockedByCleaning, House(3).Status);

                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new LevelLostMessage(2));
                Engine.Run(3);
                Assert.Equal(1, House(2).TimesLost);

                Win(2, 50, cheat: true);
                // The cheated win leaves SessionLastWinHouseId at 0, yet it opens house 2 and
                // makes house 3 Current without a clean.
                Assert.Equal(0, Game.SaveManager.MapSaveController.SessionLastWinHouseId);
                Assert.Equal(HouseStatus.Opened, House(2).Status);
                Assert.Equal(HouseStatus.Current, House(3).Status);
            }
        }

        [Fact]
        public void HouseStatusRules_BlockerBuildingsHoldTheirHousesUntilTheyWork()
        {
            // Episode blockers and level blockers hold the next house in
            // BlockedByInteractionObject until the building is set working.
            using (new TestGame())
            {
                WinAndClean(1, 2, 3);
                Assert.Equal(HouseStatus.Current, House(4).Status);
                // House 4 carries the boss on its current level; once it is won, the boss check is
                // false.
                Assert.True(House(4).HasBossOnCurrentLevel());
                WinAndClean(4);
                Assert.False(House(4).HasBossOnCurrentLevel());
                Assert.Equal(HouseStatus.BlockedByInteractionObject, House(5).Status);
                Assert.False(Map.IsPlayableEpisode(2));

                var blocker = Building<EpisodeBlockerObject>(InteractionObjectAlias.EpisodeBlockerEpisode1);
                Assert.True(blocker.IsDamaged()); // its quest waited for house 4
                blocker.SetWorking();
                Engine.Run(3);
                Assert.Equal(HouseStatus.Current, House(5).Status);
                Assert.True(Map.IsPlayableEpisode(2));

                var wall = Building<LevelBlockerObject>(InteractionObjectAlias.LevelBlocker1Episode2);
                Assert.True(wall.IsDamaged()); // its quest started on house 4 and put the consumable on house 5
                // The consumable for the level blocker sits on house 5, so winning house 5 gives
                // the player one.
                Assert.Equal(InteractionObjectConsumable.LevelBlockerEpisode2, House(5).Consumable);
                WinAndClean(5, 6);
                Assert.Equal(1, Game.Player.GetRepairConsumableCount(InteractionObjectConsumable.LevelBlockerEpisode2));
                // Holding the consumable is not enough: house 7 stays blocked until the wall
                // itself is working.
                Assert.Equal(HouseStatus.BlockedByInteractionObject, House(7).Status);
                wall.SetWorking();
                Engine.Run(3);
                Assert.Equal(HouseStatus.Current, House(7).Status);
            }
        }

        [Fact]
        public void WonHouseIsUpgradedFromItsStartModal_FreeInTheResourceLimitTutorial_ThenForItsPrice_WithEnergyCostResourceRateAndStars()
        {
            // Before the map loads: house 1 is won, cleaned and won again, and the resource info
            // card counts as seen.
            using (OnMap(1, () => { WinAndClean(1); Win(1); Game.Player.AddShowedInfoCard(new Welvalin.Arkanoid.InfoCard.ResourceInfo()); }))
            {
                var house = House(1);
                // Each star fills by points: 50 half-fills the first star, and 150 fills the first
                // and half of the second.
                Assert.Equal(new[] {0.5f, 0f, 0f}, house.StarFillAmountByPoints(50));
                Assert.Equal(new[] {1f, 0.5f, 0f}, house.StarFillAmountByPoints(150));
                Assert.Equal(0.5f, house.GetLevelResourcesRate());
                Assert.Equal(5, house.GetLevelResources().Elixir);
                // Signing in to game services is accepted and the achievements UI is opened, then
                // the test waits until the request manager reports authentication, so the
                // upgrade's achievement progress is recorded below.
                NPBinding.GameServices.LocalUser.SignInAccepted = true;
                Welvalin.App.Achievments.AchievmentsManager.Instance.ShowAchievmentsUi();
                Assert.True(Engine.RunUntil(() => Welvalin.App.Server.Managers.RequestsManager.Instance.IsAuthenticatedToSocialPlatform, 90));
                var tutorial = MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.ResourceLimit);
                tutorial.IsComplete = false; // OnMap closed it
                // Adding 5 minus the current wood leaves exactly 5 wood.
                Game.Player.AddResources(ResourceType.Wood, 5 - Game.Player.Wood);

                EpisodeScene.Controller.SelectLevel(house); // the start modal's slider starts the tutorial: dialog 25
                Run(30);
                TutorialTests.PlayDialog();
                var start = EpisodeScene.Panel<StartLevelModal>();
                // Play is locked while the tutorial leads the player to the upgrade.
                Assert.False(start.PlayButton.interactable);
                start.UpgradeButton.onClick.Invoke(); // where the finger points
                Run(10);
                var upgrade = EpisodeScene.Panel<UpgradeHouseModal>();
                Assert.True(upgrade.UpgradeButton.interactable);
                upgrade.UpgradeButton.onClick.Invoke();
                TutorialTests.PlayDialog(); // dialog 28
                Run(10);
                Assert.True(tutorial.IsComplete);
                Assert.Equal(2, house.Level);
                // The tutorial upgrade is free: wood is still 5, and the house reaches level 2
                // with resource rate 1.
                Assert.Equal(5, Game.Player.Wood);
                Assert.Equal(1f, house.GetLevelResourcesRate());
                Assert.Equal(100, NPBinding.GameServices.Progress["ELVEVIO_R_UPGR_1_ACHIEVEMENT_ID"]);

                upgrade = OpenUpgrade(house);
                // The upgrade button is disabled because 5 wood is short of the 20 needed.
                Assert.False(upgrade.UpgradeButton.interactable); // 20 wood for the next level
                upgrade.CloseButton.onClick.Invoke();
                Run(10);
                // 5 + 15 = 20 wood, exactly the price, so after the upgrade wood is 0 and the
                // house is level 3.
                Game.Player.AddResources(ResourceType.Wood, 15);
                OpenUpgrade(house).UpgradeButton.onClick.Invoke();
                Run(5);
                Assert.Equal(3, house.Level);
                Assert.Equal(0, Game.Player.Wood);
                EpisodeScene.Controller.SelectLevel(house);
                Run(30);
                Assert.False(EpisodeScene.Panel<StartLevelModal>().UpgradeButton.gameObject.activeSelf); // the last level
                // House 1 costs 1 energy; placing the market consumable on it raises the cost to
                // 3; house 5 costs 2.
                Assert.Equal(1, house.GetEnergyCost());
                house.SetConsumable(InteractionObjectConsumable.MarketPlaceEpisode1);
                Assert.Equal(3, house.GetEnergyCost());
                Assert.Equal(2, House(5).GetEnergyCost());
            }
        }

        /// <summary>The house opened from the map, the upgrade button on its start modal tapped: the upgrade modal.</summary>
        static UpgradeHouseModal OpenUpgrade(HouseModel house)
        {
            // Thirty frames let the start modal open and ten more let the upgrade modal open.
            // TestGame.Errors becomes the failure message if the modal is not shown.
            EpisodeScene.Controller.SelectLevel(house);
            Run(30);
            var start = EpisodeScene.Panel<StartLevelModal>();
            Assert.True(start.UpgradeButton.gameObject.activeSelf);
            start.UpgradeButton.onClick.Invoke();
            Run(10);
            var upgrade = EpisodeScene.Panel<UpgradeHouseModal>();
            Assert.True(Shown(upgrade), TestGame.Errors);
            return upgrade;
        }
    
        // ---- what starts in the episode scene ----

        [Fact]
        public void SelectedHouseStartsItsLevel_TooLittleEnergyOpensTheNoEnergyModal()
        {
            // Houses are reached by a real Lean Touch tap on the level controller's screen
            // position, and by SelectLevel.
            using (OnMap())
            {
                // LevelControllers[2] is a closed house here, so the tap brings up the closed
                // house popup with its text key, not a start modal.
                Lean.Touch.LeanTouch.Tap(Camera.main.WorldToScreenPoint(EpisodeScene.Controller.LevelControllers[2].transform.position));
                Run(30);
                var popup = EpisodeScene.Find<Welvalin.UI.DummyPopUpPanel>();
                Assert.True(Shown(popup), TestGame.Errors);
                Assert.Contains(popup.GetComponentsInChildren<TMPro.TextMeshProUGUI>(), text => text.text == "Main/popup_closed_house");
                var energy = Game.Player.GetEnergyCount();
                EpisodeScene.Controller.SelectLevel(House(1));
                Run(30);
                var modal = EpisodeScene.Panel<StartLevelModal>();
                Assert.True(Shown(modal));
                modal.PlayButton.onClick.Invoke();
                Run(30);
                // Starting house 1 spends 1 energy and moves to the level flow, where the active
                // scene is Empty and the current level id is 1.
                Assert.Equal(energy - 1, Game.Player.GetEnergyCount());
                Assert.Equal("Empty", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal(1, Game.SceneManager.CurrentLevelId);
            }

            // A second game starts with all energy spent before the map loads, so Play opens the
            // no-energy modal and the scene stays Episode1.
            using (OnMap(1, () => Game.Player.DecreaseEnergyCount(Game.Player.GetEnergyCount())))
            {
                EpisodeScene.Controller.SelectLevel(House(1));
                Run(30);
                EpisodeScene.Panel<StartLevelModal>().PlayButton.onClick.Invoke();
                Run(30);
                Assert.True(Shown(EpisodeScene.Panel<NoEnergyToStartModal>()));
                Assert.Equal("Episode1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void CleaningAWonHouseTakesItsPriceAndOpensTheNextHouse()
        {
            // House 1 is won and cleaned and house 2 won before the map loads, so house 2 waits in
            // Cleaning.
            using (OnMap(1, () => { WinAndClean(1); Win(2); }))
            {
                var elixir = Game.Player.Elixir;
                var level = EpisodeScene.Controller.LevelControllers[2];
                level.OpenCleaningLevelModal();
                Run(10);
                var modal = EpisodeScene.Panel<CleanLevelModal>();
                Assert.True(Shown(modal), TestGame.Errors);
                Tap(modal, "_cleanButton");
                // 200 frames cover the clean and the camera's move; the clean costs 20 elixir.
                Run(200);
                Assert.Equal(elixir - 20, Game.Player.Elixir);
                Assert.Equal(HouseStatus.Opened, House(2).Status);
                Assert.Equal(HouseStatus.Current, House(3).Status);
                Assert.False(Welvalin.App.TouchInputSwitcher.IsDisabled(), TestGame.Errors); // after the clean and the camera's move to house 3
            }
        }

        [Fact]
        public void HouseLostThreeTimesOffersItsSkip_AVideoCountsItWon_PlayOpensTheStartModal()
        {
            // Three losses on house 2 are recorded before the map loads.
            using (OnMap(1, () => { WinAndClean(1); for (var i = 0; i < 3; i++) House(2).OnLevelLost(); }))
            {
                EpisodeScene.Controller.SelectLevel(House(2));
                Run(30);
                // After three losses, selecting the house opens the too difficult popup instead of
                // the start modal; its play button still leads to the start modal.
                var popup = EpisodeScene.Panel<TooDifficultPopup>();
                Assert.True(Shown(popup), TestGame.Errors);
                Tap(popup, "_playButton");
                Run(10);
                Assert.True(Shown(EpisodeScene.Panel<StartLevelModal>()));
                EpisodeScene.Panel<StartLevelModal>().CloseButton.onClick.Invoke();
                Run(10);

                EpisodeScene.Controller.SelectLevel(House(2));
                Run(30);
                // Marking a rewarded video as loaded lets the skip button show the ad.
                AppodealAds.Unity.Api.Appodeal.LoadedAdTypes = AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO;
                var map = EpisodeScene.Controller;
                Tap(popup, "_skipButton");
                // The skip reloads the map, seen as a new scene controller, instead of a level.
                Assert.True(Engine.RunUntil(() => EpisodeScene.Controller != null && EpisodeScene.Controller != map, 600)); // the map again, as after a win
                Run(5);
                Assert.Equal("LEVEL_SKIP_REWARD", AppodealAds.Unity.Api.Appodeal.Shown.Single().placement);
                // The skip counts as a win with 0 points: level 1, one completion, and the house
                // in Cleaning like any won house.
                Assert.Equal((1, 1, 0), (House(2).Level, House(2).TimesCompleted, House(2).Points));
                Assert.Equal(HouseStatus.Cleaning, House(2).Status);

                EpisodeScene.Controller.LevelControllers[2].OpenCleaningLevelModal();
                Run(10);
                Tap(EpisodeScene.Panel<CleanLevelModal>(), "_cleanButton");
                Run(200);
                Assert.Equal(HouseStatus.Current, House(3).Status);
                // Cleaning the skipped house makes house 3 Current and leaves touch input on.
                Assert.False(Welvalin.App.TouchInputSwitcher.IsDisabled(), TestGame.Errors);
            }
        }

        [Fact]
        public void EnergyIsRecoveredOfflineAndLive_AndRefilledForCoins()
        {
            // Energy comes back one unit per 1800 seconds of StartedAt, both across a restart and
            // while the map runs. It can also be bought for coins, and recovery stops when its
            // views are destroyed.
            using (var game = OnMap())
            {
                var max = Map.SettingsController.EnergyRecoverySettings.MaxAmount;
                Game.Player.DecreaseEnergyCount(3);
                // Three units spent and StartedAt moved 3610 seconds back: two whole periods pass,
                // so after the restart energy is max - 1 with 10 seconds carried.
                Game.Player.EnergySave.StartedAt -= 2 * 1800 + 10;
                Game.SaveManager.SaveAll();
                game.Restart();
                EpisodeScene.Install();
                Game.SceneManager.LoadEpisode(1);
                Engine.RunUntil(() => EpisodeScene.Controller != null, 600);
                Assert.Equal(max - 1, Game.Player.GetEnergyCount());
                // Another 1800 seconds completes the last unit; at full energy StartedAt is reset
                // to 0.
                Game.Player.EnergySave.StartedAt -= 1800;
                Run(3);
                Assert.Equal(max, Game.Player.GetEnergyCount());
                Assert.Equal(0, Game.Player.EnergySave.StartedAt);

                Game.Player.DecreaseEnergyCount(2);
                Game.Player.AddResources(ResourceType.Coin, 1000);
                var coins = Game.Player.Coin;
                NoEnergyToStartModal.Show(EpisodeScene.Find<EnergyRecoveryController>().EnergySlotModel);
                Run(5);
                Tap(EpisodeScene.Panel<NoEnergyToStartModal>(), "_buyEnergyWithCoins");
                Assert.Equal(max, Game.Player.GetEnergyCount());
                // Refilling two missing units costs what SecondsToCoins gives for 3600 seconds.
                Assert.Equal(coins - Game.Player.SecondsToCoins(2 * 1800), Game.Player.Coin);

                MonoSingleton<CheatManager>.Instance.ResetEnergy();
                Run(1);
                // After the cheat reset, 1810 seconds give one unit, and the spare 10 seconds stay
                // counted in StartedAt.
                Game.Player.EnergySave.StartedAt -= 1800 + 10;
                Run(3);
                Assert.Equal(1, Game.Player.GetEnergyCount());
                Assert.True(Game.CurrentUnixTimestamp() - Game.Player.EnergySave.StartedAt >= 10);

                // Destroying the recovery controller and its slot view must remove every handler
                // they put on OnEnergySpeedUp.
                Object.Destroy(EpisodeScene.Find<EnergyRecoveryController>().gameObject);
                Run(1);
                Object.Destroy(EpisodeScene.Find<EnergyRecoverySlotView>().gameObject);
                Run(1);
                Assert.True(Game.Player.OnEnergySpeedUp.IsEmpty());
            }
        }

        [Fact]
        public void RewardedVideoGivesTheEnergyToStartTheHouse_OnlyWhenTheVideoIsReady()
        {
            // With no energy, the video on the no-energy modal is locked until a rewarded video is
            // loaded; a tap while locked changes nothing.
            using (OnMap(1, () => Game.Player.DecreaseEnergyCount(Game.Player.GetEnergyCount())))
            {
                EpisodeScene.Controller.SelectLevel(House(1));
                Run(30);
                EpisodeScene.Panel<StartLevelModal>().PlayButton.onClick.Invoke();
                Run(30);
                var video = (Button)Reflect.Get(Reflect.Get(EpisodeScene.Panel<NoEnergyToStartModal>(), "_advButton"), "_watchAndGetRewardButton");
                Assert.False(video.interactable);
                video.onClick.Invoke();
                Run(100);
                Assert.Equal(0, Game.Player.GetEnergyCount());
                Assert.Equal("Episode1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

                AppodealAds.Unity.Api.Appodeal.LoadedAdTypes = AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO;
                video.onClick.Invoke();
                Run(100);
                // The video shown is placed as ENERGY_REWARD; its energy is spent at once on
                // starting house 1, so energy is 0 again in the Empty scene.
                Assert.Equal("ENERGY_REWARD", AppodealAds.Unity.Api.Appodeal.Shown.Single().placement);
                Assert.Equal("Empty", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal(1, Game.SceneManager.CurrentLevelId);
                Assert.Equal(0, Game.Player.GetEnergyCount());
            }
        }

        [Fact]
        public void RepairTakesThePrice_ShortOfResourcesOrConsumableShowsFind()
        {
            // Before the map loads, houses 1 to 4 are won and cleaned and the dialog that follows
            // is played.
            using (OnMap(1, () => { WinAndClean(1, 2, 3, 4); TutorialTests.PlayDialog(); }))
            {
                var blocker = Building<EpisodeBlockerObject>(InteractionObjectAlias.EpisodeBlockerEpisode1);
                var modal = EpisodeScene.Panel<RepairInteractionObjectModal>();
                Game.Player.TakeResources(new Welvalin.Shared.Scripts.Settings.PriceItem {Resource = ResourceType.Elixir, Count = Game.Player.Elixir});
                RepairInteractionObjectModal.Show(blocker);
                Run(5);
                // With elixir at 0 the repair modal offers the find button instead of building.
                Assert.True(((Component)Reflect.Get(modal, "_findButton")).gameObject.activeSelf);
                modal.Close(false);
                Run(5);

                Game.Player.AddResources(ResourceType.Elixir, 50);
                Game.Player.AddResources(ResourceType.Wood, 50);
                var wood = Game.Player.Wood;
                RepairInteractionObjectModal.Show(blocker);
                Run(5);
                modal.BuildButton.onClick.Invoke();
                Run(10);
                Assert.True(blocker.IsWorking());
                // Building the blocker takes 50 wood and makes house 5 Current.
                Assert.Equal(wood - 50, Game.Player.Wood);
                Assert.Equal(HouseStatus.Current, House(5).Status);

                WinAndClean(5, 6);
                var decoration = Building<DecorationObject>(InteractionObjectAlias.DecorationBuildingEpisode2);
                Assert.True(decoration.IsDamaged()); // its quest started on house 6; its consumable waits on house 7, behind the level blocker
                Run(700);
                RepairInteractionObjectModal.Show(decoration);
                Run(5);
                // The build button's parent is hidden while the decoration's consumable is short.
                Assert.False(modal.BuildButton.transform.parent.gameObject.activeInHierarchy); // a consumable is short
                var find = (InteractionObjectFindButton)Reflect.Get(modal, "_findButton");
                Assert.True(find.gameObject.activeInHierarchy);
                var energy = Game.Player.GetEnergyCount();
                ((Button)Reflect.Get(find, "_button")).onClick.Invoke();
                Run(30);
                Assert.True(Game.SceneManager.IsInArcanoid);
                Assert.Equal(Map.GetLastOpenedHouseId(), Game.SceneManager.CurrentLevelId);
                Assert.Equal(energy - House(Game.SceneManager.CurrentLevelId).GetEnergyCost(), Game.Player.GetEnergyCount());

            }
        }

        [Fact]
        public void MarketExchangeTakesFrom_PaysToAfterItsTime_OneAtATime_AndUpgrades()
        {
            // Houses 1 to 3 are won and cleaned before the map loads, which leaves the market
            // damaged.
            using (OnMap(1, () => WinAndClean(1, 2, 3)))
            {
                var market = Building<MarketPlaceObject>(InteractionObjectAlias.MarketPlaceEpisode1);
                Assert.True(market.IsDamaged()); // its quest stands in the panel once house 3 is won
                MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.EnoughConsumableToBuildMarketTutorial).IsComplete = false; // OnMap closed it
                Game.Player.AddResources(ResourceType.Elixir, 30);
                Game.Player.AddResources(ResourceType.Wood, 30);
                // The tutorial points at the build button through the mask panel's target button,
                // tapped below before the build itself.
                Win(4); // the quest's house brings the market's consumable: the tutorial leads to the repair modal's build button
                TutorialTests.PlayDialog();
                Run(100);
                Tap(Welvalin.UI.MaskPanel.Instance, "_targetButton");
                EpisodeScene.Panel<RepairInteractionObjectModal>().BuildButton.onClick.Invoke();
                Run(100);
                Assert.True(market.IsWorking());
                Assert.Equal(0, Game.Player.GetRepairConsumableCount(InteractionObjectConsumable.MarketPlaceEpisode1));
                TutorialTests.PlayDialog();
                var exchange = Map.MarketExchangePositionManager;
                var wood = Game.Player.Wood;
                var elixir = Game.Player.Elixir;
                Object.FindObjectsOfType<Welvalin.Tutorial.Interactable.InterpretableObjectBase>().Single(o => o.Id == 10) // the finger on the first position
                    .GetComponentInChildren<MarketPlacePositionItem>(true).ConfirmButton.onClick.Invoke();
                TutorialTests.PlayDialog();
                // The asserts show this position takes 10 wood at once and leaves elixir as it is
                // until the exchange is collected.
                exchange.StartExchange("elixir_to_wood");
                Assert.Equal(wood - 10, Game.Player.Wood);
                Assert.Equal(elixir, Game.Player.Elixir);
                Assert.Equal(MarketPlaceExchangeStatus.Exchanging, exchange.GetStatus());
                // Moving the start time 60 seconds back finishes the exchange, and collecting pays
                // 5 elixir.
                exchange.ExchangeStartedTime -= 60;
                Assert.True(exchange.IsExchangingFinished());
                Run(2);
                Tap(EpisodeScene.Find<MarketPlaceExchangeTimeIcon>(), "_exchangeFinishedButton");
                Assert.Equal(elixir + 5, Game.Player.Elixir);
                Assert.False(exchange.IsExchanging());

                // The upgrade runs through the private UpgradeButtonPressed; it raises the market
                // to level 1 and adds the wood_to_elixir_2 position.
                Game.Player.AddResources(ResourceType.Wood, 50);
                var modal = EpisodeScene.Panel<MarketPlaceObjectModal>();
                modal.Init(market);
                Shared.Scripts.Panels.PanelsManager.Instance.ShowPanel(modal);
                Run(5);
                Reflect.Call(modal, "UpgradeButtonPressed");
                Assert.Equal(1, market.Level);
                Assert.Contains(exchange.GetAllMarketPlacePositions(), p => p.Name == "wood_to_elixir_2");
            }
        }

        [Fact]
        public void FarmAccruesPerMinuteUpToItsCapacity_AndATapCollects()
        {
            // The farm is damaged and then set working, which starts a fresh farming time, so
            // nothing is generated yet.
            using (OnMap())
            {
                var farm = Building<FarmObject>(InteractionObjectAlias.ElixirFarmEpisode1);
                farm.SetDamaged();
                farm.SetWorking();
                Run(3);
                Assert.Equal(0, farm.GetGeneratedResourcesCount());
                // 10 minutes back gives 10 units, one per minute; a further day back would give
                // far more, but the count stops at the capacity of 50.
                farm.LastFarmTime -= 10 * 60;
                Assert.Equal(10, farm.GetGeneratedResourcesCount());
                farm.LastFarmTime -= 24 * 60 * 60;
                Assert.Equal(50, farm.GetGeneratedResourcesCount());
                Assert.True(farm.IsFull());

                var elixir = Game.Player.Elixir;
                var controller = (FarmController)Map.FindInteractionObjectBaseControllerByAlias(InteractionObjectAlias.ElixirFarmEpisode1);
                // A working tap collects all 50 into elixir, resets the generated count and adds
                // 50 to FarmedCount.
                controller.OnWorkingTap();
                Assert.Equal(elixir + 50, Game.Player.Elixir);
                Assert.Equal(0, farm.GetGeneratedResourcesCount());
                Assert.Equal(50, farm.FarmedCount);
            }
        }
    
        [Fact]
        public void ObeliskSellsFireBallsForCoins()
        {
            // Houses 1 to 4 are won and cleaned first. The test repairs the blocker, wins house 5,
            // then moves to episode 2 to repair the obelisk and buy fire balls with coins.
            using (OnMap(1, () => { WinAndClean(1, 2, 3, 4); TutorialTests.PlayDialog(); }))
            {
                Game.Player.AddResources(ResourceType.Elixir, 50);
                Game.Player.AddResources(ResourceType.Wood, 50);
                RepairInteractionObjectModal.Show(Building<EpisodeBlockerObject>(InteractionObjectAlias.EpisodeBlockerEpisode1)); // the bridge to house 5
                Run(5);
                EpisodeScene.Panel<RepairInteractionObjectModal>().BuildButton.onClick.Invoke();
                Run(10);
                Assert.Equal(HouseStatus.Current, House(5).Status);
                WinAndClean(5);
                // Episode 2 is loaded directly, and the test waits until the controller reports
                // episode id 2.
                Game.SceneManager.LoadEpisode(2);
                Assert.True(Engine.RunUntil(() => EpisodeScene.Controller?.EpisodeId == 2, 600));
                Run(5);
                TutorialTests.PlayDialog();
                var obelisk = Building<ObeliskObject>(InteractionObjectAlias.ObeliskEpisode2);
                Assert.True(obelisk.IsDamaged()); // its quest started on house 5 and put the consumable on house 6
                Assert.Equal(InteractionObjectConsumable.FireObeliskEpisode2, House(6).Consumable);
                // Winning house 6 hands over the obelisk's consumable, and 60 added elixir pays
                // the rest of the repair.
                Win(6);
                Game.Player.AddResources(ResourceType.Elixir, 60);
                RepairInteractionObjectModal.Show(obelisk);
                Run(5);
                EpisodeScene.Panel<RepairInteractionObjectModal>().BuildButton.onClick.Invoke();
                Run(10);
                Assert.True(obelisk.IsWorking());

                Game.Player.AddResources(ResourceType.Coin, 10);
                var fire = Game.Player.GetBallCount(Welvalin.Balls.Enums.BallCategory.Fire);
                BuyFireBuffModal.Show();
                Run(5);
                var modal = EpisodeScene.Panel<BuyFireBuffModal>();
                Assert.True(Shown(modal));
                ((Button[])Reflect.Get(modal, "_buyBallsWithCoins"))[0].onClick.Invoke();
                Run(5);
                // The first coin offer adds one fire ball, and the coin balance ends at 0.
                Assert.Equal(fire + 1, Game.Player.GetBallCount(Welvalin.Balls.Enums.BallCategory.Fire));
                Assert.Equal(0, Game.Player.Coin);
            }
        }

        [Fact]
        public void PortalWorksOnceItsConditionsHold_AndTheWorldsModalTravels()
        {
            // The portal is in state 1 and not working until the episode blocker is repaired; it
            // then switches to state 2 and works.
            using (OnMap(1, () => { WinAndClean(1, 2, 3, 4); TutorialTests.PlayDialog(); }))
            {
                var portal = EpisodeScene.Find<Welvalin.Map.InteractionObjects.Models.Portal.PortalModel>();
                Assert.Equal(1, portal.State);
                Assert.False(portal.IsWorking());
                var blocker = Building<EpisodeBlockerObject>(InteractionObjectAlias.EpisodeBlockerEpisode1);
                Game.Player.AddResources(ResourceType.Elixir, 50);
                Game.Player.AddResources(ResourceType.Wood, 50);
                RepairInteractionObjectModal.Show(blocker);
                Run(5);
                EpisodeScene.Panel<RepairInteractionObjectModal>().BuildButton.onClick.Invoke();
                Run(10);
                Assert.Equal(2, portal.State);
                Assert.True(portal.IsWorking());
                // Touch input is turned off during the repair's effects; the wait lets it come
                // back before the worlds modal is used.
                Assert.True(Engine.RunUntil(() => !Welvalin.App.TouchInputSwitcher.IsDisabled(), 120));

                var worlds = Welvalin.Map.InteractionObjects.UI.Worlds.WorldsModal.Show();
                Run(5);
                var items = worlds.GetComponentsInChildren<Welvalin.Map.InteractionObjects.UI.Worlds.WorldsModalItem>(true);
                // The third world item is locked while episode 2 is unfinished; the second travels
                // to episode 2.
                Assert.False(((Button)Reflect.Get(items[2], "_button")).interactable);
                Tap(items[1], "_button");
                Engine.RunUntil(() => EpisodeScene.Controller != null && EpisodeScene.Controller.EpisodeId == 2, 600);
                Assert.Equal("Episode2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                // A single EpisodeSceneController means the episode 1 scene was replaced, not kept
                // next to the new one.
                Assert.Single(UnityEngine.Object.FindObjectsOfType<EpisodeSceneController>());
                Assert.Equal(2, Game.SceneManager.CurrentEpisodeId);

                // episode 3 opens once episode 2's houses, its boss last, are won and cleaned
                WinAndClean(5, 6, 7, 8);
                // Winning and cleaning houses 5 to 8 unlocks the third world item, which loads
                // episode 3.
                Tap(Welvalin.Map.InteractionObjects.UI.Worlds.WorldsModal.Show().GetComponentsInChildren<Welvalin.Map.InteractionObjects.UI.Worlds.WorldsModalItem>(true)[2], "_button");
                Assert.True(Engine.RunUntil(() => EpisodeScene.Controller != null && EpisodeScene.Controller.EpisodeId == 3, 600), TestGame.Errors);
                Assert.Equal(3, Game.SceneManager.CurrentEpisodeId);
            }
        }

        [Fact]
        public void AdvChestWaitsForItsTimer_DailyChestRewardStepsFollowLevelsFinished()
        {
            // Houses 1 to 3 are won and cleaned before the map loads.
            using (OnMap(1, () => WinAndClean(1, 2, 3)))
            {
                var adv = Map.AdvChest;
                Assert.True(adv.IsReadyToOpen());
                // The ad chest gives 20 elixir now; after collection it waits 240 minutes, with
                // one second allowed for the clock moving during the test.
                Assert.Equal(20, adv.GetRewardItems()[0].Count);
                var elixir = Game.Player.Elixir;
                adv.CollectReward();
                Assert.Equal(elixir + 20, Game.Player.Elixir);
                Assert.False(adv.IsReadyToOpen());
                Assert.InRange(adv.SecondsToChestReady(), 240 * 60 - 1, 240 * 60);
                adv.MakeReadyToOpen();
                Assert.True(adv.IsReadyToOpen());
                WinAndClean(4, 5);
                TutorialTests.PlayDialog();
                // After houses 4 and 5 the ad chest's reward rises to 40.
                Assert.Equal(40, adv.GetRewardItems()[0].Count);

                var daily = Map.DailyChest;
                Assert.True(daily.IsReadyToOpen());
                Assert.Equal(0, daily.CurrentRewardId);
                elixir = Game.Player.Elixir;
                // TryCollectReward only opens the chest popup; CollectReward pays 40 elixir and
                // moves CurrentRewardId from 0 to 1.
                daily.TryCollectReward();
                Run(10);
                var popup = EpisodeScene.Panel<Welvalin.UI.ChestPopup>();
                Assert.True(Shown(popup));
                Assert.Equal(40, daily.GetRewardItems()[0].Count);
                daily.CollectReward();
                Assert.Equal(1, daily.CurrentRewardId);
                Assert.Equal(elixir + 40, Game.Player.Elixir);
                Assert.False(daily.IsReadyToOpen());
            }
        }

        /// <summary>The full-screen chest: its chest clip ends, (the reward is doubled by a video,) Take is tapped, its close clip ends.</summary>
        static void TakeChest(bool doubledByVideo = false)
        {
            // The single chest animator under the take panel drives the clip events fired by hand.
            var take = EpisodeScene.Find<Welvalin.UI.GetShopItemPanel.TakeShopItemPanel>();
            var chest = take.GetComponentsInChildren<Welvalin.UI.GetShopItemPanel.ChestAnimatorController>().Single();
            chest.OnChestAnimationCompleted();
            if (doubledByVideo)
            {
                // When doubling, a rewarded video is marked loaded before its button is tapped, so
                // the video plays and the reward doubles before Take.
                AppodealAds.Unity.Api.Appodeal.LoadedAdTypes = AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO;
                ((Button)Reflect.Get(Reflect.Get(Reflect.Get(take, "_advButton"), "_advButtonContent"), "_watchAndGetRewardButton")).onClick.Invoke();
                Run(10);
            }
            Tap(take, "_takeButton");
            Run(30);
            chest.OnClose();
            Run(150);
        }

        [Fact]
        public void ChestRewardIsTakenThroughTheFullScreenPanel_AdChestNeedsAReadyVideo()
        {
            // House 8's level enter is recorded before the map loads; the ready daily chest then
            // opens full-screen when the episode loads.
            using (OnMap(1, () => { WinAndClean(1, 2, 3); House(8).OnLevelEnter(); }))
            {
                var daily = Map.DailyChest;
                var elixir = Game.Player.Elixir + daily.GetRewardItems()[0].Count;
                TakeChest(); // the ready daily chest opened full-screen on entering the episode
                Assert.Equal(elixir, Game.Player.Elixir);
                Assert.False(daily.IsReadyToOpen());

                daily.MakeReadyToOpen();
                // The doubled chest pays twice its first item's count.
                elixir = Game.Player.Elixir + 2 * daily.GetRewardItems()[0].Count;
                daily.TryCollectReward();
                Run(10);
                var popup = EpisodeScene.Panel<Welvalin.UI.ChestPopup>();
                Tap(popup, "_claimChestButton");
                TakeChest(doubledByVideo: true);
                Assert.Equal(elixir, Game.Player.Elixir);
                Assert.False(daily.IsReadyToOpen());

                elixir = Game.Player.Elixir;
                Tap(EpisodeScene.Find<ChestIcon>(), "_button");
                Run(10);
                Assert.True(Shown(popup));
                var video = (Button)Reflect.Get(Reflect.Get(Reflect.Get(popup, "_advButton"), "_advButtonContent"), "_watchAndGetRewardButton");
                // The ad chest's video button is locked with no video loaded; a tap leaves elixir
                // unchanged and the chest still ready.
                Assert.False(video.interactable);
                video.onClick.Invoke();
                Run(10);
                Assert.Equal(elixir, Game.Player.Elixir);
                Assert.True(Map.AdvChest.IsReadyToOpen());

                AppodealAds.Unity.Api.Appodeal.LoadedAdTypes = AppodealAds.Unity.Api.Appodeal.REWARDED_VIDEO;
                video.onClick.Invoke();
                Run(10);
                TakeChest();
                // With a loaded video the ad chest pays 20 elixir and restarts its 240 minute
                // timer; the popup closes and no errors are logged.
                Assert.Equal(elixir + 20, Game.Player.Elixir);
                Assert.InRange(Map.AdvChest.SecondsToChestReady(), 240 * 60 - 1, 240 * 60);
                Assert.False(Shown(popup));
                Assert.Equal("", TestGame.Errors);
            }
        }

        [Fact]
        public void TheRewardQueuedByTheLevelIsCreditedOnTheMap()
        {
            // wood is captured inside beforeLoad, before the queued reward of 30 wood is set, so
            // the check below measures only the credit given when the map loads.
            var wood = 0;
            using (OnMap(1, () =>
            {
                wood = Game.Player.Wood;
                Game.Player.SetNextReward(new Welvalin.Shared.Scripts.Save.JsonStructures.Player.RewardToTake
                {
                    LevelId = 1,
                    Rewards = new[] {new Welvalin.Shared.Scripts.Save.JsonStructures.Player.Reward {ResourceType = ResourceType.Wood, Value = 30}}
                });
            }))
            {
                // The queued reward is credited on entering the map and removed from the queue.
                Assert.Equal(wood + 30, Game.Player.Wood);
                Assert.Equal(0, Game.Player.RewardToTakeCount);
            }
        }
    }
}

/*
 * Drives the game's service layer through a running TestGame and checks what each service leaves
 * behind. The services covered are rewarded and interstitial ad limits, store purchases and
 * receipt checks, the timed offer, local notifications, cloud save, social sign-in with
 * achievements and leaderboard, sharing, the rate prompt, the Facebook link, cheats, time scale,
 * touch blocking and settings. Every test opens its game in a using block and moves it forward by
 * queuing messages on the shared MessagingSystem and stepping frames with Engine.Run or
 * Engine.RunUntil. It then reads player state, PlayerPrefs keys and the calls recorded by the SDK
 * classes. Private members are reached by name through Reflect, so renaming one breaks these tests
 * at run time, not at compile time.
 */
using System;
using System.Linq;
using System.Reflection;
using AppodealAds.Unity.Api;
using Assets.SimpleAndroidNotifications;
using Lean.Touch;
using PaperPlaneTools;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Welvalin.App;
using Welvalin.App.Achievments;
using Welvalin.App.Advertising;
using Welvalin.App.Advertising.Interfaces;
using Welvalin.App.Cheats;
using Welvalin.App.DebugInfo;
using Welvalin.App.NativeSharing;
using Welvalin.App.NativeSharing.Messages;
using Welvalin.App.Notifications.Local;
using Welvalin.App.Notifications.Local.Enums;
using Welvalin.App.Server.Managers;
using Welvalin.Assets.Scripts.UI.Languages;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.EventSystem.Messages.Levels;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Managers;
using Welvalin.Music;
using Welvalin.Purchasing;
using Welvalin.Purchasing.Offers;
using Welvalin.Purchasing.Validators;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Welvalin.UI;
using Welvalin.UI.Facebook;
using Welvalin.UI.GetShopItemPanel;
using Welvalin.UI.Languages;
using Welvalin.UI.Settings;
using Welvalin.UI.Shop;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// The singleton is looked up again on every access, so after game.Restart this reaches the
        /// current bus rather than one captured earlier.
        /// </summary>
        static MessagingSystem Bus => MonoSingleton<MessagingSystem>.Instance;

        /// <summary>The game started as the start program does, past the first tutorial block, on episode 1.</summary>
        static TestGame OnMap()
        {
            // The caller owns the returned game and must dispose it; every caller here does so
            // with a using block.
            var game = new TestGame();
            MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).IsComplete = true;
            EpisodeScene.Install();
            Game.SceneManager.LoadEpisode(1);
            // The Assert fails the test if the episode's PanelsManager has not appeared within 600
            // frames.
            Assert.True(Engine.RunUntil(() => EpisodeScene.Find<global::Shared.Scripts.Panels.PanelsManager>() != null, 600));
            Engine.Run(5);
            return game;
        }

        /// <summary>
        /// Each id is handled in turn: the completion message with value 100 is queued, three
        /// frames let the bus deliver it, then the house is cleaned and the map statuses are
        /// recalculated before the next id. An empty call does nothing.
        /// </summary>
        static void WinAndClean(params int[] houseIds)
        {
            foreach (var id in houseIds)
            {
                Bus.EnqueueMessage(new LevelCompleteMessage(id, 100));
                Engine.Run(3);
                Game.MapManager.GetHouseById(id).Clean();
                Game.MapManager.RecalculateHouseStatuses();
            }
        }

        /// <summary>
        /// The object is inactive while the component is added and its private fields are injected
        /// by name, so Unity defers Awake and OnEnable until SetActive(true) and they run with the
        /// fields already set. For example, Make&lt;LanguageFlagButton&gt;("de", ("_languageCode",
        /// "de")) has its code in place when it first wakes.
        /// </summary>
        static T Make<T>(string name, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            foreach (var field in fields) Reflect.Set(component, field.field, field.value);
            go.SetActive(true);
            return component;
        }

        /// <summary>
        /// Reads a private Button field by name and invokes its onClick directly, so no pointer
        /// event or raycast is involved; the cast fails if the field holds anything but a Button.
        /// </summary>
        static void Click(Component owner, string button) => ((Button)Reflect.Get(owner, button)).onClick.Invoke();

        // ---- rewarded ads and the interstitial gate ----

        [Fact]
        public void RewardedVideoIsShownOnlyWhenLoaded_CountsAgainstItsPlacementLimits()
        {
            using (OnMap())
            {
                var ads = Game.AdvertisingManager;
                var rewards = 0;
                var after = 0;
                Action show = () => ads.ShowVideoOnEpisode(new AdvCallbacks {OnSuccessShowed = () => rewards++, AfterShowAdv = () => after++}, EpisodeAdvPlacement.AdvChest);

                // No ad type is marked loaded yet, so this show must run neither callback.
                show();
                Engine.Run(5);
                Assert.Equal(0, rewards + after);

                // The limit is checked before each of three views and must still be open each
                // time; the third view is the one that reaches it.
                for (var i = 0; i < 3; i++)
                {
                    Assert.False(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.AdvChest));
                    Appodeal.LoadedAdTypes = Appodeal.REWARDED_VIDEO;
                    show();
                    Engine.Run(5);
                }

                // Both callbacks ran once per successful view, and the chest placement reached
                // Appodeal under the name "CHEST_REWARD".
                Assert.Equal(3, rewards);
                Assert.Equal(3, after);
                Assert.Equal("CHEST_REWARD", Appodeal.Shown.Last().placement);
                // After three views the chest placement is blocked for more than 86000 seconds,
                // while Marketplace keeps its own count. The stored history is a JSON array with
                // one entry per view.
                Assert.True(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.AdvChest));
                Assert.True(ads.GetTimeToNextFreeAdvOnEpisode(EpisodeAdvPlacement.AdvChest) > 86000);
                Assert.False(ads.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.Marketplace));
                Assert.Equal(3, new JSONObject(PlayerPrefs.GetString("AdvChestAdvStat")).list.Count);

                // Level spell ads follow a separate rule: one bombing view blocks further ones
                // until OnLevelEnter resets them.
                Assert.True(ads.CanViewVideoAdvOnLevel(SpellCategory.Bombing));
                Appodeal.LoadedAdTypes = Appodeal.REWARDED_VIDEO;
                ads.ShowVideoOnLevel(new AdvCallbacks(), AdvTypeOnLevel.SpellBombing);
                Engine.Run(5);
                Assert.False(ads.CanViewVideoAdvOnLevel(SpellCategory.Bombing));
                ads.OnLevelEnter();
                Assert.True(ads.CanViewVideoAdvOnLevel(SpellCategory.Bombing));
            }
        }

        [Fact]
        public void PlacementState_LimitWindowCooldownAndStoredHistory()
        {
            using (new TestGame())
            {
                // The numbers show the refresh period is in minutes. With a limit of 2 and a
                // period of 60, the second view blocks for 60 × 60 = 3600 seconds, less the moment
                // already passed.
                var now = Game.CurrentUnixTimestamp();
                var limited = new AdvPlacementState("LimitedAdvStat", true, 2, 60);
                limited.IncrementWatchStatistic();
                Assert.False(limited.IsVideoAdvLimitExceeded());
                limited.IncrementWatchStatistic();
                Assert.True(limited.IsVideoAdvLimitExceeded());
                Assert.InRange(limited.GetTimeToNextFreeAdv(), 3590, 3600);
                limited.ClearWatchStatistic();
                Assert.False(limited.IsVideoAdvLimitExceeded());
                // Clearing the statistic also removes its PlayerPrefs key, not only the in-memory
                // count.
                Assert.False(PlayerPrefs.HasKey("LimitedAdvStat"));

                // Views older than the refresh period drop out when the history is read back.
                PlayerPrefs.SetString("StoredAdvStat", $"[{now - 3700},{now - 100}]");
                // With a 60-minute window (3600 s), the view at now−3700 falls out and the one at
                // now−100 stays, so one of two allowed views is used.
                var stored = new AdvPlacementState("StoredAdvStat", true, 2, 60);
                stored.InitializeWatchStatistic();
                Assert.False(stored.IsVideoAdvLimitExceeded());
                stored.SetWatchStatisticToMaxLimit();
                Assert.True(stored.IsVideoAdvLimitExceeded());

                // A cooldown after the last view holds the placement even under its count limit.
                var cooling = new AdvPlacementState("CoolingAdvStat", true, 5, 1440, 5);
                cooling.IncrementWatchStatistic();
                Assert.True(cooling.IsVideoAdvLimitExceeded());
                Assert.InRange(cooling.GetTimeToNextFreeAdv(), 290, 300);
                // A view 301 seconds ago is just past the 300-second cooldown, so the reloaded
                // placement is free again.
                PlayerPrefs.SetString("CooledAdvStat", $"[{now - 301}]");
                var cooled = new AdvPlacementState("CooledAdvStat", true, 5, 1440, 5);
                cooled.InitializeWatchStatistic();
                Assert.False(cooled.IsVideoAdvLimitExceeded());
            }
        }

        [Fact]
        public void InterstitialGate_NeedsEnabledLevelAndRoomInItsLimit()
        {
            using (new TestGame())
            {
                var settings = new InterstitialAdvSettings {IsEnabled = true, AvailableCount = 1, RefreshPeriod = 1440, AvailableFromLevel = 1};
                var gate = new InterstitialAdvPlacementState("GateAdvStat", settings);
                // On a fresh game the gate is closed even though the settings are enabled; it
                // opens only after houses 1 and 2 are won and cleaned.
                Assert.False(gate.CanBeShowed());
                WinAndClean(1, 2);
                Assert.True(gate.CanBeShowed());
                // AvailableCount is 1, so one recorded view closes the gate.
                gate.IncrementWatchStatistic();
                Assert.False(gate.CanBeShowed());
                settings.IsEnabled = false;
                // A gate built from disabled settings is closed whatever its history.
                Assert.False(new InterstitialAdvPlacementState("OffAdvStat", settings).CanBeShowed());
                // Checks the game's own configuration, not the local settings object: the
                // GameWaked interstitial is enabled there.
                Assert.True(Game.AdvertisingManager.IsInterstitialEnabled(InterstitialType.GameWaked));
            }
        }

        // ---- shop and receipt validation ----

        [Fact]
        public void ShopSellsForCoins_StorePurchaseIsCreditedOnceOnlyWhenPaid()
        {
            using (OnMap())
            {
                var shop = Game.PurchaseManager;
                Assert.True(shop.IsPurchasingInitialized());
                var spells = new GameObject("Spells").AddComponent<ShopSpellsContent>();
                var spell = shop.SpellsItems.GetSpellData(SpellCategory.Bombing)[0];
                var notEnough = 0;
                Action onNotEnough = () => notEnough++;
                // OnSpellTap is private, so it is called by name with arguments in this order: the
                // shortfall callback, count, category, price and a final null. A fresh player
                // cannot afford the spell, so the callback fires once.
                Reflect.Call(spells, "OnSpellTap", onNotEnough, spell.Count, SpellCategory.Bombing, spell.Price, null);
                Assert.Equal(1, notEnough);

                var coins = shop.CoinsItems[0];
                var before = Game.Player.Coin;
                // Until UnityPurchasing.Paid is set, the purchase is recorded under the Apple
                // product id, but no coins are credited and the player is not marked as paying.
                shop.BuyPack(coins);
                Engine.Run(5);
                Assert.Contains(coins.AppleProductId, UnityPurchasing.Purchases);
                Assert.Equal(before, Game.Player.Coin);
                Assert.False(Game.Player.IsPaying);

                UnityPurchasing.Paid = true;
                shop.BuyPack(coins);
                Engine.Run(5);
                // Once paid, the pack adds 100 coins, marks the player as paying and shows the
                // TakeShopItemPanel.
                Assert.Equal(before + 100, Game.Player.Coin);
                Assert.True(Game.Player.IsPaying);
                Assert.True(EpisodeScene.Find<TakeShopItemPanel>().gameObject.activeInHierarchy);

                var bombs = Game.Player.GetSpellCount(SpellCategory.Bombing);
                // With the new coins the same tap now buys the spell. It adds spell.Count bombs
                // and takes spell.Price.Count coins, leaving before + 100 − price.
                Reflect.Call(spells, "OnSpellTap", onNotEnough, spell.Count, SpellCategory.Bombing, spell.Price, null);
                Assert.Equal(bombs + spell.Count, Game.Player.GetSpellCount(SpellCategory.Bombing));
                Assert.Equal(before + 100 - spell.Price.Count, Game.Player.Coin);
            }
        }

        [Fact]
        public void ReceiptValidation_RejectsMissingAndForgedReceipts()
        {
            using (OnMap())
            {
                var product = Game.PurchaseManager.StoreController.products.WithID(Game.PurchaseManager.CoinsItems[0].AppleProductId);
                // PurchaseEventArgs has only a non-public constructor, so it is built by
                // reflection around the product.
                var args = (PurchaseEventArgs)Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] {product}, null);
                var validated = 0;
                var validator = new GooglePlayPurchaseValidator();
                // The product has no receipt yet, so validation fails and the callback must not
                // run.
                Assert.False(validator.Validate(args, null, _ => validated++));

                // The receipt property has no public setter, so a forged Google Play receipt is
                // written by reflection. It must be rejected both by the validator and by
                // ProcessPurchase, which credits no coins.
                typeof(Product).GetProperty("receipt").SetValue(product, "{\"Store\":\"GooglePlay\",\"TransactionID\":\"GPA.forged\",\"Payload\":\"{}\"}");
                Assert.False(validator.Validate(args, null, _ => validated++));
                var coins = Game.Player.Coin;
                Game.PurchaseManager.ProcessPurchase(args);
                Engine.Run(3);
                Assert.Equal(coins, Game.Player.Coin);
                Assert.Equal(0, validated);

                UnityPurchasing.Paid = true;
                Game.PurchaseManager.BuyPack(product.definition.id);
                Engine.Run(5);
                // A real paid purchase gives the product a receipt that validates. If the callback
                // runs, its request must carry the product id as BundleId.
                Assert.True(validator.Validate(args, null, request => Assert.Equal(product.definition.id, request.BundleId)));
            }
        }

        [Fact]
        public void AppropriatePackIsTheFirstChestCoveringTheShortfall()
        {
            using (new TestGame())
            {
                var wood = Game.Player.Wood;
                // Shortfalls are measured against current holdings: wood_chest covers 90 missing
                // wood but not 140, which needs gold_chest.
                Assert.Equal("wood_chest", PurchaseManager.GetAppropriatePack(new[] {new PriceItem {Resource = ResourceType.Wood, Count = wood + 90}}).Name);
                Assert.Equal("gold_chest", PurchaseManager.GetAppropriatePack(new[] {new PriceItem {Resource = ResourceType.Wood, Count = wood + 140}}).Name);
                // This count is absolute, not added to current crystals, and still needs
                // gold_chest.
                Assert.Equal("gold_chest", PurchaseManager.GetAppropriatePack(new[] {new PriceItem {Resource = ResourceType.Crystal, Count = 50}}).Name);
                // Crystal short by 150 and coin short by 10 are both covered only by gold_chest.
                foreach (var (type, shortOf) in new[] {(ResourceType.Crystal, 150), (ResourceType.Coin, 10)})
                    Assert.Equal("gold_chest", PurchaseManager.GetAppropriatePack(new[] {new PriceItem {Resource = type, Count = Game.Player.GetResources(type) + shortOf}}).Name);
            }
        }

        // ---- offer ----

        [Fact]
        public void OfferStartsWhenHouse7IsCleaned_AndLastsItsWindow()
        {
            using (new TestGame())
            {
                var offers = MonoSingleton<PurchasingOffersManager>.Instance;
                Assert.Equal("Shop/offer1_name", PurchasingOffersManager.GetOfferPack().Name);
                // The offer's start time is stored as an int timestamp under the pack's name; it
                // is absent until the offer starts.
                Assert.False(PlayerPrefs.HasKey("Shop/offer1_name"));
                Assert.False(offers.NeedToShowIcon());

                // The episode must be opened first; then cleaning house 7 writes the start
                // timestamp, checked to be within 2 seconds of now.
                Bus.EnqueueMessage(new OpenEpisodeMessage(1));
                Bus.EnqueueMessage(new LevelCleanedMessage(Game.MapManager.GetHouseById(7)));
                Engine.Run(3);
                Assert.InRange(Game.CurrentUnixTimestamp() - PlayerPrefs.GetInt("Shop/offer1_name"), 0, 2);

                PlayerPrefs.SetInt("Shop/offer1_name", Game.CurrentUnixTimestamp() - 100);
                Assert.True(offers.NeedToShowIcon());
                // The window is 86400 seconds. Started 100 s ago leaves about 86300; started 86401
                // s ago it has closed and reports 0.
                Assert.InRange(offers.SecondsToCloseOffer(), 86290, 86300);
                PlayerPrefs.SetInt("Shop/offer1_name", Game.CurrentUnixTimestamp() - 86401);
                Assert.False(offers.NeedToShowIcon());
                Assert.Equal(0, offers.SecondsToCloseOffer());

                PlayerPrefs.SetInt("Shop/offer1_name", Game.CurrentUnixTimestamp() - 100);
                // Buying the offer hides the icon even inside its window.
                Game.Player.AddBoughtOffer(PurchasingOffersManager.GetOfferPack());
                Assert.False(offers.NeedToShowIcon());
            }
        }

        [Fact]
        public void OfferOlderThanTwoWindowsRestartsOnTheNextStart()
        {
            using (var game = new TestGame())
            {
                // A start more than two windows old (172810 s) is replaced on restart, so a fresh
                // window of nearly 86400 seconds begins.
                PlayerPrefs.SetInt("Shop/offer1_name", Game.CurrentUnixTimestamp() - 2 * 86400 - 10);
                game.Restart();
                Assert.True(MonoSingleton<PurchasingOffersManager>.Instance.SecondsToCloseOffer() > 86000);
            }
        }

        // ---- notifications ----

        [Fact]
        public void PauseSchedulesTheNotificationsWhoseConditionsHold_OutsideQuietHoursAndSpaced()
        {
            using (new TestGame())
            {
                var manager = MonoSingleton<LocalNotificationsManager>.Instance;
                Assert.False(PlayerPrefs.HasKey("First_Notification_Sent"));
                // OnApplicationPause is private. Resuming (false) schedules nothing; pausing
                // (true) schedules.
                Reflect.Call(manager, "OnApplicationPause", false);
                Assert.Empty(NotificationManager.Scheduled);

                Reflect.Call(manager, "OnApplicationPause", true);
                var messages = NotificationManager.Scheduled.Select(n => n.Message).ToList();
                // Before house 1 is won, hour_4_1 is left out while day_3 is scheduled, and the
                // first-sent flag is stored.
                Assert.DoesNotContain("LocalNotifications/hour_4_1", messages);
                Assert.Contains("LocalNotifications/day_3", messages);
                Assert.True(PlayerPrefs.HasKey("First_Notification_Sent"));

                WinAndClean(1);
                Reflect.Call(manager, "OnApplicationPause", true);
                var scheduled = NotificationManager.Scheduled;
                // After house 1 is won, hour_4_1 is first in the schedule.
                Assert.Equal("LocalNotifications/hour_4_1", scheduled[0].Message);
                var now = DateTime.Now;
                for (var i = 0; i < scheduled.Count; i++)
                {
                    // Each delivery time, read from the local clock, must fall between 10:00 and
                    // 21:59. Each delay must also be at least 14399 seconds, four hours less one,
                    // after now or after the previous notification.
                    var hour = now.Add(scheduled[i].Delay).Hour;
                    Assert.InRange(hour, 10, 21);
                    Assert.True(scheduled[i].Delay.TotalSeconds >= (i == 0 ? 14399 : scheduled[i - 1].Delay.TotalSeconds + 14399));
                }
            }
        }

        [Fact]
        public void CloseNotificationsArePushedToTheMinimumSpacing()
        {
            using (new TestGame())
            {
                var manager = MonoSingleton<LocalNotificationsManager>.Instance;
                // Builds a notification by reflection with a start interval, a body key of "k"
                // plus the interval, and optionally one condition whose value is false.
                NotificationItem Item(int interval, LocalNotificationCondition? condition = null)
                {
                    var item = Reflect.Set(Reflect.Set(new NotificationItem(), "_startInterval", interval), "_bodyLocalizationKey", "k" + interval);
                    var conditions = condition == null ? new ConditionItem[0]
                        : new[] {Reflect.Set(Reflect.Set(new ConditionItem(), "_type", condition.Value), "_value", false)};
                    return Reflect.Set(item, "_conditionItems", conditions);
                }

                // The quiet window is set from 24 to 0, and the expected delays below follow from
                // spacing alone.
                Reflect.Set(manager, "_disableTimeFrom", 24);
                Reflect.Set(manager, "_disableTimeTo", 0);
                Reflect.Set(manager, "_notificationItems", new[] {Item(7200), Item(3600), Item(100000), Item(20000, LocalNotificationCondition.FirstNotificationSent)});
                manager.Schedule();
                // Items come out sorted by interval. 3600 is pushed to 14400, 7200 to 28800 and
                // 20000 to 43200; 100000 already lies beyond 43200 + 14400 = 57600 and is kept,
                // with delays rounded to hundreds.
                Assert.Equal(new[] {"k3600", "k7200", "k20000", "k100000"}, NotificationManager.Scheduled.Select(n => n.Message));
                // The 20000 item is included because its FirstNotificationSent condition with
                // value false holds before anything was sent.
                Assert.Equal(new[] {14400, 28800, 43200, 100000}, NotificationManager.Scheduled.Select(n => (int)Math.Round(n.Delay.TotalSeconds / 100) * 100));

                // By the second run the first notification has been sent, so the conditional item
                // drops out. The count of 3 also shows the schedule is replaced, not appended.
                manager.Schedule();
                Assert.Equal(3, NotificationManager.Scheduled.Count);
            }
        }

        // ---- cloud save ----

        [Fact]
        public void SaveIsUploaded_AndAFreshInstallIsOfferedItAndReloadsWithIt()
        {
            string cloudSave;
            int wood;
            using (new TestGame())
            {
                MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).IsComplete = true;
                Game.Player.AddResources(ResourceType.Wood, 25);
                wood = Game.Player.Wood;
                // Connects Facebook before saving so the Facebook id travels inside the cloud
                // save.
                RequestsManager.Instance.LocalDataManager.ConnectFb("fb-7", "token-1");
                Game.SaveManager.SaveAll();
                // SaveAll uploads under "WelvalinSave" and synchronises. Neither cloud-save modal
                // appears in the game that wrote the save.
                cloudSave = NPBinding.CloudServices.GetString("WelvalinSave");
                Assert.False(string.IsNullOrEmpty(cloudSave));
                Assert.True(NPBinding.CloudServices.SynchroniseCount > 0);
                Assert.Null(Object.FindObjectOfType<Welvalin.Services.CloudService.CloudSaveFoundModal>());
                Assert.Null(Object.FindObjectOfType<Welvalin.Services.CloudService.ConfirmSaveLoadModal>());
            }

            // A fresh install starts without consent, so the cloud value is injected before the
            // consent is accepted and the save is found at startup.
            using (var fresh = new TestGame(giveConsent: false))
            {
                NPBinding.CloudServices.Values["WelvalinSave"] = cloudSave;
                Start.StartScenePlayer.Tap("_agreeTick");
                Start.StartScenePlayer.Tap("_agreeButton");
                Assert.True(Engine.RunUntil(() => Game.SaveManager != null, 600));
                // The Facebook link is not restored until the save is loaded, and the game stays
                // on the start scene waiting for the player's choice.
                Assert.False(RequestsManager.Instance.LocalDataManager.IsFbConnected());
                Assert.Equal(Start.StartScenePlayer.StartSceneName, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.True(Start.StartScenePlayer.Tap("_loadSaveButton"));
                Assert.True(Start.StartScenePlayer.Tap("_confirmButton"));
                // Loading the save and confirming reloads into Episode1 with the saved wood,
                // within 3000 frames.
                Assert.True(Engine.RunUntil(() => Start.StartScenePlayer.IsFirstSceneLoaded && Game.Player?.Wood == wood, 3000));
                Assert.Equal("Episode1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
                Assert.Equal("fb-7", RequestsManager.Instance.LocalDataManager.GetFbUserId());
            }
        }

        // ---- achievements, leaderboard, sharing ----

        [Fact]
        public void SignedInPlayerGetsAchievementsFromMessagesAndPostsTotalScore_AlsoAfterASignedInRestart()
        {
            using (var game = new TestGame())
            {
                var services = NPBinding.GameServices;
                // Without sign-in, a request for the achievements UI authenticates nothing and
                // loads no achievement metadata.
                AchievmentsManager.Instance.ShowAchievmentsUi();
                Engine.Run(90);
                Assert.False(RequestsManager.Instance.IsAuthenticatedToSocialPlatform);
                Assert.Empty(services.AchievementMetadata);

                services.LocalUser.SignInAccepted = true;
                services.LocalUser.Identifier = "player-1";
                AchievmentsManager.Instance.ShowAchievmentsUi();
                // With sign-in accepted, the request authenticates, loads 38 achievement entries
                // and stores the Google Play id.
                Assert.True(Engine.RunUntil(() => RequestsManager.Instance.IsAuthenticatedToSocialPlatform, 90));
                Assert.Equal(38, services.AchievementMetadata.Length);
                Assert.Equal("player-1", RequestsManager.Instance.LocalDataManager.GetGooglePlayId());
                AchievmentsManager.Instance.ShowAchievmentsUi();
                // By the third request the achievements UI has been shown exactly once.
                Assert.Equal(1, services.AchievementsUIShown);

                WinAndClean(1, 2, 3, 4, 5);
                // Winning houses 1 to 5 does not report this achievement's progress.
                Assert.False(services.Progress.ContainsKey("ELVEVIO_R_PROGRESS_1_ACHIEVEMENT_ID"));
                Game.SaveManager.SaveAll();

                // the next start, with the account still signed in on the device: the answer comes after the loading
                game.Restart(beforeStart: () =>
                {
                    NPBinding.GameServices.LocalUser.SignInAccepted = true;
                    NPBinding.GameServices.LocalUser.Identifier = "player-1";
                });
                services = NPBinding.GameServices;
                Assert.True(Engine.RunUntil(() => RequestsManager.Instance.IsAuthenticatedToSocialPlatform, 120));
                Assert.Equal("player-1", RequestsManager.Instance.LocalDataManager.GetGooglePlayId());
                Bus.EnqueueMessage(new LevelCompleteMessage(6, 100));
                Engine.Run(3);
                // TestGame.Errors collects errors logged during the run and must be empty here.
                Assert.Equal("", TestGame.Errors);
                // Winning house 6 after the signed-in restart reports this achievement at 100 and
                // posts the total score to the configured leaderboard.
                Assert.Equal(100, services.Progress["ELVEVIO_R_PROGRESS_1_ACHIEVEMENT_ID"]);
                Assert.True(Game.Player.TotalScore >= 100);
                Assert.Equal(Game.Player.TotalScore, services.Scores[Game.Config.LeaderBoardId]);
            }
        }

        [Fact]
        public void LevelShareSendsTheTextThroughTheShareIntent()
        {
            using (new TestGame())
            {
                // The recorded Java calls are cleared first so Single sees only this share's
                // calls.
                AndroidJavaObject.Calls.Clear();
                MonoSingleton<NativeSharingManager>.Instance.Share(new LevelCompletedFirstTimeMessage(Game.MapManager.GetHouseById(3)));
                Engine.Run(2);
                // Single throws unless exactly one putExtra was recorded; its second argument is
                // the shared text, which must contain the app link.
                var text = AndroidJavaObject.Calls.Single(c => c.member == "putExtra").args[1] as string;
                Assert.Contains(Game.Config.AppLink, text);
                Assert.Contains(AndroidJavaObject.Calls, c => c.member == "startActivity");
            }
        }

        // ---- rate prompt, Facebook ----

        [Fact]
        public void RatePromptAfterTheBossDialog_RatingIsRemembered()
        {
            using (var game = new TestGame())
            {
                var box = RateBox.Instance;
                // Completing dialog 2 alone does not prompt for a rating.
                Bus.EnqueueMessage(new DialogCompleteMessage(2));
                Engine.Run(2);
                Assert.Equal(0, box.ShownCount);
                Bus.EnqueueMessage(new LevelCompleteMessage(4, 100));
                Engine.Run(2);
                // Winning level 4 shows dialog 3, and playing it through brings up the rate box
                // once, with a reject button title.
                Assert.True(Welvalin.Dialogs.DialogsController.Instance.FindDialogById(3).IsShowed);
                TutorialTests.PlayDialog();
                Assert.Equal(1, box.ShownCount);
                Assert.NotNull(box.ShownTextSettings.RejectButtonTitle);

                box.RateCallback();
                Assert.True(Game.Player.IsRatedApp);
                // The tutorial is marked complete before saving, so the restart goes past it.
                MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).IsComplete = true;
                Game.SaveManager.SaveAll();
                game.Restart();
                // After restart the rating is remembered, so completing dialog 3 again shows no
                // prompt.
                Assert.True(RateBox.Instance.Statistics.DialogIsRated);
                Bus.EnqueueMessage(new DialogCompleteMessage(3));
                Engine.Run(2);
                Assert.Equal(0, RateBox.Instance.ShownCount);
            }
        }

        [Fact]
        public void FacebookConnectIsSavedAndDisconnectClearsIt()
        {
            using (var game = new TestGame())
            {
                MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).IsComplete = true;
                var settings = Make<FacebookSettingsController>("Facebook");
                // With no sign-in token, a click leaves Facebook unconnected.
                Click(settings, "_button");
                Assert.False(RequestsManager.Instance.LocalDataManager.IsFbConnected());

                // Setting a token makes the next click connect and store the user id "fb-7".
                global::Facebook.Unity.FB.SignInToken = new global::Facebook.Unity.AccessToken("token-1", "fb-7");
                Click(settings, "_button");
                Assert.Equal("fb-7", RequestsManager.Instance.LocalDataManager.GetFbUserId());
                Game.SaveManager.SaveAll();

                game.Restart();
                // The restart restores both the connection and the access token from the save.
                Assert.True(RequestsManager.Instance.LocalDataManager.IsFbConnected());
                Assert.Equal("token-1", RequestsManager.Instance.LocalDataManager.GetFbAccessToken());
                settings = Make<FacebookSettingsController>("Facebook");
                Assert.True(settings.gameObject.activeSelf);
                // When already connected, the same button disconnects.
                Click(settings, "_button");
                Assert.False(RequestsManager.Instance.LocalDataManager.IsFbConnected());
            }
        }

        // ---- cheats, time scale and touch blocking ----

        [Fact]
        public void DebugPanelStaysOffWithDebugInfoDisabled_CheatsChangeTheState()
        {
            using (var game = new TestGame())
            {
                Assert.False(Game.Config.IsDebugInfoEnabled);
                var panel = Make<DebugPanel>("DebugPanel");
                var enabler = Make<DebugInfoEnabler>("DebugInfoEnabler");
                // With debug info disabled in the config, pressing the enabler and waiting 120
                // frames leaves the panel disabled.
                enabler.OnPointerDown(null);
                Engine.Run(120);
                Assert.False(panel.enabled);

                var cheats = MonoSingleton<CheatManager>.Instance;
                cheats.SetMaximumResources();
                // SetMaximumResources raises wood to at least 999999, and ResetResources brings
                // coins to 0.
                Assert.True(Game.Player.Wood >= 999999);
                cheats.ResetResources();
                Assert.Equal(0, Game.Player.Coin);
                var walls = Game.Player.GetSpellCount(SpellCategory.Wall);
                cheats.SetSpells();
                // SetSpells adds 10 walls to the current count.
                Assert.Equal(walls + 10, Game.Player.GetSpellCount(SpellCategory.Wall));
                // The view-history cheats fill and then clear the Quest placement's limit.
                cheats.SetAdvertisingViewHistory();
                Assert.True(Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.Quest));
                cheats.ResetAdvertisingViewHistory();
                Assert.False(Game.AdvertisingManager.IsVideoAdvLimitExceededOnEpisode(EpisodeAdvPlacement.Quest));

                RequestsManager.Instance.LocalDataManager.ConnectFb("fb-7", "token-1");
                var player = Game.Player;
                cheats.ResetSave();
                // && binds tighter than ||. The wait ends when the consent modal shows, or when a
                // new Player exists and the first scene has loaded.
                Assert.True(Engine.RunUntil(() => TestGame.IsConsentModalShown || Game.Player != player && Start.StartScenePlayer.IsFirstSceneLoaded, TestGame.MaxFrames));
                game.GiveConsent();
                // The reset also drops the Facebook link made just before it.
                Assert.False(RequestsManager.Instance.LocalDataManager.IsFbConnected());
            }
        }

        [Fact]
        public void TimeScaleEffectEasesBack_AndTouchBlockExpiresThroughTheSwitcher()
        {
            using (new TestGame())
            {
                TimeScaleController.TimeScaleInOut("test", 4, 0.5f, 0.5f);
                // The time scale must dip below 0.5 within 60 frames, then return to exactly 1
                // within 200.
                Assert.True(Engine.RunUntil(() => Time.timeScale < 0.5f, 60));
                Assert.True(Engine.RunUntil(() => Time.timeScale == 1f, 200));

                var lean = new GameObject("LeanTouch").AddComponent<LeanTouch>();
                try
                {
                    // "a" expires after 0.5; "b" has no timeout. Touch stays disabled while any
                    // key holds it, and the LeanTouch object is deactivated meanwhile.
                    TouchInputSwitcher.DisableInput("a", 0.5f);
                    TouchInputSwitcher.DisableInput("b", null);
                    Assert.True(TouchInputSwitcher.IsDisabled());
                    Assert.False(lean.gameObject.activeSelf);
                    Engine.Run(60);
                    // After 60 frames "a" has lapsed but "b" still blocks until it is enabled by
                    // name, which also reactivates LeanTouch.
                    Assert.True(TouchInputSwitcher.IsDisabled());
                    TouchInputSwitcher.EnabledInput("b");
                    Assert.False(TouchInputSwitcher.IsDisabled());
                    Assert.True(lean.gameObject.activeSelf);

                    // With only a timed key, the block lapses on its own within 60 frames.
                    TouchInputSwitcher.DisableInput("c", 0.5f);
                    Engine.Run(60);
                    Assert.False(TouchInputSwitcher.IsDisabled());
                }
                finally
                {
                    // The switcher is static, so every key is released here even if an assertion
                    // failed, leaving touch enabled for later tests.
                    TouchInputSwitcher.EnabledInput("a");
                    TouchInputSwitcher.EnabledInput("b");
                    TouchInputSwitcher.EnabledInput("c");
                }
            }
        }

        // ---- settings ----

        [Fact]
        public void AudioToggles_LanguageChangeReloads_EscapeOpensExitThatQuits()
        {
            using (OnMap())
            {
                // Both toggle views are injected before the controller wakes; each toggle's
                // private _button is clicked.
                var audio = Make<AudioSettingsController>("Audio",
                    ("_musicToggleButton", Make<AudioButtonView>("Music")), ("_effectsToggleButton", Make<AudioButtonView>("Effects")));
                Assert.True(MusicController.IsMusicOn());
                Click((Component)Reflect.Get(audio, "_musicToggleButton"), "_button");
                Assert.False(MusicController.IsMusicOn());
                Assert.True(MusicController.IsEffectsOn());
                Click((Component)Reflect.Get(audio, "_effectsToggleButton"), "_button");
                Assert.False(MusicController.IsEffectsOn());

                // "de" is added to the known codes so the flag button can select it.
                I2.Loc.LocalizationManager.LanguageCodes.Add("de");
                var languages = Make<LanguagesModal>("Languages", ("_contentRoot", new GameObject("Flags")));
                var flag = Make<LanguageFlagButton>("de", ("_languageCode", "de"));
                Reflect.Call(languages, "OnLanguageButtonClick", flag);
                Assert.Equal("de", I2.Loc.LocalizationManager.CurrentLanguageCode);
                // Changing the language reloads the game: the scene manager goes away, then
                // returns with the game started and panels found. The choice is stored under
                // LanguageKey.
                Assert.True(Engine.RunUntil(() => Game.SceneManager == null, 600));
                Assert.True(Engine.RunUntil(() => Game.SceneManager != null && Game.SceneManager.IsGameStarted && EpisodeScene.Find<global::Shared.Scripts.Panels.PanelsManager>() != null, 3000));
                Engine.Run(5);
                Assert.Equal("de", PlayerPrefs.GetString(LanguagesModal.LanguageKey));

                var manager = EpisodeScene.Find<global::Shared.Scripts.Panels.PanelsManager>();
                // The exit modal is built inactive with an Animator and appended to the manager's
                // private panel array.
                var exit = Make<ExitModal>("ExitModal", ("_modalPanelType", ModalPanelType.ExitModal));
                exit.gameObject.AddComponent<Animator>();
                exit.gameObject.SetActive(false);
                var panels = (ModalPanel[])Reflect.Get(manager, "_modalPanels");
                Reflect.Set(manager, "_modalPanels", panels.Concat(new ModalPanel[] {exit}).ToArray());
                // Escape is held for exactly one frame; it opens the exit modal, and its OK button
                // requests quit.
                Input.KeysDown.Add(KeyCode.Escape);
                Engine.Run(1);
                Input.KeysDown.Clear();
                Assert.True(Engine.RunUntil(() => exit.gameObject.activeSelf, 30));
                Click(exit, "_okButton");
                Assert.True(Engine.QuitRequested);
            }
        }
    }
}

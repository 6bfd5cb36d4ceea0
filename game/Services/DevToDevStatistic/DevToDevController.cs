/*
 * Hands the game's analytics events to the DevToDev SDK: the new-player funnel (npe), level results,
 * purchases, ads, marketplace (mge) and the player's profile.
 */
using System.Collections.Generic;
using DevToDev;
using Welvalin.Arkanoid;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Purchasing;
using Welvalin.Services.DevToDevStatistic.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;

namespace Welvalin.Services.DevToDevStatistic
{
    /// <summary>
    /// Each Send method builds at most one event and hands it straight to the SDK's Analytics
    /// class; nothing is queued or kept here.
    /// </summary>
    public class DevToDevController : MonoSingleton<DevToDevController>
    {
        /// <summary>
        /// Initialises the SDK with the app and secret keys held in Game.Config.
        /// </summary>
        protected override void Init()
        {
            Analytics.Initialize(Game.Config.DevToDev.AppKey, Game.Config.DevToDev.SecretKey);
        }

        public void SendNpe_FirstStart()
        {
            Analytics.CustomEvent("npe_first_start");
        }

        public void SendNpe_SecondStart()
        {
            Analytics.CustomEvent("npe_second_start");
        }

        /// <summary>
        /// The shown flag is sent as 1 or 0 rather than as a bool, as in Send_AdvWatched.
        /// </summary>
        public void SendNpe_TutorialLog(string step, bool isShown)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("step", step);
            eventParams.AddParam("shown", isShown ? 1 : 0);
            Analytics.CustomEvent("npe_tutorial", eventParams);
        }

        public void SendNpe_MagicUse()
        {
            Analytics.CustomEvent("npe_magic_use");
        }

        /// <summary>
        /// The level id goes as an int param named level.
        /// </summary>
        public void SendNpe_LevelOpened(int levelId)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("level", levelId);
            Analytics.CustomEvent("npe_level_opened", eventParams);
        }

        public void SendNpe_FirstLoose()
        {
            Analytics.CustomEvent("npe_first_loose");
        }

        public void SendNpe_CloseLooseLevel()
        {
            Analytics.CustomEvent("npe_close_loose_level");
        }

        /// <summary>
        /// Copies every key and value of the level's statistic as a string param, so the event's
        /// fields are whatever GetStatistic returns.
        /// </summary>
        public void SendLevelStatsEvent(LevelStatistic levelStatistic)
        {
            var eventParams = new CustomEventParams();
            foreach (KeyValuePair<string, string> pair in levelStatistic.GetStatistic())
            {
                eventParams.AddParam(pair.Key, pair.Value);
            }

            Analytics.CustomEvent("level_stats", eventParams);
        }

        /// <summary>
        /// The level is the house settings' Id, and the status is sent as the FinishLevelStatus's
        /// int value.
        /// </summary>
        public void SendQuantumEndEvent(HouseModel houseModel, FinishLevelStatus status)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("level", houseModel.Settings.Id);
            eventParams.AddParam("status", (int) status);
            Analytics.CustomEvent("quantum_end", eventParams);
        }

        /// <summary>
        /// Adds one param per collected resource, named after the ResourceType. For example, {Wood:
        /// 3} adds Wood = 3 next to level and status.
        /// </summary>
        public void SendItemReceivedEvent(HouseModel houseModel, FinishLevelStatus status, Dictionary<ResourceType, int> collected)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("level", houseModel.Settings.Id);
            eventParams.AddParam("status", (int) status);
            foreach (KeyValuePair<ResourceType, int> pair in collected)
            {
                eventParams.AddParam(pair.Key.ToString(), pair.Value);
            }

            Analytics.CustomEvent("item_received", eventParams);
        }

        /// <summary>
        /// Uses the SDK's own level-up call rather than a custom event.
        /// </summary>
        public void SendLevelUp(int level)
        {
            Analytics.LevelUp(level);
        }

        /// <summary>
        /// Passes the payment values through to the SDK unchanged.
        /// </summary>
        public void SendRealPayment(string transactionId, float price, string productId, string currencyIsoCode)
        {
            Analytics.RealPayment(transactionId, price, productId, currencyIsoCode);
        }

        /// <summary>
        /// Name and type are sent as enum names; the amount is the spell count and the price is the
        /// price's Count in the given currency.
        /// </summary>
        public void SendInAppPurchaseSpell(SpellsShopPanelData.SpellItemData spellItem, string currency)
        {
            Analytics.InAppPurchase(spellItem.InAppPurchaseName.ToString(), InAppPurchaseType.Spell.ToString(),
                spellItem.Count, spellItem.Price.Count, currency);
        }

        /// <summary>
        /// The item is always the simple ball under the speed-up type, with the amount and price
        /// given by the caller.
        /// </summary>
        public void SendInAppPurchaseSimpleBallSpeedUp(int amount, int price, string currency)
        {
            Analytics.InAppPurchase(InAppPurchaseName.SimpleBall.ToString(), InAppPurchaseType.SpeedUp.ToString(),
                amount, price, currency);
        }

        /// <summary>
        /// Each call records exactly one extra turn at the given cost.
        /// </summary>
        public void SendInAppPurchaseBuyAddStep(int cost, string currency)
        {
            Analytics.InAppPurchase(InAppPurchaseName.BuyAddStep.ToString(), InAppPurchaseType.ExtraTurn.ToString(),
                1, cost, currency);
        }

        /// <summary>
        /// rewarded is sent as 1 or 0.
        /// </summary>
        public void Send_AdvWatched(string placement, bool isRewarded)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("placement", placement);
            eventParams.AddParam("rewarded", isRewarded ? 1 : 0);
            Analytics.CustomEvent("adv_watched", eventParams);
        }

        public void SendMge_OpenMarketplaceUi()
        {
            Analytics.CustomEvent("mge_open_marketplace_ui");
        }

        /// <summary>
        /// The repaired object is sent as the name of its alias enum value.
        /// </summary>
        public void SendMge_ObjectRepaired(InteractionObjectAlias alias)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("object", alias.ToString());
            Analytics.CustomEvent("mge_object_repaired", eventParams);
        }

        public void SendMge_MarketplaceExchange()
        {
            Analytics.CustomEvent("mge_marketplace_exchange");
        }

        /// <summary>
        /// The age is sent as a custom event with a single param.
        /// </summary>
        public void SendAge(int age)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("age", age);
            Analytics.CustomEvent("user_age", eventParams);
        }

        /// <summary>
        /// The gender string is passed as received, as a custom event with a single param.
        /// </summary>
        public void SendGender(string gender)
        {
            var eventParams = new CustomEventParams();
            eventParams.AddParam("gender", gender);
            Analytics.CustomEvent("user_gender", eventParams);
        }

        public void SendConnectedToFacebook()
        {
            Analytics.CustomEvent("connected_to_facebook");
        }
    }
}

/*
 * Runs a one-time timed offer whose start moment is stored in PlayerPrefs as a Unix timestamp
 * under the offer's name. The timer starts when the player enters an episode with house 7 already
 * above level 0. Otherwise it starts when that house's level is cleaned, which also opens the
 * offer modal. NeedToShowIcon and SecondsToCloseOffer read the stored start to drive a 24-hour
 * countdown, and once the offer is bought the icon is no longer shown.
 */
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Levels;
using Welvalin.Managers;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Purchasing.Offers {
    public class PurchasingOffersManager : MonoSingleton<PurchasingOffersManager> {
        /// <summary>
        /// Used both as the PlayerPrefs key for the start time and as the pack name that
        /// GetOfferPack looks up.
        /// </summary>
        private const string FirstOfferName = "Shop/offer1_name";
        private const int HouseModelId = 7;
        
        private const int OfferTimePeriod = 86400;//24 hours in seconds
        
        /// <summary>
        /// With no stored start, the timer waits for the first episode entry. With a stored start
        /// more than two periods old (172800 seconds), the start moves to now, which opens a new
        /// 24-hour window.
        /// </summary>
        private void Start() {
            if (!PlayerPrefs.HasKey(FirstOfferName)) {
                MessagingSystem.Instance.AddListener(MessageType.EnterToEpisode, EnterToEpisodeHandler);
            } else {
                var offerStartTime = PlayerPrefs.GetInt(FirstOfferName);
                var timeDiff = Game.CurrentUnixTimestamp() - offerStartTime;
                if (timeDiff > 2 * OfferTimePeriod) {//for the case if first call gave us 23 hours and next offerings will give 24 except first
                    PlayerPrefs.SetInt(FirstOfferName, Game.CurrentUnixTimestamp());
                }
            }
        }
    
        /// <summary>
        /// Handles only the first EnterToEpisode, since it unsubscribes itself whatever the
        /// outcome. If the offer was bought, nothing else happens. Otherwise a house already past
        /// level 0 starts the timer at once, and a house at level 0 defers to LevelCleanedHandler.
        /// </summary>
        private bool EnterToEpisodeHandler(IMessage message) {
            if (!IsPreviouslyBoughtOffer()) {
                var houseModel = Game.MapManager.GetHouseById(HouseModelId);
                if (houseModel.Level > 0) {
                    if (!PlayerPrefs.HasKey(FirstOfferName)) {
                        PlayerPrefs.SetInt(FirstOfferName, Game.CurrentUnixTimestamp());
                    }
                }
                else {
                    MessagingSystem.Instance.AddListener(MessageType.LevelCleaned, LevelCleanedHandler);
                }
            }
            
            MessagingSystem.Instance.RemoveListener(MessageType.EnterToEpisode, EnterToEpisodeHandler);
            return false;
        }

        /// <summary>
        /// Ignores cleaned levels of other houses and stays subscribed until house 7 is cleaned. It
        /// then starts the timer if there is none, and after a 1 second delay opens the modal and
        /// refreshes any OfferIcon.
        /// </summary>
        private bool LevelCleanedHandler(IMessage message) {
            var levelCleanedMessage = (LevelCleanedMessage)message;
            if (levelCleanedMessage.HouseModel.Settings.Id == HouseModelId) {
                if (!PlayerPrefs.HasKey(FirstOfferName)) {
                    PlayerPrefs.SetInt(FirstOfferName, Game.CurrentUnixTimestamp());
                }
                CoroutineManager.RunWithDelay(() => {
                    OfferModal.Open();
                    var offerIcon = FindObjectOfType<OfferIcon>();
                    if (offerIcon != null) {
                        offerIcon.Refresh();
                    }
                }, 1f);
                MessagingSystem.Instance.RemoveListener(MessageType.LevelCleaned, LevelCleanedHandler);
            }
            return false;
        }

        private bool IsPreviouslyBoughtOffer() {
            return Game.Player.IsOfferWasBought(FirstOfferName);
        }

        /// <summary>
        /// Returns null when no pack carries the offer name.
        /// </summary>
        public static ChestPackItemData GetOfferPack() {
            var pack = Game.PurchaseManager.PackItems.FirstOrDefault(x => x.Name == FirstOfferName);
            return pack;
        }

        /// <summary>
        /// Example with the start stored at T: at T+3600, SecondsToCloseOffer gives 82800, so the
        /// icon shows. At exactly T it gives 86400, which is not below the period, so the icon
        /// stays hidden until a second passes. From T+86400 on it gives 0.
        /// </summary>
        public bool NeedToShowIcon() {
            if (!PlayerPrefs.HasKey(FirstOfferName) || IsPreviouslyBoughtOffer()) {
                return false;
            }

            var seconds = SecondsToCloseOffer();
            return seconds > 0 && seconds < OfferTimePeriod;
        }

        public int SecondsToCloseOffer() {
            var offerStartTime = PlayerPrefs.GetInt(FirstOfferName);
            var offerEndTime = offerStartTime + OfferTimePeriod;
            // Clamped to 0..86400, so an expired offer reads 0 and a start time in the future
            // never reports more than one full period.
            return Mathf.Clamp(offerEndTime - Game.CurrentUnixTimestamp(), 0, OfferTimePeriod);
        }
    }
}

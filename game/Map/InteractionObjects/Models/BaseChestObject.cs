/*
 * Shared base for timed reward chests. Subclasses provide rewards, availability and remaining
 * seconds, and the base turns these into readiness checks, timer text and collection.
 * TryCollectReward checks availability and readiness, then opens ChestPopup. The popup's collect
 * callback grants rewards, stamps TimeLastOpened, fires OnCollected, enqueues ChestOpenedMessage
 * and saves.
 */
using System;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.UI;
using UnityEngine;
using Welvalin.Shared.Utils;

namespace Welvalin.Map.InteractionObjects.Models
{
    public abstract class BaseChestObject
    {
        public int CurrentRewardId;
        public ChestBonusType ChestType { get; private set; }
        public int TimeLastOpened { get; protected set; }
        /// <summary>
        /// Starts as an empty action, so it can be invoked without a null check.
        /// </summary>
        public Action OnCollected = () => {};

        protected BaseChestObject(ChestBonusType chestBonusType, int timeLastOpened)
        {
            ChestType = chestBonusType;
            TimeLastOpened = timeLastOpened;
        }

        public bool IsNeverOpened()
        {
            // A TimeLastOpened of zero marks a chest that was never opened.
            return TimeLastOpened == 0;
        }
        
        /// <summary>
        /// The first-opening flag is read before the timestamp is overwritten; afterwards
        /// IsNeverOpened would always be false. The message is enqueued with an extra 2f argument.
        /// </summary>
        public virtual void CollectReward()
        {
            foreach (var reward in GetRewardItems())
            {
                Game.Player.AddResources(reward.Resource, reward.Count);
            }
            
            var isFirstOpening = IsNeverOpened();
            TimeLastOpened = Game.CurrentUnixTimestamp();
            
            OnCollected();
            
            MonoSingleton<EventSystem.MessagingSystem>.Instance.EnqueueMessage(
                new ChestOpenedMessage(ChestType, isFirstOpening), 2f);
        }

        /// <summary>
        /// Only Adv and Daily have a description; any other chest type throws before the popup
        /// opens.
        /// </summary>
        public void OpenInterfaceForReward(bool needintermadiateWindow = true)
        {
            string desc = null;
            
            switch (ChestType)
            {
                case ChestBonusType.Adv:
                    desc = I2.Loc.ScriptLocalization.Main.modal_chest_adv_desc;
                    break;
                case ChestBonusType.Daily:
                    desc = I2.Loc.ScriptLocalization.Main.modal_chest_daily_desc;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            ChestPopup.Open(GetRewardItems(), desc, OnRewardCollect, this, needintermadiateWindow);
        }

        /// <summary>
        /// Runs as the popup's collect callback; saving follows collection so the new timestamp and
        /// rewards are stored together.
        /// </summary>
        private void OnRewardCollect()
        {
            CollectReward();
            Game.SaveManager.SaveAll();
        }

        /// <summary>
        /// When the chest is unavailable or still cooling down, nothing opens and nothing is
        /// reported.
        /// </summary>
        public void TryCollectReward(bool needintermadiateWindow = true)
        {
            if (!IsAvalilable() || !IsReadyToOpen())
                return;
            OpenInterfaceForReward(needintermadiateWindow);
        }

        public bool IsReadyToOpen()
        {
            return IsAvalilable() && EnoughTimeSinceLastOpening();
        }

        /// <summary>
        /// Ready means the subclass reports exactly zero seconds remaining.
        /// </summary>
        protected bool EnoughTimeSinceLastOpening()
        {
            return SecondsToChestReady() == 0;
        }

        public string TimeToChestReadyFormatted()
        {
            return FormatChestTimer(SecondsToChestReady());
        }

        /// <summary>
        /// Example: 3725 seconds gives hour 1, min 2, sec 5, so "01:02:05". With withHour false the
        /// same input gives "02:05", dropping the hour.
        /// </summary>
        public static string FormatChestTimer(int secondsToChestReady, bool withHour = true)
        {
            var hour = Mathf.FloorToInt(secondsToChestReady / 60f / 60f);
            var min = Mathf.FloorToInt((secondsToChestReady - hour * 60 * 60) / 60f);
            var sec = secondsToChestReady - 60 * min - 60 * 60 * hour;
            return !withHour ? $"{min:00}:{sec:00}" : $"{hour:00}:{min:00}:{sec:00}";
        }

        /// <summary>
        /// Moves TimeLastOpened back by the remaining seconds, so elapsed time equals the cooldown.
        /// Clamping to zero also makes IsNeverOpened return true.
        /// </summary>
        public void MakeReadyToOpen()
        {
            var secondsToReady = SecondsToChestReady(); 
            if (secondsToReady <= 0)
                return;
            
            TimeLastOpened -= secondsToReady;
            if (TimeLastOpened < 0)
                TimeLastOpened = 0;
        }
        
        public abstract PriceItem[] GetRewardItems();
        public abstract bool IsAvalilable();
        public abstract int SecondsToChestReady();
    }
}

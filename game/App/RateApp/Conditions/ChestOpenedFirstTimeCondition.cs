/*
 * Rate-app trigger tied to the daily chest. IsDone reports the condition as met once the daily
 * chest has been opened before, so it is not registered for a player who has already opened it.
 * Otherwise Register subscribes to ChestOpened messages; the first message flagged
 * IsFirstTimeOpened invokes the callback and unsubscribes. ShowRejectRateButton is false, so its
 * popup offers only rate and later.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;

namespace Welvalin.App.RateApp.Conditions
{
    public class ChestOpenedFirstTimeCondition : IRateAppCondition
    {
        private Action<IRateAppCondition> _onConditionHappened;
        public bool IsRegistered { get; private set; }

        public bool ShowRejectRateButton
        {
            get { return false; }
        }

        public bool IsDone()
        {
            // Being opened at least once counts as done, which matches the first-time check in the
            // handler.
            return !MapManager.DailyChest.IsNeverOpened();
        }


        public void Register(Action<IRateAppCondition> onConditionHappened)
        {
            _onConditionHappened = onConditionHappened;

            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.ChestOpened,
                ChestOpenedHandler, ListenerPriority.MiddleLevel);

            IsRegistered = true;
        }

        public void Unregister()
        {
            if (IsRegistered && MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.ChestOpened,
                    ChestOpenedHandler, ListenerPriority.MiddleLevel);
            }

            IsRegistered = false;
        }

        private bool ChestOpenedHandler(IMessage message)
        {
            var chestOpenedMessage = (ChestOpenedMessage) message;

            // Later chest openings are ignored, so only the first one can raise the popup.
            if (chestOpenedMessage.IsFirstTimeOpened)
            {
                _onConditionHappened.Invoke(this);
                // Unsubscribes right after the callback, so the condition fires once per
                // registration.
                Unregister();
            }

            return false;
        }
    }
}

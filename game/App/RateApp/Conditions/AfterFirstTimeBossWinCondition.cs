/*
 * Rate-app trigger that fires when a DialogComplete message arrives for dialog id 3.
 * RateAppManager first asks IsDone, which reports the condition as already met when the house with
 * id 15 exists and is opened, and registers only otherwise. Register stores the callback and
 * subscribes to DialogComplete on the shared MessagingSystem. The handler calls the callback once
 * and unsubscribes. ShowRejectRateButton is true, so the popup raised for this condition includes
 * a reject button.
 */
using System;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;

namespace Welvalin.App.RateApp.Conditions
{
    public class AfterFirstTimeBossWinCondition : IRateAppCondition
    {
        /// <summary>
        /// Set by Register and invoked from the handler, so Register must run before any message
        /// can reach the handler.
        /// </summary>
        private Action<IRateAppCondition> _onConditionHappened;
        public bool IsRegistered { get; private set; }

        public bool ShowRejectRateButton
        {
            get { return true; }
        }

        public bool IsDone()
        {
            var houseModel = MapManager.GetHouseById(15);
            return houseModel != null && houseModel.IsOpened();
        }

        public void Register(Action<IRateAppCondition> onConditionHappened)
        {
            _onConditionHappened = onConditionHappened;

            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogComplete,
                DialogCompleteHandler, ListenerPriority.MiddleLevel);

            IsRegistered = true;
        }

        private bool DialogCompleteHandler(IMessage message)
        {
            var dialogCompleteMessage = (DialogCompleteMessage) message;
            // Messages for every other dialog pass through without any effect.
            if (dialogCompleteMessage.DialogId == 3)
            {
                // The manager is notified first, then the listener is removed, so one registration
                // triggers the popup at most once.
                _onConditionHappened.Invoke(this);
                Unregister();
            }

            return false;
        }

        public void Unregister()
        {
            // Removal is skipped when the condition was never registered or the messaging instance
            // is null; IsRegistered is cleared in every case, so repeated calls are harmless.
            if (IsRegistered && MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogComplete,
                    DialogCompleteHandler, ListenerPriority.MiddleLevel);
            }

            IsRegistered = false;
        }
    }
}

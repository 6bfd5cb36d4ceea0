/*
 * Runs an achievement's completion check on startup and again whenever a listened-for message
 * arrives, then reports completion to the game services. Subclass constructors add message types
 * to Messeges and implement CheckCondition, which calls CompleteAchievement once its condition
 * holds. Initialize must run after construction. It marks a stored completion as done without
 * subscribing, and otherwise checks once and subscribes only if that check did not finish the
 * achievement. A successful report sets IsDone and detaches the listeners. A failed report leaves
 * them attached, so the next matching message checks again and retries.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Utils;

namespace Welvalin.App.Achievments
{
    public abstract class BaseAchievment
    {
        protected BaseAchievment([NotNull] AchievmentId id)
        {
            // The list is created here because subclass constructors run after this one and add
            // their message types to it before Initialize subscribes.
            Messeges = new List<MessageType>();
            Id = id.GetId();
            this.AchievmentId = id;
        }

        private const string AchievmentLogKey = "[Achievments]: ";
        protected List<MessageType> Messeges { get; private set; }

        public string Id { get; private set; }
        public AchievmentId AchievmentId { get; private set; }

        private bool IsDone { get; set; }
        private bool IsCompleteMessageSent { get; set; }

        public virtual void Initialize(bool alreadyComplete = false)
        {
            if (alreadyComplete)
            {
                IsDone = true;
                return;
            }

            // Checking before subscribing completes an achievement whose condition already holds,
            // with no new message needed.
            CheckCondition();
            if (IsDone)
            {
                return;
            }

            Subscribe();
        }

        private void Subscribe()
        {
            foreach (var message in Messeges)
            {
                MessagingSystem.Instance.AddListener(message, OnEventOccured);
            }
        }

        private void Unsubscribe()
        {
            foreach (var message in Messeges)
            {
                MessagingSystem.Instance.RemoveListener(message, OnEventOccured);
            }
        }

        private bool OnEventOccured(IMessage message)
        {
            CheckCondition();
            return false;
        }

        protected void CompleteAchievement()
        {
            if (IsDone)
            {
                UnityEngine.Debug.LogError($"{AchievmentLogKey}Try to complete completed achievment");
                return;
            }

            UnityEngine.Debug.Log($"{AchievmentLogKey}Try to unlock: {Id}");
            // IsDone is set only in the report callback, so this flag keeps retries after a failed
            // report from enqueuing a second completion message.
            if (!IsCompleteMessageSent)
            {
                IsCompleteMessageSent = true;
                MessagingSystem.Instance.EnqueueMessage(new AchievmentCompleteMessage(this));
            }

            // Progress 100 reports the achievement as fully unlocked, keyed by the string from
            // AchievmentId.GetId().
            NPBinding.GameServices.ReportProgressWithGlobalID(Id, 100, (success, error) =>
            {
                if (success)
                {
                    IsDone = true;
                    Unsubscribe();
                    UnityEngine.Debug.Log($"{AchievmentLogKey}Achievment unlock success: {Id}");
                }
                else
                {
                    UnityEngine.Debug.LogErrorFormat($"{AchievmentLogKey}Achievment {{0}} unlock failed with error {{1}}.", Id, error);
                }
            });
        }

        /// <summary>
        /// Defaults to false; RepairAchievment overrides it to return true.
        /// </summary>
        public virtual bool NeedShare()
        {
            return false;
        }

        /// <summary>
        /// Called from Initialize and on every subscribed message; implementations call
        /// CompleteAchievement when their condition is met.
        /// </summary>
        protected abstract void CheckCondition();
    }
}

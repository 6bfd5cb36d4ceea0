/*
 * Offers native sharing after game events: Start subscribes two handlers to the MessagingSystem at
 * middle priority, and OnDisable removes them. An achievement that needs sharing opens the
 * achievement panel at most once per instance. A completed portal opens the new-world panel when
 * settings exist for the next episode. Each panel's callback passes a message object to Share,
 * whose coroutine hands the built text to an Android send intent started from Unity's current
 * activity. Both handlers return false on every path.
 */
using System.Collections;
using Welvalin.App.NativeSharing.Messages;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.UI.Share;
using UnityEngine;
using MessageType = Welvalin.EventSystem.Messages.MessageType;

namespace Welvalin.App.NativeSharing {
    public class NativeSharingManager : MonoSingleton<NativeSharingManager> {
        /// <summary>
        /// This flag is set on the first qualifying achievement and is never cleared in this class,
        /// so later achievements open no panel.
        /// </summary>
        bool _isShareAchievementModalWasOpened;
        void Start() {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.PortalCompleted, PortalCompletedHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.AchievmentComplete, AchievmentCompleteHandler, ListenerPriority.MiddleLevel);
        }

        bool AchievmentCompleteHandler(IMessage message) {
            var achievmentCompleteMessage = (AchievmentCompleteMessage)message;
            if (_isShareAchievementModalWasOpened || !achievmentCompleteMessage.Achievment.NeedShare()) {
                return false;
            }
            _isShareAchievementModalWasOpened = true;
            CompletedAcievementPanel.Open(() => { Share(new AchievementCompletedMessage()); });
            return false;
        }

        bool PortalCompletedHandler(IMessage message) {
            var portalCompletedMessage = (PortalCompletedMessage)message;
            // For example, finishing episode 3 checks for settings of episode 4 and passes 4 to
            // the panel.
            var nextEpisodeId = portalCompletedMessage.EpisodeId + 1;
            if (MapManager.SettingsController.IsEpisodeSettingsExists(nextEpisodeId)) {
                NewWorldPanel.Open(nextEpisodeId, () => { Share(new NewWorldOpenedMessage()); });
            }
            return false;
        }

        void OnDisable() {
            // With no MessagingSystem instance there is nothing to remove from, and calling
            // through null would throw.
            if (MonoSingleton<MessagingSystem>.Instance == null) {
                return;
            }
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.PortalCompleted, PortalCompletedHandler,
                ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.AchievmentComplete, AchievmentCompleteHandler, ListenerPriority.MiddleLevel);
        }

        public void Share(IBaseMessage message) {
            StartCoroutine(ShareTextMessage(message.BuildMessage()));
        }

        IEnumerator ShareTextMessage(string shareText) {
            // The Android calls run only after the current frame has finished rendering.
            yield return new WaitForEndOfFrame();

            AndroidJavaClass intentClass =
                new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject =
                new AndroidJavaObject("android.content.Intent");
            // Builds an ACTION_SEND intent of type text/plain that carries the text as EXTRA_TEXT.
            // The Intent setters return the intent, hence Call<AndroidJavaObject>.
            intentObject.Call<AndroidJavaObject>("setAction",
                intentClass.GetStatic<string>("ACTION_SEND"));
            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra",
                intentClass.GetStatic<string>("EXTRA_TEXT"), shareText);

            AndroidJavaClass unity =
                new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity =
                unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
    }
}

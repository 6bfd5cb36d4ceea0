/*
 * Pays out pending player rewards when the messaging system reports that a dialog finished
 * (DialogComplete) or had nothing to show (DialogNothingToShow). Each message handles at most one
 * reward. The handler takes the next reward and finds the level controller for that reward's level
 * in the episode scene. It then spawns flying resources from that level's transform for each
 * positive amount and passes the reward to TakeReward. OnEnable and OnDisable subscribe and
 * unsubscribe with the same handler and priority, so the pair must stay matched.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.FlyingResources;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Panels.Rewards
{
    public class RewardsController : MonoBehaviour
    {
        #region UNITY_METHODS

        private void OnEnable()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogNothingToShow,
                MessageHandler, ListenerPriority.MiddleLevel);

            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.DialogComplete,
                MessageHandler, ListenerPriority.MiddleLevel);
        }

        private void OnDisable()
        {
            // The singleton may already be gone during scene teardown, so removal happens only
            // while the instance still exists.
            if (MonoSingleton<MessagingSystem>.Instance)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogNothingToShow,
                    MessageHandler, ListenerPriority.MiddleLevel);

                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.DialogComplete,
                    MessageHandler, ListenerPriority.MiddleLevel);
            }
        }

        #endregion

        #region PRIVATE_FUNCTIONS

        /// <summary>
        /// Returns false on every path, whether or not a reward was paid out.
        /// </summary>
        private bool MessageHandler(IMessage message)
        {
            if (Game.Player.RewardToTakeCount <= 0)
            {
                return false;
            }

            RewardToTake rewardToTake = Game.Player.TakeNextReward();

            EpisodeSceneController episode = FindObjectOfType<EpisodeSceneController>();
            // TakeReward below runs only after a live level controller is found for the reward's
            // level, so an unknown or destroyed level skips both the spawn and TakeReward.
            if (!episode.LevelControllers.TryGetValue(rewardToTake.LevelId, out LevelController levelController) ||
                levelController == null)
            {
                return false;
            }

            Transform source = levelController.transform;
            foreach (var reward in rewardToTake.Rewards)
            {
                // Zero or negative amounts spawn nothing, though the reward is still passed to
                // TakeReward.
                if (reward.Value > 0)
                {
                    MonoSingleton<FlyingResourcesManager>.Instance.Spawn(reward.Value, reward.ResourceType, source);
                }
            }

            Game.Player.TakeReward(rewardToTake);

            return false;
        }
        #endregion
    }
}

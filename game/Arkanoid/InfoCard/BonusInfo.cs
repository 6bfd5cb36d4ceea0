/*
 * Defines the bonus info card and the controller that presents it once a bonus mode is known. Init
 * stores the mode. Show then checks the mode and the player's seen cards, and only after both pass
 * does it hand an opener delegate to the level message manager.
 */
using System;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.ArkanoidLevel.InfoCard;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    [Serializable]
    public class BonusInfo : BaseInfo
    {
        #region Overrides of BaseInfo

        public override string GetName()
        {
            return "Bonus";
        }

        #endregion
    }

    public class BonusInfoController : BaseInfoController
    {
        [SerializeField] private BonusInfo _bonuseInfo;

        private BonusMode _bonusMode;

        #region Overrides of BaseInfoController

        public void Init(BonusMode bonusMode)
        {
            _bonusMode = bonusMode;
        }

        /// <summary>
        /// Returns false with no side effects when the mode is None or Player.IsShowedInfoCards
        /// reports the card. Otherwise it enqueues the action message first, then passes Open with
        /// onComplete forwarded, so the manager learns when the card closes.
        /// </summary>
        public override bool Show()
        {
            if (_bonusMode == BonusMode.None)
            {
                return false;
            }

            if (Player.IsShowedInfoCards(_bonuseInfo))
            {
                return false;
            }
            
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new ActionPerformedMessage(UserAction.InfoCardBonusShowed), 0);
            Level.LevelMessagesManager.Show(LevelMessageType.InfoCard, delegate(Action onComplete)
            {
                Open(_bonuseInfo, onComplete);
            });

            return true;
        }

        #endregion
    }
}

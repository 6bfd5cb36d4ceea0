/*
 * Defines the combo info card and a controller that presents it while the player has not yet seen
 * it. Show enqueues an ActionPerformedMessage carrying InfoCardBonusShowed, then gives the level
 * message manager a delegate that opens the card and forwards onComplete.
 */
using System;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.EventSystem.Messages;
using Welvalin.Enums;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.EventSystem;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    [Serializable]
    public class ComboInfo : BaseInfo
    {
        public override string GetName()
        {
            return "Combo";
        }
    }

    public class ComboInfoController : BaseInfoController
    {
        [SerializeField] private ComboInfo _comboInfo;

        public void Init()
        {
        }

        /// <summary>
        /// Returns false with no side effects when the card is already seen, which lets
        /// InfoCardController fall through to the brick cards.
        /// </summary>
        public override bool Show()
        {
            if (Player.IsShowedInfoCards(_comboInfo))
            {
                return false;
            }

            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new ActionPerformedMessage(UserAction.InfoCardBonusShowed), 0);
            Level.LevelMessagesManager.Show(LevelMessageType.InfoCard, delegate(Action onComplete)
            {
                Open(_comboInfo, onComplete);
            });

            return true;
        }
    }

}

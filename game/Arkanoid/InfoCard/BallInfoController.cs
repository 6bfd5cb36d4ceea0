/*
 * Queues an info card for each configured ball the player owns but has not yet seen. Each card is
 * registered with the level's message manager, which opens it through the completion callback when
 * its turn comes. Show returns true when at least one card was queued.
 */
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class BallInfoController : BaseInfoController
    {
        [SerializeField] private BallInfo[] _ballsInfo;

        public override bool Show()
        {
            var skip = false;
            
            foreach (var info in _ballsInfo)
            {
                if(Player.IsShowedInfoCards(info) || Player.GetBallCount(info.BallCategory) <= 0)
                    continue;

                if (info.BallCategory == Balls.Enums.BallCategory.Fire)
                {
                    // A fire ball card also enqueues an action message at the moment it is queued.
                    MessagingSystem.Instance.EnqueueMessage(new ActionPerformedMessage(UserAction.InfoCardFireballShowed));
                }
                
                Level.LevelMessagesManager.Register(LevelMessages.Enums.LevelMessageType.InfoCard, onComplete => {
                    Open(info, onComplete);
                });

                skip = true;
            }

            return skip;
        }
    }
}

/*
 * Queues an info card for every configured level object that the player has not seen and whose tag
 * is present on a scene object. Each match is registered with the level message manager, which
 * receives an opener delegate that forwards onComplete.
 */
using System;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.ArkanoidLevel.InfoCard;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class LevelObjectInfoController : BaseInfoController
    {
        [SerializeField] private LevelObjectInfo[] _levelObjectsInfo;

        #region Overrides of BaseInfoController

        /// <summary>
        /// Returns true if at least one card was registered, which stops InfoCardController's
        /// camera-ready chain.
        /// </summary>
        public override bool Show()
        {
            var isShowing = false;
            foreach (var levelObjectInfo in _levelObjectsInfo)
            {
                if (Player.IsShowedInfoCards(levelObjectInfo))
                {
                    continue;
                }

                // GameObject.FindWithTag returns only active objects, so an inactive tagged object
                // does not trigger its card.
                if (GameObject.FindWithTag(levelObjectInfo.LevelObjectTag) == null)
                {
                    continue;
                }

                Level.LevelMessagesManager.Register(LevelMessageType.InfoCard, delegate(Action onComplete)
                {
                    Open(levelObjectInfo, onComplete);
                });
                isShowing = true;
            }
            return isShowing;
        }

        #endregion
    }

}

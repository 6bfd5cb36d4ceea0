/*
 * Defines the resource info card and a controller that shows it only when MapManager allows
 * resource drops and the player has not seen it. A TutorDialog6 log is sent with true when the
 * card is handed to the level message manager and with false once the card closes.
 */
using System;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Services.DevToDevStatistic;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    [Serializable]
    public class ResourceInfo : BaseInfo
    {
        /// <summary>
        /// Exposed statically so other code can refer to the card's name without an instance;
        /// GetName returns this same value.
        /// </summary>
        public static readonly string Name = "Resource";

        #region Overrides of BaseInfo

        public override string GetName()
        {
            return Name;
        }

        #endregion
    }
    
    public class ResourceInfoController : BaseInfoController
    {
        [SerializeField] private ResourceInfo _resourceInfo;

        #region Overrides of BaseInfoController

        public override bool Show()
        {
            if (!MapManager.CanDropResources())
            {
                return false;
            }

            if (Player.IsShowedInfoCards(_resourceInfo))
            {
                return false;
            }

            MonoSingleton<DevToDevController>.Instance.SendNpe_TutorialLog("TutorDialog6", true);
            Level.LevelMessagesManager.Show(LevelMessageType.InfoCard, delegate(Action onComplete)
            {
                // The wrapping callback sends the closing log before onComplete, so the log goes
                // out before the manager is told the card is done.
                Open(_resourceInfo, delegate
                {
                    MonoSingleton<DevToDevController>.Instance.SendNpe_TutorialLog("TutorDialog6", false);
                    onComplete.Invoke();
                });
            });

            return true;
        }

        #endregion
    }
}

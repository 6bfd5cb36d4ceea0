/*
 * Queues one info card per distinct brick type in the level that the player has not yet seen. Init
 * supplies the level's bricks. Show walks them, matches each against the serialized BrickInfo
 * entries and registers an opener with the level message manager. The Simple4 card also sends a
 * tutorial log when it is registered and again when it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Bricks;
using Welvalin.Bricks.Enums;
using Welvalin.Services.DevToDevStatistic;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class BrickInfoController : BaseInfoController
    {
        [SerializeField] private BrickInfo[] _bricksInfo;

        private Brick[] _bricks;

        #region Overrides of BaseInfoController

        public void Init(Brick[] bricks)
        {
            _bricks = bricks;
        }

        /// <summary>
        /// Example: bricks Simple4, Simple4, Stone, with unseen entries for both types, give two
        /// registrations, because showedBricks makes the loop skip the second Simple4. Returns true
        /// if at least one card was registered. Init must run first, or _bricks is null and the
        /// loop throws.
        /// </summary>
        public override bool Show()
        {
            var showedBricks = new List<BrickName>();
            var isShowing = false;
            foreach (var brick in _bricks)
            {
                var info = _bricksInfo.FirstOrDefault(x => x.BrickName == brick.BrickName && !Player.IsShowedInfoCards(x));
                if (info == null || showedBricks.Contains(info.BrickName))
                {
                    continue;
                }
                
                OnShow(info, true);
                
                showedBricks.Add(brick.BrickName);
                Level.LevelMessagesManager.Register(LevelMessageType.InfoCard, delegate(Action onComplete)
                {
                    Open(info, delegate
                    {
                        // The closing log is sent before onComplete, so it goes out before the
                        // manager is told the card is done.
                        OnShow(info, false);
                        onComplete.Invoke();
                    });
                });
                isShowing = true;
            }
            return isShowing;
        }

        #endregion

        /// <summary>
        /// Only Simple4 produces a tutorial log; the flag is true at registration and false from
        /// the close callback.
        /// </summary>
        private void OnShow(BrickInfo info, bool showing)
        {
            if (info.BrickName == BrickName.Simple4)
            {
                MonoSingleton<DevToDevController>.Instance.SendNpe_TutorialLog("TutorDialog7", showing);
            }
        }
    }
}

/*
 * Presents the first unseen spell info card that matches a given spell category and reports back
 * through a callback from the caller. Init stores the category and the callback. Show must come
 * after Init, because it invokes the callback and would throw on a null one.
 */
using System;
using System.Linq;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class SpellInfoController : BaseInfoController
    {
        [SerializeField] private SpellInfo[] _spellsInfo;
        
        private SpellCategory _spellCategory;
        private Action _onCloseOrNotFound;

        #region Overrides of BaseInfoController

        public void Init(SpellCategory spellCategory, Action onCloseOrNotFound)
        {
            _spellCategory = spellCategory;
            _onCloseOrNotFound = onCloseOrNotFound;
        }

        public override bool Show()
        {
            // When nothing matches, the callback runs at once and no card is queued, so the caller
            // can continue without waiting.
            var spellInfo = _spellsInfo.FirstOrDefault(x => x.SpellCategory == _spellCategory && !Player.IsShowedInfoCards(x));
            if (spellInfo == null)
            {
                _onCloseOrNotFound.Invoke();
                return false;
            }
            
            Level.LevelMessagesManager.Show(LevelMessageType.InfoCard, delegate(Action onComplete)
            {
                Open(spellInfo, onComplete);
            });
            
            return true;
        }

        /// <summary>
        /// Invokes the same callback after the base close logic, so a card that was found also
        /// reports back once it closes.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            _onCloseOrNotFound.Invoke();
        }

        #endregion
    }
}

/*
 * Routes level events to the individual info card controllers. On enable it finds the Level, waits
 * for its flying camera to report ready, and listens for bonus and resource appearance messages;
 * spell cards are triggered from outside through OnSpellActivation. When the camera is ready,
 * controllers are tried in a fixed order, and the first one that returns true ends the chain. Each
 * appearance handler removes its own listener after its first message, so it fires at most once
 * per enable.
 */
using System;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Arkanoid.InfoCard
{
    public class InfoCardController : MonoBehaviour
    {
        [SerializeField] private SpellInfoController _spellInfoController;
        [SerializeField] private BrickInfoController _brickInfoController;
        [SerializeField] private BonusInfoController _bonusInfoController;
        [SerializeField] private LevelObjectInfoController _levelObjectInfoController;
        [SerializeField] private ResourceInfoController _resourceInfoController;
        [SerializeField] private ComboInfoController _comboInfoController;

        private Level _level;
        
        /// <summary>
        /// The spell controller invokes onCloseOrNotFound either at once, when no unseen card
        /// matches, or after its card closes.
        /// </summary>
        public void OnSpellActivation(SpellCategory spellCategory, Action onCloseOrNotFound)
        {
            _spellInfoController.Init(spellCategory, onCloseOrNotFound);
            _spellInfoController.Show();
        }

        private void OnEnable()
        {
            // If no Level exists, _level is null and the next line throws a
            // NullReferenceException.
            _level = FindObjectOfType<Level>();
            _level.FlyingCameraController.OnCameraReady += FlyingCameraControllerOnOnCameraReady;
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.BonusAppeared, BonusAppearedHandler, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.ResourceAppeared, ResourceAppearedHandler, ListenerPriority.MiddleLevel);
        }

        private bool BonusAppearedHandler(IMessage message)
        {
            var bonusAppearedMessage = (BonusAppearedMessage) message;
            _bonusInfoController.Init(bonusAppearedMessage.BonusMode);
            _bonusInfoController.Show();
            // Because the listener is removed here, only the first bonus in an enable cycle can
            // lead to the card; later bonuses are ignored.
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BonusAppeared, BonusAppearedHandler, ListenerPriority.MiddleLevel);
            return false;
        }

        private bool ResourceAppearedHandler(IMessage message)
        {
            _resourceInfoController.Show();
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.ResourceAppeared, ResourceAppearedHandler, ListenerPriority.MiddleLevel);
            return false;
        }

        private void FlyingCameraControllerOnOnCameraReady()
        {
            // The combo card is tried only when the house settings Id equals 2; if it returns
            // false, the chain continues to the bricks.
            if (_level.HouseModel.Settings.Id == 2)
            {
                if (_comboInfoController.Show())
                {
                    return;
                }
            }
            
            // The brick list is taken when the camera becomes ready, so bricks added later are not
            // considered.
            _brickInfoController.Init(_level.GetBricks());
            if (_brickInfoController.Show())
            {
                return;
            }

            if (_levelObjectInfoController.Show())
            {
                return;
            } 
            
            // The resource card comes last, and its result is ignored because nothing follows it.
            _resourceInfoController.Show();
            
        }

        private void OnDisable()
        {
            _level.FlyingCameraController.OnCameraReady -= FlyingCameraControllerOnOnCameraReady;
            
            // Removal is skipped when the messaging Instance is null. The handlers may already
            // have removed themselves, so these calls can repeat an earlier removal.
            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.BonusAppeared, BonusAppearedHandler, ListenerPriority.MiddleLevel);
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.ResourceAppeared, ResourceAppearedHandler, ListenerPriority.MiddleLevel);
            }
        }
    }
}

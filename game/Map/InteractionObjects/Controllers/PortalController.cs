/*
 * Drives a map portal's animation, camera moves and touch flow from the state held in its
 * PortalModel. OnEnable refreshes the model, copies its state to the animator and subscribes to
 * three sources: finger taps, the model's state-change event and building-completed messages.
 * OnDisable removes those subscriptions. A tap opens the worlds modal when the portal is working
 * and a camera move plus popup otherwise. A state change runs a chain: camera to the portal, input
 * locked, a wait for most of the "collected" clip, an optional dialog, then the camera to the
 * house and input unlocked. The chain ends by sending a completion message and invoking the
 * one-shot callback. UpdateState stores the return point and callback that MoveCameraToHouse and
 * SendWorkingMessage later read and clear.
 */
using System;
using System.Collections;
using DG.Tweening;
using FMODUnity;
using I2.Loc;
using Lean.Touch;
using Welvalin.App;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models.Portal;
using Welvalin.Map.InteractionObjects.UI.Worlds;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Shared.Scripts.Panels;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    public class PortalController : MonoBehaviour
    {
        /// <summary>
        /// Source of the portal state; its State feeds both animator parameters and picks the state
        /// item and clip used after a change.
        /// </summary>
        [SerializeField] private PortalModel _model;

        [SerializeField] private Animator _animator;

        [SerializeField] private Transform _portalTransform;
        [SerializeField] private Transform _popupAnchor;
        [SerializeField] private Animator _portalAnimator;

        [SerializeField, EventRef]
        private string portal_explosion;

        [SerializeField, EventRef]
        private string portal_part_flying;

        [SerializeField, EventRef]
        private string portal_part_impact;

        [SerializeField, EventRef]
        private string map_land_level;

        /// <summary>
        /// Parameter ids are hashed once and reused, so animator calls skip string lookups.
        /// </summary>
        private static readonly int AnimatorOpenIntParam = Animator.StringToHash("open");
        private static readonly int AnimatorStateIntParam = Animator.StringToHash("state");
        private static readonly int PortalAnimatorTapTriggerParam = Animator.StringToHash("Tap");

        /// <summary>
        /// GetCollectedClipLength fills this with the current state, so state 2 looks up the clip
        /// "collected2".
        /// </summary>
        private const string AnimatorCollectedClipName = "collected{0}";

        private EpisodeSceneController _episodeController;

        private ScrollableCamera _scrollableCamera;

        private Transform _houseTransform;

        private Action _onComplete;

        /// <summary>
        /// The same tag is passed to DisableInput and EnabledInput, so the unlock in
        /// MoveCameraToHouse matches the lock taken in OnPortalStateChanged.
        /// </summary>
        private const string DisabledTag = "PortalController";
        
        /// <summary>
        /// Lazily finds the camera on first use. Unity's bool check treats a destroyed cached
        /// object as false, so a destroyed camera is looked up again.
        /// </summary>
        private ScrollableCamera ScrollableCamera =>
            _scrollableCamera ? _scrollableCamera : _scrollableCamera = FindObjectOfType<ScrollableCamera>();
        
        private EpisodeSceneController EpisodeSceneController =>
            _episodeController ? _episodeController : _episodeController = FindObjectOfType<EpisodeSceneController>();
        
        /// <summary>
        /// Compares the stored State with what CalculateState returns now.
        /// </summary>
        public bool IsStateCanBeUpdated() => _model.State != _model.CalculateState();

        /// <summary>
        /// The delay passes first, then the return point and callback are stored before Refresh, so
        /// the camera chain that follows a state change can read them.
        /// </summary>
        public IEnumerator UpdateState(Action onComplete, Transform returnPoint, float delay = 0f)
        {
            yield return new WaitForSeconds(delay);
            _houseTransform = returnPoint;
            _onComplete = onComplete;
            _model.Refresh();
        }

        private void OnEnable()
        {
            // Refresh runs before State is read, so the animator starts from the model's current
            // state.
            _model.Refresh();
            _animator.SetInteger(AnimatorStateIntParam, _model.State);
            LeanTouch.OnFingerTap += OnTap;
            _model.OnStateChanged += OnPortalStateChanged;
            MonoSingleton<MessagingSystem>.Instance.AddListener(EventSystem.Messages.MessageType.AfterInteractionBuildingCompleted,
                HandleAfterInteractionBuildingCompletedEvent);
        }

        private void OnTap(LeanFinger finger)
        {
            // Taps that do not hit this object are ignored; every tap that does hit it also fires
            // the portal's "Tap" trigger.
            if (!TouchHelper.IsTapOnObject(finger, transform))
                return;
            
            _portalAnimator.SetTrigger(PortalAnimatorTapTriggerParam);
            
            if (_model.IsWorking())
            {
                WorldsModal.Show();
            }
            else
            {
                StartCoroutine(ShowPopup());
            }
        }

        private void OnDisable()
        {
            LeanTouch.OnFingerTap -= OnTap;
            _model.OnStateChanged -= OnPortalStateChanged;

            if (MonoSingleton<MessagingSystem>.Instance == null)
                return;
            
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(EventSystem.Messages.MessageType.AfterInteractionBuildingCompleted,
                HandleAfterInteractionBuildingCompletedEvent);
        }

        /// <summary>
        /// The camera starts moving toward the anchor, and 0.2 seconds later the localized popup
        /// opens at the anchor's world position.
        /// </summary>
        private IEnumerator ShowPopup()
        {
            ScrollableCamera.MoveCameraToTarget(_popupAnchor);
            yield return new WaitForSeconds(0.2f);
            MonoSingleton<PanelsManager>.Instance.ShowPopup(ScriptLocalization.Main.popup_portal_destroy, _popupAnchor.position, gameObject);
        }

        /// <summary>
        /// Reads _model.State rather than the newState argument. The rest of the chain runs only
        /// after the camera reaches the portal.
        /// </summary>
        private void OnPortalStateChanged(int newState)
        {
            _animator.SetInteger(AnimatorOpenIntParam, _model.State);
            ScrollableCamera.MoveCameraToTarget(_portalTransform, null, true, () =>
            {
                var stateItem = _model.GetStateItemByStateId(_model.State);
                // A state with no matching item stops the chain here, before input is locked, so
                // no unlock is needed.
                if (stateItem == null) return;
                
                TouchInputSwitcher.DisableInput(DisabledTag, 10f);

                // Both branches wait 80% of the collected clip. A positive DialogId shows that
                // dialog first and moves the camera on its close; otherwise the camera goes
                // straight to the house.
                if (stateItem.DialogId > 0)
                {
                    StartCoroutine(WaitForSecondsAndDo(GetCollectedClipLength(), () =>
                    {
                        ShowStateItemDialog(stateItem);
                    }));
                }
                else
                {
                    StartCoroutine(WaitForSecondsAndDo(GetCollectedClipLength(), MoveCameraToHouse));
                }
            }, true);
        }

        private void ShowStateItemDialog(PortalStateItem stateItem)
        {
            // The dialog result is ignored; closing the dialog always continues to the house
            // camera move.
            MonoSingleton<DialogsController>.Instance.ShowDialog(stateItem.DialogId, _ => MoveCameraToHouse());
        }
        
        private IEnumerator WaitForSecondsAndDo(float delay, Action callback)
        {
            yield return new WaitForSeconds(delay);
            callback.Invoke();
        }
        
        /// <summary>
        /// Input is unlocked first, so it is released even when no return point was stored and the
        /// camera move is skipped.
        /// </summary>
        private void MoveCameraToHouse()
        {
            TouchInputSwitcher.EnabledInput(DisabledTag);

            if (_houseTransform == null)
            {
                SendWorkingMessage();
                return;
            }
            
            ScrollableCamera.MoveCameraToTarget(_houseTransform, null, true, SendWorkingMessage);
        }
        
        /// <summary>
        /// The completion message goes out only when the model reports working. The callback is
        /// cleared after running, so one UpdateState call triggers it at most once, and the return
        /// point is cleared for the next cycle.
        /// </summary>
        private void SendWorkingMessage()
        {
            if (_model.IsWorking())
            {
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                    new PortalCompletedMessage(EpisodeSceneController.EpisodeId));
            }

            if (_onComplete != null)
            {
                _onComplete();
                _onComplete = null;
            }

            _houseTransform = null;
        }

        /// <summary>
        /// Refreshes the model when the completed building's alias matches the alias of any
        /// InteractionBuildingWorking condition. Several matching items cause several refreshes.
        /// The method always returns false.
        /// </summary>
        private bool HandleAfterInteractionBuildingCompletedEvent(EventSystem.Messages.IMessage message)
        {
            var afterInteractionBuildingCompletedMessage = (EventSystem.Messages.AfterInteractionBuildingCompletedMessage) message;
            for (int i = 0; i < _model.StateItems.Length; i++)
            {
                if (_model.StateItems[i].ConditionType != PortalStateConditionType.InteractionBuildingWorking)
                    continue;
                
                var condition = (Models.Portal.Conditions.InteractoinBuildingWorkingCondition) _model.StateItems[i].Condition;
                if (condition.ObjectAlias == afterInteractionBuildingCompletedMessage.ObjectAlias)
                {
                    _model.Refresh();
                }
            }
            
            return false;
        }

        /// <summary>
        /// Example: a 2.5 second clip for the current state gives a 2 second wait.
        /// </summary>
        private float GetCollectedClipLength() => _animator.ClipLength(string.Format(AnimatorCollectedClipName, _model.State)) * .8f;

        #region sound
        /// <summary>
        /// Each public sound method plays one serialized FMOD event as a one-shot.
        /// </summary>
        public void OnIslandeActivete()
        {
            RuntimeManager.PlayOneShot(map_land_level);
        }
        public void OnCollectItemFlySound()
        {
            RuntimeManager.PlayOneShot(portal_part_flying);
        }
        public void OnCollectItemImpactSound()
        {
            RuntimeManager.PlayOneShot(portal_part_impact);
        }
        public void OnPortalExposionSound()
        {
            RuntimeManager.PlayOneShot(portal_explosion);
        }
        #endregion
        
    }
}

/*
 * Drives a map object that blocks progress through its Disabled, Damaged and Working states. Start
 * looks up the model by Alias, shows the visuals for its status and subscribes to status changes;
 * OnDisable removes that subscription. Taps open a localized description popup or the repair
 * modal, depending on status. A status change toggles the HiddenObjects list, swaps the popup and
 * repair icon, starts the repair sequence and saves. Each popup or modal coroutine first moves the
 * camera and waits 0.2 seconds.
 */
using System;
using System.Collections;
using I2.Loc;
using Lean.Touch;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.UI;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    /// <summary>
    ///     Контроллер уровневого барьерного объекта. Снос стены/открытие пещеры
    /// </summary>
    public class LevelBlockerController : InteractionObjectBaseController
    {
        /// <summary>
        /// Optional anchor; when set, the repair modal's callback pans the camera here 2 seconds
        /// later.
        /// </summary>
        [SerializeField] private Transform _decorationIconAnchor;
        /// <summary>
        /// Optional anchor; when set, the camera pans here before the repair animation and
        /// StartRepairing waits 1 second instead of 0.
        /// </summary>
        [SerializeField] private Transform _repairPoint;
        /// <summary>
        /// Each entry's object is hidden exactly while the model's status equals that entry's
        /// Status, and shown otherwise.
        /// </summary>
        [SerializeField] private HiddenObjects[] _hiddenObjectses;

        /// <summary>
        /// Popup opened by the last Disabled or Working tap; it is closed when the status moves to
        /// Damaged or Working.
        /// </summary>
        private DummyPopUpPanel _infoPopup;

        private RepairInfoIcon _repairInfoIcon;

        /// <summary>
        /// Typed view of the base model; a null lookup result casts to null, which Start checks.
        /// </summary>
        private LevelBlockerObject Model
        {
            get { return (LevelBlockerObject) base.Model; }
            set { base.Model = value; }
        }

        protected override void Start()
        {
            base.Start();
            Model = (LevelBlockerObject) MapManager.GetInteractionObjectByAlias(Alias);
            // Without a model for this Alias, setup stops here: no visuals are set and no status
            // events are received.
            if (Model == null) return;
            EnableGameObjectByStatus(Model.Status);
            EnableVisibleObjects();
            // This subscription is undone in OnDisable.
            Model.OnStatusChanged += ModelStatusChanged;

            switch (Model.Status)
            {
                // Only Damaged needs setup at load, namely a repair icon carrying the repair
                // price.
                case InteractionObjectStatus.Damaged:
                    _repairInfoIcon = InitRepairInfoIcon();
                    _repairInfoIcon.Open();
                    break;
            }
        }

        private void EnableVisibleObjects()
        {
            if (_hiddenObjectses == null) return;
            for (var i = 0; i < _hiddenObjectses.Length; i++)
                _hiddenObjectses[i].Object.gameObject.SetActive(!(_hiddenObjectses[i].Status == Model.Status));
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (Model != null)
            {
                Model.OnStatusChanged -= ModelStatusChanged;
            }
        }

        protected override void OnTap(LeanFinger finger)
        {
            // Taps off this object are ignored. While Working, a tap whose ray lands on another
            // interaction object is also ignored, so that object handles it instead.
            if (!TouchHelper.IsTapOnObject(finger, transform) || (Model.IsWorking() && CheckIfClickedOnEmbeddedObject(finger)))
                return;

            PlayTapAnimation(Model.Status);

            switch (Model.Status)
            {
                case InteractionObjectStatus.Disabled:
                case InteractionObjectStatus.Working:
                    // Disabled and Working share one handler; ShowPopup picks the localization key
                    // by status.
                    StartCoroutine(ShowPopup(Model.Status));
                    break;
                case InteractionObjectStatus.Damaged:
                    StartCoroutine(ShowBuildingModal());
                    break;
            }

            // base.OnTap runs after the status handling for every tap that passes the guard.
            base.OnTap(finger);
        }
        
        protected override void ModelStatusChanged(InteractionObjectStatus status)
        {
            base.ModelStatusChanged(status);
            // Visibility is refreshed first so hidden objects follow the new status before the
            // status-specific steps run.
            EnableVisibleObjects();
            switch (status)
            {
                case InteractionObjectStatus.Damaged:
                    if (_infoPopup != null) _infoPopup.Close();
                    _repairInfoIcon = InitRepairInfoIcon();
                    _repairInfoIcon.Open();
                    break;


                // Reaching Working closes the popup and the repair icon, plays the upgrade music
                // and starts the repair coroutine.
                case InteractionObjectStatus.Working:
                    if (_infoPopup != null) _infoPopup.Close();
                    if (_repairInfoIcon != null) _repairInfoIcon.Close();
                    PlayUpgradeMusic();
                    StartCoroutine(StartRepairing());
                    break;


                // Any other status, including Disabled, throws here, so SaveAll below is not
                // reached for it.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // Persists the game after each handled status change.
            SaveManager.SaveAll();
        }

        private IEnumerator ShowPopup(InteractionObjectStatus objectStatus)
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            // The camera move starts before this 0.2 second wait, and the popup opens at
            // PopupAnchor afterwards.
            yield return new WaitForSeconds(0.2f);
            var key = objectStatus == InteractionObjectStatus.Disabled ? Model.Settings.DisabledDescriptionLocalizationKey : Model.Settings.WorkingDescriptionLocalizationKey;
            _infoPopup = PanelsManager.Instance.ShowPopup(ScriptLocalization.Get(key), PopupAnchor.position, gameObject);
        }

        private IEnumerator ShowBuildingModal()
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            yield return new WaitForSeconds(0.2f);
            // The callback given to the modal schedules a camera move only when a decoration
            // anchor is set.
            RepairInteractionObjectModal.Show(Model, () =>
            {
                if (_decorationIconAnchor != null)
                {
                    StartCoroutine(MoveCameraToStone());
                }
            });
        }

        private IEnumerator StartRepairing()
        {
            // The delay is 1 second when there is a repair point, giving the camera time to pan
            // there, and 0 otherwise.
            var delay = _repairPoint == null ? 0 : 1;
            if(_repairPoint != null) ScrollableCamera.MoveCameraToTarget(_repairPoint);
            yield return new WaitForSeconds(delay);
            // The repair animation is enabled only after that wait.
            RepairAnimator.enabled = true;
        }
        
        private IEnumerator MoveCameraToStone()
        {
            yield return new WaitForSeconds(2f);
            ScrollableCamera.MoveCameraToTarget(_decorationIconAnchor);
        }


        private RepairInfoIcon InitRepairInfoIcon()
        {
            // Instantiates the icon prefab from the episode config under the world-space canvas.
            // It starts inactive, sits at IconAnchor with zero rotation and unit scale, and the
            // caller then calls Open.
            var repairInfoIcon = Instantiate(EpisodeSceneController.EpisodeConfig.RepairInfoIcon.transform, EpisodeSceneController.WorldSpaceCanvas.transform);
            repairInfoIcon.name = name + "_repairIcon";
            repairInfoIcon.gameObject.SetActive(false);
            repairInfoIcon.position = IconAnchor.position;
            repairInfoIcon.localEulerAngles = Vector3.zero;
            repairInfoIcon.localScale = Vector3.one;

            var infoIcon = repairInfoIcon.GetComponent<RepairInfoIcon>();
            // Init receives the repair price from the model settings.
            infoIcon.Init(Model.Settings.RepairPrice);
            return infoIcon;
        }
        
        private bool CheckIfClickedOnEmbeddedObject(LeanFinger finger)
        {
            // Casts the finger's ray at unlimited range against the layers returned by
            // TouchHelper.LayerMaskByName.
            var isHitted = Physics.Raycast(finger.GetRay(), out var hit, Mathf.Infinity, TouchHelper.LayerMaskByName());
            if (!isHitted) return false;
            var checkType = hit.transform.GetComponentInParent<InteractionObjectBaseController>();
            // GetComponentInParent also finds a controller on the hit object itself. The result is
            // true when the hit object has an interaction controller on itself or a parent and is
            // not this GameObject, so a child of this object also counts.
            if (checkType) return hit.transform.gameObject != gameObject;
            return false;
        }
    }

    /// <summary>
    /// Inspector pair that binds an object to the status during which it stays hidden.
    /// </summary>
    [Serializable]
    public class HiddenObjects
    {
        public InteractionObjectStatus Status;
        public Transform Object;
    }
}

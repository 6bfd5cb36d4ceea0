/*
 * Drives the obelisk map object. Start looks up its model by Alias, shows the status visuals,
 * subscribes to status changes and puts up a repair icon when Damaged. A tap plays the tap
 * animation and then shows a lock popup when the settings' EpisodeId is not 2. Otherwise it acts
 * on status: a description popup when Disabled, the repair modal when Damaged, and
 * BuyFireBuffModal when Working. A status change closes the earlier UI, then either adds the
 * repair icon or starts the repair animation and music, and finally saves.
 */
using System;
using System.Collections;
using I2.Loc;
using Lean.Touch;
using Welvalin.Map.CookingSlots.UI.Modals;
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
    ///     Контроллер объекта обелиск
    /// </summary>
    public class ObeliskController : InteractionObjectBaseController
    {
        /// <summary>
        /// Popup from the last tap; it is closed when the status moves to Damaged or Working.
        /// </summary>
        private DummyPopUpPanel _infoPopup;
        
        private RepairInfoIcon _repairInfoIcon;
        
        /// <summary>
        /// Typed view of the base model; a null lookup result stays null and stops Start early.
        /// </summary>
        private ObeliskObject Model
        {
            get { return (ObeliskObject) base.Model; }
            set { base.Model = value; }
        }

        protected override void Start()
        {
            base.Start();
            Model = (ObeliskObject)MapManager.GetInteractionObjectByAlias(Alias);
            if (Model == null)
            {
                return;
            }
            EnableGameObjectByStatus(Model.Status);
            Model.OnStatusChanged += ModelStatusChanged;
            
            // Only Damaged gets setup at load; the other statuses need none here.
            switch (Model.Status)
            {
                case InteractionObjectStatus.Damaged:
                    _repairInfoIcon = InitRepairInfoIcon();
                    _repairInfoIcon.Open();
                    break;
            }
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
            if (!TouchHelper.IsTapOnObject(finger, transform))
                return;

            PlayTapAnimation(Model.Status);

            // This check runs before the status switch, so any EpisodeId other than 2 shows the
            // same popup whatever the status and returns before base.OnTap.
            if (Model.GetSettings().EpisodeId != 2)
            {
                StartCoroutine(ShowComingSoonPopup());
                return;
            }
            switch (Model.Status)
            {
                case InteractionObjectStatus.Disabled:
                    // Disabled passes locked = true, which shows the
                    // DamagedDescriptionLocalizationKey text. Working uses the default false,
                    // which opens BuyFireBuffModal.
                    StartCoroutine(ShowPopup(true));
                    break;
                case InteractionObjectStatus.Damaged:
                    StartCoroutine(ShowBuildingModal());
                    break;
                case InteractionObjectStatus.Working:
                    StartCoroutine(ShowPopup());
                    break;
                default:
                    // An unlisted status throws before base.OnTap is reached.
                    throw new ArgumentOutOfRangeException();
            }

            base.OnTap(finger);
        }

        protected override void ModelStatusChanged(InteractionObjectStatus status)
        {
            base.ModelStatusChanged(status);
            // This switch has no default case, so any other status goes straight to SaveAll.
            switch (status)
            {
                case InteractionObjectStatus.Damaged:
                    if (_infoPopup != null) _infoPopup.Close();
                    _repairInfoIcon = InitRepairInfoIcon();
                    _repairInfoIcon.Open();
                    break;

                case InteractionObjectStatus.Working:
                    if (_infoPopup != null) _infoPopup.Close();
                    if (_repairInfoIcon != null) _repairInfoIcon.Close();
                    PlayUpgradeMusic();
                    // The repair animation starts right away, with no camera move or delay.
                    RepairAnimator.enabled = true;
                    break;
            }
            SaveManager.SaveAll();
        }

        private IEnumerator ShowComingSoonPopup()
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            yield return new WaitForSeconds(0.2f);
            // Uses a fixed localization key that does not depend on the model settings.
            _infoPopup =  PanelsManager.Instance.ShowPopup(ScriptLocalization.Get("Main/popup_build_arena_ep2_lock"), PopupAnchor.position, gameObject);
        }
        
        private IEnumerator ShowPopup(bool locked = false)
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            yield return new WaitForSeconds(0.2f);
            if (locked)
            {
                // Stored in _infoPopup so a later status change can close it.
                _infoPopup =  PanelsManager.Instance.ShowPopup(ScriptLocalization.Get(Model.Settings.DamagedDescriptionLocalizationKey), PopupAnchor.position, gameObject);
            }
            else
            {
                // BuyFireBuffModal is shown without the model and is not stored in _infoPopup, so
                // status changes do not close it.
                BuyFireBuffModal.Show();
            }
        }

        private IEnumerator ShowBuildingModal()
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            yield return new WaitForSeconds(0.2f);
            RepairInteractionObjectModal.Show(Model);
        }

        private RepairInfoIcon InitRepairInfoIcon()
        {
            // Instantiates the repair icon prefab under the world-space canvas. It starts
            // inactive, sits at IconAnchor with zero rotation and unit scale, and the caller then
            // opens it.
            var repairInfoIcon = Instantiate(EpisodeSceneController.EpisodeConfig.RepairInfoIcon.transform, EpisodeSceneController.WorldSpaceCanvas.transform);
            repairInfoIcon.name = name + "_repairIcon";
            repairInfoIcon.gameObject.SetActive(false);
            repairInfoIcon.position = IconAnchor.position;
            repairInfoIcon.localEulerAngles = Vector3.zero;
            repairInfoIcon.localScale = Vector3.one;

            var infoIcon = repairInfoIcon.GetComponent<RepairInfoIcon>();
            infoIcon.Init(Model.Settings.RepairPrice);
            return infoIcon;
        }
    }
}

/*
 * Drives a decorative building on the map from its interaction model. On Start it looks up the
 * model by Alias, shows the status objects, subscribes to status changes and opens a repair icon
 * if the building is damaged. Taps on the building play the tap animation and then show a
 * description popup for Disabled or Working, or the repair modal for Damaged. Status changes swap
 * the popup and icon, play the upgrade sound on repair and save the game.
 */
using System.Collections;
using I2.Loc;
using Lean.Touch;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.UI;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.UI;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    /// <summary>
    ///     Контроллер декоративного здания
    /// </summary>
    public class DecorationObjectController : InteractionObjectBaseController
    {
        private DummyPopUpPanel _infoPopup;

        private RepairInfoIcon _repairInfoIcon;

        protected override void Start()
        {
            base.Start();
            // If no model matches the Alias, Start stops here, so no status handler is attached
            // and the status objects are left as they are.
            Model = MapManager.GetInteractionObjectByAlias(Alias);
            if (Model == null) return;
            EnableGameObjectByStatus(Model.Status);
            Model.OnStatusChanged += ModelStatusChanged;

            if (Model.IsDamaged())
            {
                _repairInfoIcon = InitRepairInfoIcon();
                _repairInfoIcon.Open();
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
            // LeanTouch reports taps anywhere on screen, so taps that do not hit this object's
            // transform are dropped.
            if (!TouchHelper.IsTapOnObject(finger, transform))
                return;

            PlayTapAnimation(Model.Status);

            switch (Model.Status)
            {
                case InteractionObjectStatus.Disabled:
                case InteractionObjectStatus.Working:
                    StartCoroutine(ShowPopup(Model.Status));
                    break;
                case InteractionObjectStatus.Damaged:
                    StartCoroutine(ShowBuildingModal());
                    break;
            }

            base.OnTap(finger);
        }

        protected override void ModelStatusChanged(InteractionObjectStatus status)
        {
            base.ModelStatusChanged(status);
            switch (status)
            {
                case InteractionObjectStatus.Damaged:
                    if (_infoPopup != null) _infoPopup.Close();
                    _repairInfoIcon = InitRepairInfoIcon();
                    _repairInfoIcon.Open();
                    break;

                // When repair finishes, any open popup and repair icon are closed before the sound
                // plays and the repair animator is switched on.
                case InteractionObjectStatus.Working:
                    if (_infoPopup != null) _infoPopup.Close();
                    if (_repairInfoIcon != null) _repairInfoIcon.Close();
                    PlayUpgradeMusic();
                    RepairAnimator.enabled = true;
                    break;
            }
            // Saves after every status change, including statuses that have no case above.
            SaveManager.SaveAll();
        }

        private IEnumerator ShowPopup(InteractionObjectStatus objectStatus)
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            yield return new WaitForSeconds(0.2f);
            var key = objectStatus == InteractionObjectStatus.Disabled ? Model.Settings.DisabledDescriptionLocalizationKey : Model.Settings.WorkingDescriptionLocalizationKey;
            // The popup is kept in a field so a later status change can close it.
            _infoPopup = PanelsManager.Instance.ShowPopup(ScriptLocalization.Get(key), PopupAnchor.position, gameObject);
        }
    }
}

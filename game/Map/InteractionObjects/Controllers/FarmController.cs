/*
 * Controls a farm building. It finds its model by Alias, shows objects for the current status and
 * reacts to taps and status changes, and in the Working state it also owns a generated-resources
 * icon. Update toggles that icon every frame according to whether the farm has generated its
 * minimum. A tap on a working farm collects through the icon, or shows the working description
 * when too little has built up. Reaching Working after repair creates the icon and plays both the
 * upgrade and the work sounds before saving.
 */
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
    ///     Контроллер фермы: ремонт, накопление и сбор ресурсов
    /// </summary>
    public class FarmController : InteractionObjectBaseController
    {
        private DummyPopUpPanel _infoPopup;

        private RepairInfoIcon _repairInfoIcon;
        private GeneratedResourcesIcon _generatedResourcesIcon;

        /// <summary>
        /// Hides the base Model with a FarmObject view of the same reference. The setter stores
        /// into the base property, so base methods such as ShowBuildingModal and InitRepairInfoIcon
        /// see the same object.
        /// </summary>
        public new FarmObject Model
        {
            get { return (FarmObject) base.Model; }
            private set { base.Model = value; }
        }

        protected override void Start()
        {
            base.Start();
            // The cast throws if the alias resolves to an object that is not a farm. A null result
            // passes the cast and ends Start at the next check.
            Model = (FarmObject) MapManager.GetInteractionObjectByAlias(Alias);
            if (Model == null) return;
            EnableGameObjectByStatus(Model.Status);
            Model.OnStatusChanged += ModelStatusChanged;

            switch (Model.Status)
            {
                case InteractionObjectStatus.Damaged:
                    _repairInfoIcon = InitRepairInfoIcon();
                    _repairInfoIcon.Open();
                    break;
                case InteractionObjectStatus.Working:
                    // A working farm gets only the resources icon here; it is shown or hidden by
                    // the Toggle in its setup and afterwards by Update.
                    _generatedResourcesIcon = InitGeneratedResourcesIcon();
                    break;
            }
        }

        private void Update()
        {
            // Does nothing until the icon exists, which happens at Start for a working farm or on
            // a later change to Working.
            if (_generatedResourcesIcon != null)
                _generatedResourcesIcon.Toggle(Model.IsMinimumGenerated());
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

            switch (Model.Status)
            {
                case InteractionObjectStatus.Disabled:
                    StartCoroutine(ShowPopup(Model.Settings.DisabledDescriptionLocalizationKey));
                    break;
                case InteractionObjectStatus.Damaged:
                    StartCoroutine(ShowBuildingModal());
                    break;
                case InteractionObjectStatus.Working:
                    OnWorkingTap();
                    break;
            }

            base.OnTap(finger);
        }

        public void OnWorkingTap()
        {
            // Collecting is handed to the icon's own button handler, so a tap on the farm and a
            // click on the icon take the same path.
            if (Model.IsMinimumGenerated())
            {
                _generatedResourcesIcon.CollectButtonClicked();
                return;
            }

            StartCoroutine(ShowPopup(Model.Settings.WorkingDescriptionLocalizationKey));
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

                case InteractionObjectStatus.Working:
                    if (_infoPopup != null) _infoPopup.Close();
                    if (_repairInfoIcon != null) _repairInfoIcon.Close();
                    RepairAnimator.enabled = true;
                    _generatedResourcesIcon = InitGeneratedResourcesIcon();
                    PlayUpgradeMusic();
                    PlayWorkMusic();
                    break;
            }
            SaveManager.SaveAll();
        }

        private IEnumerator ShowPopup(string localizationKey)
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            yield return new WaitForSeconds(0.2f);
            _infoPopup = PanelsManager.Instance.ShowPopup(ScriptLocalization.Get(localizationKey), PopupAnchor.position, gameObject);
        }


        /// <summary>
        /// Places a copy of the episode's resources-icon prefab on the world-space canvas at the
        /// icon anchor, with rotation reset and unit scale. It then links the copy to this farm's
        /// model and transform and sets its first visibility.
        /// </summary>
        private GeneratedResourcesIcon InitGeneratedResourcesIcon()
        {
            var generatedResourcesIcon = Instantiate(EpisodeSceneController.EpisodeConfig.GeneratedResourcesIcon.transform, EpisodeSceneController.WorldSpaceCanvas.transform);
            generatedResourcesIcon.name = name + "_generatedResourcesIcon";
            generatedResourcesIcon.position = IconAnchor.position;
            generatedResourcesIcon.localEulerAngles = Vector3.zero;
            generatedResourcesIcon.localScale = Vector3.one;

            var resourcesIcon = generatedResourcesIcon.GetComponent<GeneratedResourcesIcon>();
            resourcesIcon.Init(Model, transform);
            resourcesIcon.Toggle(Model.IsMinimumGenerated());
            return resourcesIcon;
        }
    }
}

/*
 * Drives the marketplace map object through Disabled, Damaged and Working and routes taps to the
 * matching UI. Start loads the model by Alias, shows the status visuals and subscribes to status
 * changes. It also creates a repair icon when Damaged or an exchange time icon when Working. A
 * Working tap either collects a finished exchange through that icon or opens the marketplace modal
 * when no exchange is running. Damaged opens the repair modal and Disabled a description popup.
 * Changing to Working closes the earlier UI, starts the repair animation, creates the exchange
 * icon, plays two music cues and saves.
 */
using System;
using System.Collections;
using I2.Loc;
using Lean.Touch;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Helpers;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Shared.Scripts.Panels;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    /// <summary>
    ///     Контроллер объекта Rмаркет
    /// </summary>
    public class MarketPlaceController : InteractionObjectBaseController
    {
        /// <summary>
        /// Description popup from a Disabled tap; it is closed on a change to Damaged or Working.
        /// </summary>
        private DummyPopUpPanel _infoPopup;

        private RepairInfoIcon _repairInfoIcon;
        /// <summary>
        /// Created whenever the object is or becomes Working; ShowMarketPlaceModalOrCollect relies
        /// on it to collect a finished exchange.
        /// </summary>
        private MarketPlaceExchangeTimeIcon _exchangeTimeIcon;
        
        /// <summary>
        /// Typed view of the base model; a null lookup result stays null and stops Start early.
        /// </summary>
        private MarketPlaceObject Model
        {
            get { return (MarketPlaceObject) base.Model; }
            set { base.Model = value; }
        }

        protected override void Start()
        {
            base.Start();
            Model = (MarketPlaceObject)MapManager.GetInteractionObjectByAlias(Alias);
            if (Model == null)
            {
                return;
            }
            EnableGameObjectByStatus(Model.Status);
            Model.OnStatusChanged += ModelStatusChanged;
            
            switch (Model.Status)
            {
                case InteractionObjectStatus.Damaged:
                    _repairInfoIcon = InitRepairInfoIcon();
                    _repairInfoIcon.Open();
                    break;
                case InteractionObjectStatus.Working:
                    _exchangeTimeIcon = InitMarketPlaceExchangeTimeInfoIcon();
                    break;
                // Disabled needs no icon; any status outside these three throws.
                case InteractionObjectStatus.Disabled:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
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
            // Only the on-object check applies here, with no embedded-object test.
            if (!TouchHelper.IsTapOnObject(finger, transform))
                return;

            PlayTapAnimation(Model.Status);

            // Each of the three statuses has its own response; any other status does nothing here
            // but still reaches base.OnTap.
            switch (Model.Status)
            {
                case InteractionObjectStatus.Disabled:
                    StartCoroutine(ShowPopup());
                    break;
                case InteractionObjectStatus.Damaged:
                    StartCoroutine(ShowBuildingModal());
                    break;
                case InteractionObjectStatus.Working:
                    StartCoroutine(ShowMarketPlaceModalOrCollect());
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

                case InteractionObjectStatus.Working:
                    if (_infoPopup != null) _infoPopup.Close();
                    if (_repairInfoIcon != null) _repairInfoIcon.Close();
                    // The earlier popup and repair icon are closed first, then the repair
                    // animation starts and the exchange icon is created.
                    RepairAnimator.enabled = true;
                    _exchangeTimeIcon = InitMarketPlaceExchangeTimeInfoIcon();
                    PlayUpgradeMusic();
                    // Both the upgrade and the work music are played on this transition.
                    PlayWorkMusic();
                    break;

                // A change to Disabled, or to any other unlisted status, throws, which also skips
                // SaveAll.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            SaveManager.SaveAll();
        }

        private IEnumerator ShowPopup()
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            // The popup opens at PopupAnchor 0.2 seconds after the camera move starts.
            yield return new WaitForSeconds(0.2f);
            _infoPopup =  PanelsManager.Instance.ShowPopup(ScriptLocalization.Get(Model.Settings.DisabledDescriptionLocalizationKey), PopupAnchor.position, gameObject);
        }

        private IEnumerator ShowBuildingModal()
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            yield return new WaitForSeconds(0.2f);
            // The repair modal is shown with no completion callback.
            RepairInteractionObjectModal.Show(Model);
        }

        private IEnumerator ShowMarketPlaceModalOrCollect()
        {
            // The choice between collecting and opening the modal depends on the exchange
            // manager's state, not on this model.
            var marketManager = MapManager.MarketExchangePositionManager;
            // Three outcomes: exchanging and finished collects without moving the camera;
            // exchanging but unfinished does nothing; not exchanging pans the camera and opens the
            // modal.
            if (marketManager.IsExchanging())
            {
                if (marketManager.IsExchangingFinished())
                {
                    _exchangeTimeIcon.Collect();
                }
            }
            else
            {
                ScrollableCamera.MoveCameraToTarget(PopupAnchor);
                yield return new WaitForSeconds(0.2f);
                // The panel is fetched by type and initialized with this model before it is shown.
                var modal = (MarketPlaceObjectModal)PanelsManager.Instance.GetPanel(ModalPanelType.MarketPlaceInteractionObject);
                modal.Init(Model);
                PanelsManager.Instance.ShowPanel(modal);
            }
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
            // Init receives the repair price read through GetSettings().
            infoIcon.Init(Model.GetSettings().RepairPrice);
            return infoIcon;
        }
        
        private MarketPlaceExchangeTimeIcon InitMarketPlaceExchangeTimeInfoIcon()
        {
            // Unlike the repair icon, this icon is not deactivated on creation. Its Init takes the
            // whole model rather than a price.
            var marketPlaceExchangeTimeIcon = Instantiate(EpisodeSceneController.EpisodeConfig.MarketPlaceExchangeTimeIcon.transform, EpisodeSceneController.WorldSpaceCanvas.transform);
            marketPlaceExchangeTimeIcon.name = name + "_exchangeTimeIcon";
            marketPlaceExchangeTimeIcon.position = IconAnchor.position;
            marketPlaceExchangeTimeIcon.localEulerAngles = Vector3.zero;
            marketPlaceExchangeTimeIcon.localScale = Vector3.one;

            var timeIcon = marketPlaceExchangeTimeIcon.GetComponent<MarketPlaceExchangeTimeIcon>();
            timeIcon.Init(Model);
            return timeIcon;
        }
    }
}

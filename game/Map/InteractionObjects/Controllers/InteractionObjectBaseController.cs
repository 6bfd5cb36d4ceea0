/*
 * Supplies the shared behaviour for map buildings. It subscribes to LeanTouch taps on Start and
 * drops them on OnDisable, and subclasses override OnTap and ModelStatusChanged. A list of
 * status-tagged entries decides which child objects are active and which animators get the Tap
 * trigger for a given status. It also looks up the scene's camera and episode controller on first
 * use and plays FMOD one-shot sounds. It moves the camera before opening the repair modal and
 * builds repair icons from the episode config.
 */
using System.Collections;
using FMODUnity;
using Lean.Touch;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.UI;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Controllers
{
    /// <summary>
    ///     Базовый контроллер здания на карте: тап, объекты по статусу, звуки ремонта
    /// </summary>
    public class InteractionObjectBaseController : MonoBehaviour
    {
        /// <summary>
        /// Hashed once, so SetTrigger does not hash the string on each tap.
        /// </summary>
        private static readonly int TapTrigger = Animator.StringToHash("Tap");

        public InteractionObjectAlias Alias;

        [SerializeField] private InteractionGameObject[] _interactionGameObjects;
        [SerializeField] private Transform _iconAnchor;
        [SerializeField] private Transform _popupAnchor;
        [SerializeField] private Animator _repairAnimator;

        [SerializeField, EventRef] private string _upgradeEvent = "event:/Buildings/FXS/building_upgrade";
        [SerializeField, EventRef] private string _workEvent = "event:/Buildings/FXS/house_building_complete";

        private ScrollableCamera _scrollableCamera;
        private EpisodeSceneController _episodeSceneController;

        public InteractionBaseObject Model { get; protected set; }

        public Transform IconAnchor => _iconAnchor;

        protected Transform PopupAnchor => _popupAnchor;

        protected Animator RepairAnimator => _repairAnimator;

        /// <summary>
        /// Unity's object truth test treats a destroyed component as false, so in that case the
        /// cached reference is looked up again with FindObjectOfType.
        /// </summary>
        protected ScrollableCamera ScrollableCamera =>
            _scrollableCamera ? _scrollableCamera : (_scrollableCamera = FindObjectOfType<ScrollableCamera>());

        protected EpisodeSceneController EpisodeSceneController =>
            _episodeSceneController ? _episodeSceneController : (_episodeSceneController = FindObjectOfType<EpisodeSceneController>());

        protected virtual void Start()
        {
            LeanTouch.OnFingerTap += OnTap;
        }

        protected virtual void OnDisable()
        {
            LeanTouch.OnFingerTap -= OnTap;
        }

        protected virtual void OnTap(LeanFinger finger)
        {
        }

        protected virtual void ModelStatusChanged(InteractionObjectStatus status)
        {
            EnableGameObjectByStatus(status);
        }

        /// <summary>
        /// Activates each entry's status object when the entry's status matches and deactivates it
        /// otherwise. For example, with entries tagged Damaged and Working and status Working, only
        /// the Working object stays active. Entries without an object are skipped.
        /// </summary>
        protected void EnableGameObjectByStatus(InteractionObjectStatus status)
        {
            if (_interactionGameObjects == null) return;
            for (var i = 0; i < _interactionGameObjects.Length; i++)
            {
                if (_interactionGameObjects[i].StatusObject != null)
                    _interactionGameObjects[i].StatusObject.SetActive(_interactionGameObjects[i].Status == status);
            }
        }

        protected void PlayTapAnimation(InteractionObjectStatus status)
        {
            if (_interactionGameObjects == null) return;
            for (var i = 0; i < _interactionGameObjects.Length; i++)
            {
                if (_interactionGameObjects[i].Status == status && _interactionGameObjects[i].TapAnimator != null)
                    _interactionGameObjects[i].TapAnimator.SetTrigger(TapTrigger);
            }
        }

        protected void PlayUpgradeMusic()
        {
            RuntimeManager.PlayOneShot(_upgradeEvent);
        }

        protected void PlayWorkMusic()
        {
            RuntimeManager.PlayOneShot(_workEvent);
        }

        protected IEnumerator ShowBuildingModal()
        {
            ScrollableCamera.MoveCameraToTarget(PopupAnchor);
            yield return new WaitForSeconds(0.2f);
            RepairInteractionObjectModal.Show(Model);
        }

        protected RepairInfoIcon InitRepairInfoIcon()
        {
            var repairInfoIcon = Instantiate(EpisodeSceneController.EpisodeConfig.RepairInfoIcon.transform, EpisodeSceneController.WorldSpaceCanvas.transform);
            repairInfoIcon.name = name + "_repairIcon";
            // The icon is created inactive; each caller in these controllers calls Open on it
            // right afterwards.
            repairInfoIcon.gameObject.SetActive(false);
            repairInfoIcon.position = IconAnchor.position;
            repairInfoIcon.localEulerAngles = Vector3.zero;
            repairInfoIcon.localScale = Vector3.one;

            var infoIcon = repairInfoIcon.GetComponent<RepairInfoIcon>();
            // Reads the repair price from the model's settings, so Model must be set before this
            // is called.
            infoIcon.Init(Model.Settings.RepairPrice);
            return infoIcon;
        }
    }
}

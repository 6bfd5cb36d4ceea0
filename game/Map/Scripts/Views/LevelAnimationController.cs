/*
 * Drives the house's completion Animator through an integer parameter naming the target level,
 * plays the appear sound, and keeps a single upgrade effect instance under a container. The
 * Animator comes from the same object and is disabled in Awake until an appear or upgrade call
 * turns it on. GetClipLength lets callers wait for the matching upgrade clip.
 */
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Shared.Scripts;
using FMODUnity;
using UnityEngine;

namespace Welvalin.Map.Scripts.Views
{
    public class LevelAnimationController : MonoBehaviour
    {
        private static readonly int HouseUpgradeToLevelAnimatorKey =
            Animator.StringToHash("HouseUpgradeToLevel");

        [SerializeField] private Transform _upgradeEffectContainer;

        private EpisodeSceneController _episodeController;

        /// <summary>
        /// Looked up lazily by scene search and cached; a destroyed controller compares false in
        /// Unity, so the search runs again.
        /// </summary>
        private EpisodeSceneController EpisodeSceneController
        {
            get
            {
                if (_episodeController)
                    return _episodeController;

                return _episodeController = FindObjectOfType<EpisodeSceneController>();
            }
        }

        [SerializeField, EventRef]
        private string _appearSound = "event:/Buildings/FXS/house_building_complete";

        private Animator _completeAnimator;

        public void PlayHouseAppearAnimation()
        {
            _completeAnimator.SetInteger(HouseUpgradeToLevelAnimatorKey, 1);
            _completeAnimator.enabled = true;
            RuntimeManager.PlayOneShot(_appearSound);
        }

        /// <summary>
        /// Maps target level 1–3 to the clip for that step, e.g. level 2 to the 1-to-2 clip; any
        /// other level gives 0, so a caller waiting on it does not wait.
        /// </summary>
        public float GetClipLength(int level)
        {
            switch (level)
            {
                case 1:
                    return _completeAnimator.ClipLength("House_Upgrade_0_to_1");
                case 2:
                    return _completeAnimator.ClipLength("House_Upgrade_1_to_2");
                case 3:
                    return _completeAnimator.ClipLength("House_Upgrade_2_to_3");
            }

            return 0;
        }

        public void InstantianteUpgradeAnimation(int newLevel)
        {
            var prefab = EpisodeSceneController.GetHouseAnimationPrefabByType(HouseAnimationType.Upgrade);
            if (prefab == null)
            {
                return;
            }

            // Destroy is deferred to the end of the frame, so the old effect briefly exists beside
            // the new one, but only one remains afterwards.
            foreach (Transform childTransform in _upgradeEffectContainer)
            {
                Destroy(childTransform.gameObject);
            }

            var newObj = Instantiate(prefab, _upgradeEffectContainer, false);
            newObj.name = "Effect";

            _completeAnimator.enabled = true;
            _completeAnimator.SetInteger(HouseUpgradeToLevelAnimatorKey, newLevel);
        }

        private void Awake()
        {
            _completeAnimator = GetComponent<Animator>();
            _completeAnimator.enabled = false;
        }
    }
}

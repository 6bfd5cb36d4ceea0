/*
 * Shows one house on the map: on Init it spawns the model for the house's current stage under the
 * matching level container and keeps the consumable icon in sync with the model. Level 0 uses a
 * brick prefab chosen by this view's brick type, a cleaning house uses the cleaning prefab, and
 * other levels ask the episode config. The spawned object's HouseView receives taps, while
 * LevelAnimationController plays upgrade and appear effects. ShowHouse and FinishCleaning are
 * coroutines that call back once their animation time has passed.
 */
using System;
using System.Collections;
using System.Linq;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Map.Scripts.Views;
using Welvalin.Map.ScriptableObjects;
using FMODUnity;
using TMPro;
using UnityEngine;

using Object = UnityEngine.Object;

namespace Welvalin.Map.Scripts.Views
{
    [RequireComponent(typeof(LevelController))]
    public class LevelView : MonoBehaviour
    {
        /// <summary>
        /// Icon anchor local Y indexed by house level, so Level must stay within 0–3; e.g. level 2
        /// puts the anchor at Y 4.
        /// </summary>
        private readonly float[] _consumableIconYPerLevel = {2f, 2f, 4f, 8f};

        [SerializeField, EventRef] private string _upgradeEvent = "event:/Buildings/FXS/building_upgrade";

        [SerializeField] private GameObject _houseConsumableIconPrefab;

        [SerializeField] private Transform _iconAnchorTransform;

        public Transform IconAnchorTransform => _iconAnchorTransform;

        public TextMeshPro LevelNumberText => _levelNumberText;

        [SerializeField] private EpisodeLevelBrickType _episodeLevelBrickType;

        [SerializeField] private LevelAnimationController _levelAnimationController;

        [SerializeField] private TextMeshPro _levelNumberText;

        private EpisodeSceneController _episodeController;

        [SerializeField] private Transform _level0Container;

        private GameObject _button;
        private Transform _transform;
        private HouseModel _houseModel;

        private HouseConsumableIcon _houseConsumableIcon;


        [SerializeField] private Transform _level1Container;
        [SerializeField] private Transform _level2Container;
        [SerializeField] private Transform _level3Container;

        private HouseView _activeHouseView;

        public Transform Level0Container => _level0Container;

        /// <summary>
        /// The model and controller are stored first because EnableModelByStatus reads both.
        /// </summary>
        public void Init(HouseModel houseModel, EpisodeSceneController episodeSceneController)
        {
            _houseModel = houseModel;
            _episodeController = episodeSceneController;
            _levelNumberText.text = _houseModel.Settings.Id.ToString();
            EnableModelByStatus();
        }


        public bool NeedToShowCursor()
        {
            return _houseModel.IsCurrent() || _houseModel.IsCleaning();
        }


        public void EnableModelByStatus()
        {
            UpdateConsumableIcon();
            RefreshHouseModel();
        }

        public void PlayUpgradeEffect(int newLevel)
        {
            RuntimeManager.PlayOneShot(_upgradeEvent);
            _levelAnimationController.InstantianteUpgradeAnimation(newLevel);
        }

        /// <summary>
        /// The active view must be a CleaningHouseView, otherwise the cast throws; the callback is
        /// required and runs only after the hide animation's returned length has passed and the
        /// view is hidden.
        /// </summary>
        public IEnumerator FinishCleaning(Action onAnimationFinish)
        {
            var cleaningAnimation = (CleaningHouseView) _activeHouseView;

            var animationLength = cleaningAnimation.HideCleaningAnimation();

            yield return new WaitForSeconds(animationLength);

            cleaningAnimation.gameObject.SetActive(false);
            onAnimationFinish.Invoke();
        }


        /// <summary>
        /// Spawns the model for the current level, starts the appear animation, which targets level
        /// 1, and waits for that clip's length before the optional callback.
        /// </summary>
        public IEnumerator ShowHouse(Action onAnimationFinish = null)
        {
            RefreshHouseModel();


            _levelAnimationController.PlayHouseAppearAnimation();
            yield return new WaitForSeconds(_levelAnimationController.GetClipLength(1));

            onAnimationFinish?.Invoke();
        }


        /// <summary>
        /// Any level outside 1–3, including 0, maps to the level 0 container.
        /// </summary>
        private Transform GetLevelContainer(int levelNumber)
        {
            switch (levelNumber)
            {
                case 1:
                    return _level1Container;
                case 2:
                    return _level2Container;
                case 3:
                    return _level3Container;
                default:
                    return _level0Container;
            }
        }

        /// <summary>
        /// Picks the prefab by stage, spawns it in the level container with its local layout kept,
        /// binds its HouseView to the model and shows the container; the prefab must carry a
        /// HouseView. An optional transform moves the new model to that world position.
        /// </summary>
        private void RefreshHouseModel(Transform newTransform = null)
        {
            var levelNumber = _houseModel.Level;

            var levelContainer = GetLevelContainer(levelNumber);

            Transform currentPrefab;

            if (levelNumber == 0)
            {
                // First throws if the episode config has no brick prefab for this brick type; the
                // cleaning branch below likewise needs a CleaningUp entry.
                BrickLevelPrefab currentBrickLevelPrefab = _episodeController.EpisodeConfig.BrickLevelPrefabs.First(x =>
                    x.EpisodeLevelBrickType == _episodeLevelBrickType);
                currentPrefab = currentBrickLevelPrefab.Prefab;
            }
            else if (_houseModel.IsCleaning())
            {
                HouseLevelPrefab houseLevelPrefab = _episodeController.EpisodeConfig.HouseLevelPrefabs.First(x =>
                    x.HouseLevelPrefabType == HouseLevelPrefabType.CleaningUp);
                currentPrefab = houseLevelPrefab.Prefab;
            }
            else
            {
                currentPrefab = _episodeController.EpisodeConfig.GetPrefabForHouseLevel(levelNumber);
            }


            var newModel = Object.Instantiate(currentPrefab, levelContainer, false);

            if (newTransform != null)
            {
                newModel.position = newTransform.position;
            }

            _activeHouseView = newModel.GetComponent<HouseView>();
            _activeHouseView.Init(_houseModel);

            levelContainer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Writes the per-level Y into the anchor's local position, then returns the resulting
        /// world position.
        /// </summary>
        public Vector3 GetIconAnchorPosition()
        {
            IconAnchorTransform.localPosition = new Vector3(IconAnchorTransform.localPosition.x,
                _consumableIconYPerLevel[_houseModel.Level],
                IconAnchorTransform.localPosition.z);

            return IconAnchorTransform.position;
        }


        /// <summary>
        /// With no consumable, or a missing prefab or anchor, any existing icon is destroyed;
        /// otherwise the existing icon is moved to the anchor, or a new one is spawned at the scene
        /// root and initialized.
        /// </summary>
        public void UpdateConsumableIcon()
        {
            if (_houseModel.Consumable == InteractionObjects.Enums.InteractionObjectConsumable.None ||
                _houseConsumableIconPrefab == null ||
                IconAnchorTransform == null)
            {
                if (_houseConsumableIcon != null)
                    Destroy(_houseConsumableIcon.gameObject);

                return;
            }

            if (_houseConsumableIcon != null)
            {
                _houseConsumableIcon.UpdatePosition(GetIconAnchorPosition());
            }
            else
            {
                var consumableIconObj = Instantiate(_houseConsumableIconPrefab);
                _houseConsumableIcon = consumableIconObj.GetComponent<HouseConsumableIcon>();
                _houseConsumableIcon.Init(_houseModel.Consumable, GetIconAnchorPosition());
            }
        }

        public void PlayTapAnimation()
        {
            _activeHouseView.PlayTapAnimation();
        }
    }
}

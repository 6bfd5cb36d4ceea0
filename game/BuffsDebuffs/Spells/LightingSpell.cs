/*
 * Plays a chain-lightning effect across a random set of bricks, then damages them all together.
 * StartLighting slows time, shows a UI object for a while, picks eligible bricks and attaches a
 * chain spot to each with a growing activation delay, and starts a looping FMOD sound. When the
 * last spot in a chain reports that it has activated, a delayed coroutine damages every brick in
 * that chain and then tears the chain down. A change of level phase to anything other than Game
 * also tears down all chains. The _isRunning flag blocks a new cast until a reset clears it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DigitalRuby.ThunderAndLightning;
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using Welvalin.App;
using Welvalin.Arkanoid;
using Welvalin.Bricks;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Managers;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Spells
{
    public class LightingSpell : MonoBehaviour
    {
        [SerializeField] private float _pauseFactor = 3;
        [SerializeField] private float _pauseTime = 1;
        [SerializeField] private float _unpauseTime = 1;
        /// <summary>
        /// Time between successive spots activating; spot i waits (i + 1) times this value.
        /// </summary>
        [SerializeField] private float _delayBeforeNextChainActivate;
        [SerializeField] private float _delayBeforeFinish;
        [SerializeField] private LightingSpellComponent _lightingSpellChainSpotPrefab;
        [SerializeField] private LightningBoltPathScript _lightningBoltPath;
        [SerializeField] private GameObject _firstPointGameObject;
        [SerializeField] private GameObject _uiObject;
        [SerializeField] private float _uiObjectTimer = 2f;

        /// <summary>
        /// The loop instance is created from this event in Start, so StartLighting relies on Start
        /// having run first.
        /// </summary>
        [SerializeField, EventRef] private string _lightingEffectLoop = "event:/Spells/combo_lighting_loop";
        [SerializeField, EventRef] private string _slowdownEffect = "event:/UI/lightning_comix_effect";


        private LightingSpellComponent _lastLightingSpellComponent;
        private bool _isRunning;
        private int _maxBricksCount;
        private int _pureDamage;
        private Arkanoid.Level _level;

        private List<Brick> _targetBricks = new List<Brick>();

        /// <summary>
        /// Chain spots keyed by the instance ID of the chain's first target brick, which lets a
        /// finished chain or a phase change destroy exactly the spots it owns.
        /// </summary>
        private readonly Dictionary<int, List<LightingSpellComponent>> _lightingSpellComponentsByGroup =
            new Dictionary<int, List<LightingSpellComponent>>();

        private Vector3 _startPointFixedPosition;
        private Sequence _slowndownTimeSequence;
        private Sequence _slowdownFixedDeltatimeSequence;

        /// <summary>
        /// Local offset of each chain spot above its brick.
        /// </summary>
        private static readonly Vector3 PointPosition = new Vector3(0f, 5f, 0f);

        private EventInstance _lightningSoundEffect;
        private Coroutine _lightningCoroutine;

        public Arkanoid.Level Level
        {
            get
            {
                if (_level)
                {
                    return _level;
                }

                return _level = FindObjectOfType<Arkanoid.Level>();
            }
        }

        #region Life Cycle Methods

        public void StartLighting(int bricksCount, int pureDamage)
        {
            if (_isRunning)
            {
                return;
            }

            StartSlowTimeEffect();

            if (_uiObject != null)
            {
                _uiObject.SetActive(true);
                // The handle to this delayed hide is kept so that OnDestroy can stop it.
                _lightningCoroutine = CoroutineManager.RunWithDelay(() => { _uiObject.SetActive(false); },
                    _uiObjectTimer);
            }

            _isRunning = true;
            _maxBricksCount = bricksCount;
            _pureDamage = pureDamage;
            _targetBricks = FindBricks();

            AddLightingComponentToBricks(_targetBricks);

            _lightningSoundEffect.start();
        }

        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += LevelOnOnLevelPhaseChanged;
        }

        private void Start()
        {
            _lightningBoltPath.enabled = false;
            // Lines the start of the bolt up horizontally with the tagged UI start point once,
            // when the object starts.
            _firstPointGameObject.transform.position = UpdateFirstPointStartPosition();

            _lightningSoundEffect = RuntimeManager.CreateInstance(_lightingEffectLoop);
        }

        private void OnDestroy()
        {
            // Releases the FMOD loop instance created in Start and clears the handle.
            _lightningSoundEffect.release();
            _lightningSoundEffect.clearHandle();

            if (_lightningCoroutine != null)
            {
                StopCoroutine(_lightningCoroutine);
            }
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= LevelOnOnLevelPhaseChanged;

            // Stops the loop only if it is playing, fading it out.
            _lightningSoundEffect.getPlaybackState(out PLAYBACK_STATE playbackState);
            if (playbackState == PLAYBACK_STATE.PLAYING)
            {
                _lightningSoundEffect.stop(STOP_MODE.ALLOWFADEOUT);
            }
        }

        private void LevelOnOnLevelPhaseChanged(LevelPhase levelPhase)
        {
            // Game is the only phase in which a running spell continues; any other phase resets
            // every chain.
            if (levelPhase == LevelPhase.Game || !_isRunning)
            {
                return;
            }

            ResetSpell();
        }

        #endregion

        private void StartSlowTimeEffect()
        {
            // The "lightning" key is what ResetSpell uses to kill this time-scale effect early.
            TimeScaleController.TimeScaleInOut("lightning", _pauseFactor, _pauseTime, _unpauseTime);

            RuntimeManager.PlayOneShot(_slowdownEffect);
        }

        private List<Brick> FindBricks()
        {
            List<Brick> bricks = new List<Brick>();
            Brick[] currBricks = Level.GetBricks();
            for (int i = 0; i < currBricks.Length; i++)
            {
                // Only the four simpleton brick tags and ShieldBrick can be struck.
                if (currBricks[i].CompareTag("SimpletonBrickUnit1") ||
                    currBricks[i].CompareTag("SimpletonBrickUnit2") ||
                    currBricks[i].CompareTag("SimpletonBrickUnit4") ||
                    currBricks[i].CompareTag("SimpletonBrickUnit5") ||
                    currBricks[i].CompareTag("ShieldBrick"))
                {
                    bricks.Add(currBricks[i]);
                }
            }

            // Caps the target count at what is available: with a maximum of 4 and 10 eligible
            // bricks, 4 random ones are taken; with only 2, both are.
            var bricksCount = _maxBricksCount <= bricks.Count ? _maxBricksCount : bricks.Count;

            // shuffle bricks
            bricks.Shuffle();

            bricks = bricks.Take(bricksCount).ToList();
            return bricks;
        }

        private Vector3 UpdateFirstPointStartPosition()
        {
            // The x position comes from the tagged UI object, while y and z stay as they are; if
            // the tag or its RectTransform is not found, the current position is kept.
            GameObject comboLighStartPoint = GameObject.FindGameObjectWithTag("ComboLightingStartPoint");
            if (comboLighStartPoint == null)
            {
                return _firstPointGameObject.transform.position;
            }

            var comboLightStartPoint = comboLighStartPoint.GetComponent<RectTransform>();
            if (comboLightStartPoint != null)
            {
                var comboLightStartPointPosition = comboLightStartPoint.transform.position;
                return new Vector3(comboLightStartPointPosition.x, _firstPointGameObject.transform.position.y,
                    _firstPointGameObject.transform.position.z);
            }

            return _firstPointGameObject.transform.position;
        }

        private Vector3 GetPositionOfFirstPointForIPhoneX(RectTransform comboLightStartPoint)
        {
            var comboLightStartPointPosition = comboLightStartPoint.transform.position;
            return new Vector3(comboLightStartPointPosition.x + 3f, _firstPointGameObject.transform.position.y,
                _firstPointGameObject.transform.position.z + 8.5f);
        }

        private bool IsIPhoneX()
        {
            return Screen.width == 1125 && Screen.height == 2436;
        }


        private void AddLightingComponentToBricks(List<Brick> targetBricks)
        {
            // With no targets, no chain spots exist and nothing is added.
            if (targetBricks.Count == 0)
            {
                return;
            }

            _lightningBoltPath.enabled = true;
            // The path starts at the fixed first point; every spot receives this same list object
            // in Run.
            _lightningBoltPath.LightningPath = new List<GameObject>
            {
                _firstPointGameObject
            };

            var groupId = targetBricks[0].GetInstanceID();
            // Starts a fresh list for this group, replacing any earlier entry under the same key.
            _lightingSpellComponentsByGroup[groupId] = new List<LightingSpellComponent>();
            for (var i = 0; i < targetBricks.Count; i++)
            {
                var isLastLightningComponent = i == targetBricks.Count - 1;
                // With a delay of 0.2 and three bricks, the spots activate at 0.2, 0.4 and 0.6.
                var delay = (i + 1) * _delayBeforeNextChainActivate;

                var go = Instantiate(_lightingSpellChainSpotPrefab.gameObject);

                var lightningSpellComponent = go.GetComponent<LightingSpellComponent>();
                lightningSpellComponent.Init(this, delay, isLastLightningComponent, groupId, targetBricks[i]);
                _lightingSpellComponentsByGroup[groupId].Add(lightningSpellComponent);
                if (isLastLightningComponent)
                {
                    // Only the last spot is subscribed, so the finish step is scheduled once per
                    // chain.
                    lightningSpellComponent.OnLastChainElementActivated += OnLastChainElementActivated;
                }

                // Spots are parented to their bricks with rotation and scale reset, so they follow
                // the brick and sit at the fixed offset.
                go.transform.parent = targetBricks[i].Transform;
                go.transform.localPosition = PointPosition;
                go.transform.localEulerAngles = Vector3.zero;
                go.transform.localScale = Vector3.one;

                lightningSpellComponent.Run(_lightningBoltPath.LightningPath);
            }
        }

        private void OnLastChainElementActivated(int groupId)
        {
            StartCoroutine(WaitAndFinishSpell(_delayBeforeFinish, groupId));
        }

        private IEnumerator WaitAndFinishSpell(float delay, int groupId)
        {
            yield return new WaitForSeconds(delay);

            // The group may already have been removed by a phase-change reset during the wait; in
            // that case nothing is damaged.
            if (!_lightingSpellComponentsByGroup.TryGetValue(groupId, out var lightingSpellComponents))
            {
                yield break;
            }

            for (var i = 0; i < lightingSpellComponents.Count; i++)
            {
                // Unity's null check also skips bricks destroyed while the chain was running.
                if (lightingSpellComponents[i].Brick != null)
                {
                    lightingSpellComponents[i].Brick.CauseDamage(_pureDamage, true);
                }
            }

            _lightningSoundEffect.stop(STOP_MODE.ALLOWFADEOUT);

            ResetSpell(groupId);
        }

        private void ResetSpell(int groupId = 0)
        {
            // A groupId of 0 is treated as "every group", which is how the phase-change handler
            // clears them all.
            var groups = groupId != 0 ? new[] {groupId} : _lightingSpellComponentsByGroup.Keys.ToArray();
            for (var i = 0; i < groups.Length; i++)
            {
                if (!_lightingSpellComponentsByGroup.TryGetValue(groups[i], out var lightingSpellComponents))
                {
                    continue;
                }

                for (var j = 0; j < lightingSpellComponents.Count; j++)
                {
                    // Each spot is unsubscribed before it is destroyed, so no handler fires from a
                    // spot that is being torn down.
                    lightingSpellComponents[j].OnLastChainElementActivated -= OnLastChainElementActivated;
                    lightingSpellComponents[j].gameObject.SetActive(false);
                    Destroy(lightingSpellComponents[j].gameObject);
                }

                _lightingSpellComponentsByGroup.Remove(groups[i]);
            }

            _lightningBoltPath.enabled = false;
            _isRunning = false;
            // Ends the slowdown started in StartSlowTimeEffect, even if its own timing has not
            // finished.
            TimeScaleController.Kill("lightning");

            _lightningSoundEffect.getPlaybackState(out PLAYBACK_STATE playbackState);
            if (playbackState == PLAYBACK_STATE.PLAYING)
            {
                _lightningSoundEffect.stop(STOP_MODE.ALLOWFADEOUT);
            }
        }
    }
}

/*
 * Runs one Arkanoid level scene. It tracks the registered bricks, the balls in play and the
 * launches left, decides when the level goal is met, and moves the level through its phases from
 * Intro to Win or Loose. Bricks must be registered through AddBrick by the time Start runs,
 * because Start fixes the launch budget, assigns resource drops and sets how many bricks must
 * fall. BallController events then select and launch balls, and RemoveBrick and BallDied report
 * what happened. A win or loss is only flagged through _gameWin and _lastBallLost, and Update
 * turns those flags into GameWin or LastBallLost, where the score is built and the result is
 * reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Balls.Enums;
using Welvalin.BuffsDebuffs;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Bricks;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.King;
using Welvalin.Bricks.LevelObjects;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Resources.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Managers;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Music;
using Welvalin.Quests.Behaviour;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Services.DevToDevStatistic.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Save.Configs;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using FMODUnity;
using Welvalin.App;
using Welvalin.Arkanoid.FingerPaddle;
using Welvalin.Arkanoid.LevelMessages;
using Welvalin.Arkanoid.UI;
using Welvalin.Arkanoid.UI.Camera;
using Welvalin.Arkanoid.UI.ComixEffects;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Combo;
using Welvalin.UI.Arkanoid.Spells;
using UnityEngine;

namespace Welvalin.Arkanoid
{
    /// <summary>
    /// Expects a parent whose Field child holds Top, Bottom, Left and Right objects with
    /// BoxColliders, which Awake reads for the field bounds.
    /// </summary>
    public class Level : MonoBehaviour
    {
        /// <summary>
        /// Percent of bricks that must be destroyed to win when the level runs from the editor
        /// scene. Zero or less means all bricks, and other values are clamped to 1..100 in Start.
        /// </summary>
        [SerializeField]
        private float _bricksGoalPercent;

        //sound
        [SerializeField, EventRef]
        private string _extraballWinparty = "event:/Balls/extraball_winparty";

        /// <summary>
        /// FMOD event paths that GameWin plays as one-shots, together with the win music.
        /// </summary>
        [SerializeField, EventRef]
        private string _levelWinHappyMusic = "event:/UI/level_win_happy_music";

        [SerializeField]
        private GameObject _uiCameraContainer;

        /// <summary>
        /// The time score starts here and loses _coefficientForTime for each second of play, never
        /// going below 1. With the defaults, 60 s of play gives 50 - 0.5 * 60 = 20.
        /// </summary>
        [SerializeField]
        private int _maxPointsForTime = 50;

        [SerializeField]
        private float _coefficientForTime = .5f;

        /// <summary>
        /// The ball score starts here and loses a coefficient for each simple or fire launch, each
        /// count capped at 3. With the defaults it stays between 47 and 50.
        /// </summary>
        [SerializeField]
        private int _maxPointsFoBalls = 50;

        [SerializeField]
        private float _coefficientForSimpleBalls = .5f;

        [SerializeField]
        private float _coefficientFoFireBalls = .5f;

        /// <summary>
        /// Instantiated by KillTheRestOfBricks only when bricks remain. An optional FinishLevelBoom
        /// component on it supplies the destroy delay and the slow-motion settings.
        /// </summary>
        [SerializeField]
        private GameObject _finishLevelPrefab;

        [SerializeField]
        private BonusManager _bonusManager;

        /// <summary>
        /// Raised by the LevelPhase setter only when the phase actually changes. For the Game phase
        /// it is raised after OnGamePhaseStarted.
        /// </summary>
        public QAction<LevelPhase> OnLevelPhaseChanged = new QAction<LevelPhase>();
        /// <summary>
        /// Raised from RemoveBrick after the brick has left the list and the goal counter has been
        /// updated, but before the goal check.
        /// </summary>
        public QAction<Bricks.Brick> OnBrickDestroyed = new QAction<Bricks.Brick>();
        /// <summary>
        /// Raised from WaitAndWin after the points are calculated and the completion message is
        /// queued.
        /// </summary>
        public QAction OnLevelWin = new QAction();
        /// <summary>
        /// Raised only when the last ball in play dies, after BallsLeft is decremented. Deaths of
        /// extra balls while others remain do not raise it.
        /// </summary>
        public QAction<Ball> OnBallDied = new QAction<Ball>();
        /// <summary>
        /// Carries the resource type and its new running total, not the amount just caught.
        /// </summary>
        public QAction<ResourceType, int> OnResourcesChanged = new QAction<ResourceType, int>();
        /// <summary>
        /// Raised at most once per level, when the goal is met and the remaining bricks start to be
        /// cleared.
        /// </summary>
        public QAction OnKillingTheRestOfBricks = new QAction();

        /// <summary>
        /// Set in Awake from MapManager.CanShowSpells. Being a public field, it can also be changed
        /// from outside.
        /// </summary>
        public bool CanShowSpells;

        private LevelConfig _levelConfig;
        private LevelPhase _levelPhase;
        /// <summary>
        /// Seconds spent in the Game phase while not paused and with no end flag set. It feeds the
        /// statistics and the time score.
        /// </summary>
        private float _playTime;

        /// <summary>
        /// Launch budget fixed in Start from the house model.
        /// </summary>
        public int MaxBallsAtLevel { get; private set; }

        /// <summary>
        /// Количество оставшихся кирпичей, сбивание которых необходимо для перехода на следующий уровень 
        /// </summary>
        public int BricksLeftToWin { get; private set; }

        public BonusManager BonusManager
        {
            get { return _bonusManager; }
        }

        /// <summary>
        /// The component is looked up once and cached. Unity's null check also treats a destroyed
        /// component as missing, which triggers a new lookup. The other lazy getters in this class
        /// work the same way.
        /// </summary>
        public ComixEffectManager ComixEffectManager
        {
            get
            {
                if (_comixEffectManager)
                {
                    return _comixEffectManager;
                }
                else
                {
                    return _comixEffectManager = FindObjectOfType<ComixEffectManager>();
                }
            }
        }

        public LevelMessagesManager LevelMessagesManager
        {
            get
            {
                if (_levelMessagesManager)
                {
                    return _levelMessagesManager;
                }
                else
                {
                    return _levelMessagesManager = FindObjectOfType<LevelMessagesManager>();
                }
            }
        }

        public FlyingCameraController FlyingCameraController
        {
            get
            {
                if (_flyingCameraController)
                {
                    return _flyingCameraController;
                }
                else
                {
                    return _flyingCameraController = FindObjectOfType<FlyingCameraController>();
                }
            }
        }

        public KingDecoration KingDecoration
        {
            get
            {
                if (_kingDecoration)
                {
                    return _kingDecoration;
                }
                else
                {
                    return _kingDecoration = FindObjectOfType<KingDecoration>();
                }
            }
        }

        /// <summary>
        /// Running totals per resource for this level. OnResourceCatched uses += on the indexer, so
        /// the caught type must already be a key.
        /// </summary>
        public Dictionary<ResourceType, int> CollectedResources
        {
            get { return _collectedResources; }
        }

        public ShakeController ShakeController
        {
            get
            {
                if (_shakeController)
                {
                    return _shakeController;
                }
                else
                {
                    return _shakeController = FindObjectOfType<ShakeController>();
                }
            }
        }

        public ComboManager ComboManager
        {
            get
            {
                if (_comboManager)
                {
                    return _comboManager;
                }
                else
                {
                    return _comboManager = FindObjectOfType<ComboManager>();
                }
            }
        }

        /// <summary>
        /// пауза активна
        /// </summary>
        public bool Paused { get; private set; }

        /// <summary>
        /// Filled once in Awake from every AbstractSpellController present at that time.
        /// Controllers created later are not included.
        /// </summary>
        public AbstractSpellController[] SpellControllers
        {
            get { return _spellControllers; }
        }

        public BallController BallController
        {
            get
            {
                if (_ballController)
                {
                    return _ballController;
                }
                else
                {
                    return _ballController = FindObjectOfType<BallController>();
                }
            }
        }

        /// <summary>
        /// Setting the same phase does nothing. Entering any phase other than Win or Loose clears
        /// both end flags, which drops any pending win or loss. Entering Game also enables the
        /// default bonus and records spell use before listeners are told.
        /// </summary>
        public LevelPhase LevelPhase
        {
            get { return _levelPhase; }
            set
            {
                if (_levelPhase != value)
                {
                    _levelPhase = value;

                    if (LevelPhase != LevelPhase.Win && LevelPhase != LevelPhase.Loose)
                    {
                        _lastBallLost = _gameWin = false;
                    }
                    if (LevelPhase == LevelPhase.Game)
                    {
                        OnGamePhaseStarted();
                    }
                    OnLevelPhaseChanged.Invoke(value);
                }
            }
        }

        public PrefabFactory PrefabFactory { get; private set; }

        /// <summary>
        /// количество шаров в этом уровне
        /// </summary>
        public int BallsLeft
        {
            get { return _ballsLeft; }
            // Every assignment queues a BallCountChangedMessage with the current level id, even
            // when the value does not change.
            private set
            {
                _ballsLeft = value;
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                    new BallCountChangedMessage(SceneManager.CurrentLevelId, _ballsLeft));
            }
        }

        /// <summary>
        /// количество дополнительных шаров
        /// </summary>
        public int AdditionalBall { get; private set; }

        public LevelConfig LevelConfig
        {
            get
            {
                if (_levelConfig)
                {
                    return _levelConfig;
                }
                else
                {
                    return _levelConfig = FindObjectOfType<LevelConfig>();
                }
            }
        }

        /// <summary>
        /// The live list, not a copy. BallSelected and BallLaunched treat index 0 as the main ball,
        /// InitBall appends extra balls, and BallDied removes them.
        /// </summary>
        public List<Ball> Balls
        {
            get { return _activeBalls; }
        }

        /// <summary>
        /// Created fresh in Awake. It counts destroyed bricks and receives the level result in
        /// WaitAndWin or GameLost.
        /// </summary>
        public LevelStatistic LevelStatistic { get; private set; }

        /// <summary>
        /// Bounds is a struct, so these are copies taken once in Awake; moving the walls later does
        /// not change them.
        /// </summary>
        public Bounds TopWallBounds { get; private set; }
        public Bounds BottomWallBounds { get; private set; }
        public Bounds LeftWallBounds { get; private set; }
        public Bounds RightWallBounds { get; private set; }

        public HouseModel HouseModel { get; private set; }

        public InteractionObjectConsumable Consumable { get; private set; }

        /// <summary>
        /// Live lists, not copies. GetLevelObjects and GetBricks return array snapshots that stay
        /// unchanged while these lists change.
        /// </summary>
        public List<LevelObject> LevelObjects
        {
            get { return _levelObjects; }
        }

        public List<Bricks.Brick> Bricks
        {
            get { return _bricks; }
        }

        /// <summary>
        /// Base score from CalculatePoints. TotalPoints is the result of passing it through
        /// ComboManager.CalculatePoints. Both are set only in WaitAndWin.
        /// </summary>
        public int Points { get; private set; }

        public int TotalPoints { get; private set; }

        /// <summary>
        /// Taken from the house model in InitResourceDrops. It decides which resources, and how
        /// much of each, the bricks can drop.
        /// </summary>
        private LevelResources MaxLevelResources { get; set; }

        private FingerPaddleController FingerPaddleController
        {
            get
            {
                if (_fingerPaddleController)
                {
                    return _fingerPaddleController;
                }
                else
                {
                    return _fingerPaddleController = FindObjectOfType<FingerPaddleController>();
                }
            }
        }

        /// <summary>
        /// Pauses every BaseSceneObject that exists at call time. Objects created afterwards are
        /// not paused by this call.
        /// </summary>
        public void Pause()
        {
            var sceneObjects = FindObjectsOfType<BaseSceneObject>();
            for (int i = 0; i < sceneObjects.Length; i++)
            {
                sceneObjects[i].Pause();
            }
            Paused = true;
        }

        /// <summary>
        /// Each unpause during the Game phase plays a time-scale pause-and-recover of _unpauseTime.
        /// That length shrinks by UnpauseDecreaseTime down to MinUnpauseTime: 1 s, 0.7 s, 0.4 s,
        /// then 0.1 s for every later unpause. Only Awake restores the full length.
        /// </summary>
        private const float MaxUnpauseTime = 1f;
        private const float MinUnpauseTime = 0.1f;
        private const float UnpauseDecreaseTime = 0.3f;
        private float _unpauseTime = MaxUnpauseTime;
        private const float PauseFactor = 10;

        public void Unpause()
        {
            var sceneObjects = FindObjectsOfType<BaseSceneObject>();
            for (int i = 0; i < sceneObjects.Length; i++)
            {
                sceneObjects[i].Unpause();
            }
            Paused = false;

            // Outside the Game phase the time-scale effect is skipped and the duration is not
            // shortened.
            if (LevelPhase == LevelPhase.Game)
            {
                TimeScaleController.TimeScalePauseAndOut("unpause", PauseFactor, _unpauseTime);
                _unpauseTime = Mathf.Max(MinUnpauseTime, _unpauseTime - UnpauseDecreaseTime);
            }
        }

        /// <summary>
        /// Gives the same result as GetSpellController: the first controller whose spell has the
        /// category, or null.
        /// </summary>
        public AbstractSpellController GetSpellControllerByCategory(SpellCategory spellCategory)
        {
            return SpellControllers.FirstOrDefault(c => c.Spell.SpellCategory == spellCategory);
        }

        /// <summary>
        /// Adds a launch to the budget and counts it as an extra ball. This lets BallsLeft rise
        /// above MaxBallsAtLevel, and IsFirstStep returns false while it does.
        /// </summary>
        public void IncreaseBallCount()
        {
            BallsLeft++;
            AdditionalBall++;
        }

        public bool HasStep()
        {
            return BallsLeft > 0;
        }

        /// <summary>
        /// BallsLeft only drops in BallDied, so this stays true until the last ball of the first
        /// launch is lost, unless an extra launch was added.
        /// </summary>
        public bool IsFirstStep()
        {
            return BallsLeft == MaxBallsAtLevel;
        }

        /// <summary>
        /// Reports the level with status Exit rather than a win or loss result, then loads the
        /// current episode.
        /// </summary>
        public void GoToMap()
        {
            MonoSingleton<DevToDevController>.Instance.SendQuantumEndEvent(HouseModel, FinishLevelStatus.Exit);
            MonoSingleton<MusicController>.Instance.ExitFromArkanoid();
            SceneManager.LoadEpisode(SceneManager.CurrentEpisodeId);
        }

        public AbstractSpellController GetSpellController(SpellCategory spellCategory)
        {
            foreach (var controller in _spellControllers)
            {
                if (controller.Spell.SpellCategory == spellCategory)
                {
                    return controller;
                }
            }

            return null;
        }

        public void AddLevelObject(LevelObject levelObject)
        {
            _levelObjects.Add(levelObject);
        }

        public void RemoveLevelObject(LevelObject levelObject)
        {
            _levelObjects.Remove(levelObject);
        }

        /// <summary>
        /// Restarts the 3-second window after which Update resets BrickAnimator's appearance sound
        /// counter, so the reset happens once no brick has been added for 3 s. Only categories
        /// already present as keys are counted.
        /// </summary>
        public void AddBrick(Bricks.Brick brick)
        {
            _timeToReset = 3f;
            if (_bricksCountByProtectiveWallCategory.ContainsKey(brick.BrickConfig.ProtectiveWallCategory))
            {
                _bricksCountByProtectiveWallCategory[brick.BrickConfig.ProtectiveWallCategory] += 1;
            }
            _bricks.Add(brick);
        }

        public bool HasActiveBalls()
        {
            return _activeBalls.Count > 0;
        }

        public bool HasActiveBricks()
        {
            return _bricks.Count > 0;
        }

        /// <summary>
        /// The brick leaves the list and the goal counter before OnBrickDestroyed and the goal
        /// check run. Listeners and KillTheRestOfBricks therefore see only the bricks that remain.
        /// </summary>
        public void RemoveBrick(Bricks.Brick brick)
        {
            LevelStatistic.OnBrickDestroyed();
            // Drops spawn only while CanDropResourceFromBrick allows it, at height 3 above the
            // brick's x and z. The level stays subscribed to the resource until
            // OnResourceDestroyed unsubscribes it.
            if (CanDropResourceFromBrick(brick))
            {
                var resourceObject =
                    PrefabFactory.InstantiateResource(brick.BrickConfig.BrickResourceDropConfig,
                        new Vector3(brick.transform.position.x, 3f, brick.transform.position.z));
                if (resourceObject != null)
                {
                    MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                        new ResourceAppearedMessage(brick.BrickConfig.BrickResourceDropConfig.Type));
                    resourceObject.OnResourceCatched += OnResourceCatched;
                    resourceObject.OnResourceDestroyed += OnResourceDestroyed;
                }
            }
            // The category count never goes below zero, even for a brick that was not added
            // through AddBrick.
            if (_bricksCountByProtectiveWallCategory.ContainsKey(brick.BrickConfig.ProtectiveWallCategory) &&
                _bricksCountByProtectiveWallCategory[brick.BrickConfig.ProtectiveWallCategory] > 0)
            {
                _bricksCountByProtectiveWallCategory[brick.BrickConfig.ProtectiveWallCategory] -= 1;
            }
            _bricks.Remove(brick);

            // In boss levels BricksLeftToWin is left alone, and the goal depends only on the king
            // brick.
            if (GetGoalType() == GoalType.RemoveAllBricks)
            {
                BricksLeftToWin--;
            }

            OnBrickDestroyed.Invoke(brick);
            // The brick just destroyed becomes the origin of the finishing blast. All balls are
            // then marked unused and have their bonuses disabled.
            if (IsLevelGoalCompleted())
            {
                KillTheRestOfBricks(brick);
                foreach (var ball in Balls)
                {
                    ball.Used = false;
                    ball.DisableAllBonuses();
                }
            }
        }

        /// <summary>
        /// A level whose house reports a boss on the current level is won by removing the king.
        /// Otherwise it is won by destroying the required number of bricks.
        /// </summary>
        public GoalType GetGoalType()
        {
            return HouseModel.HasBossOnCurrentLevel() ? GoalType.RemoveKing : GoalType.RemoveAllBricks;
        }

        public Bricks.Brick[] GetBricks()
        {
            return _bricks.ToArray();
        }

        public LevelObject[] GetLevelObjects()
        {
            return _levelObjects.ToArray();
        }

        /// <summary>
        /// Returns false for categories that are not keys in the dictionary.
        /// </summary>
        public bool HasProtectiveWallBrick(ProtectiveWallCategory category)
        {
            return _bricksCountByProtectiveWallCategory.ContainsKey(category) &&
                _bricksCountByProtectiveWallCategory[category] > 0;
        }


        /// <summary>
        /// Uses the outer faces of the walls, so a point inside a wall's collider still counts as
        /// inside the field. Points exactly on those faces count as outside.
        /// </summary>
        public bool IsObjectInField(Vector3 pos)
        {
            var leftX = LeftWallBounds.min.x;
            var rightX = RightWallBounds.max.x;

            var topZ = TopWallBounds.max.z;
            var bottomZ = BottomWallBounds.min.z;
            return pos.x > leftX && pos.x < rightX && pos.z < topZ && pos.z > bottomZ;
        }

        public bool IsObjectBelowBottomBorder(Vector3 pos)
        {
            var bottomZ = BottomWallBounds.min.z;
            return pos.z < bottomZ;
        }

        /// <summary>
        /// The messages manager hands the action a completion callback. The action plays the comic
        /// start effect, switches to SelectBall and then calls back. With immediate the action is
        /// shown now; otherwise it is only registered with the manager.
        /// </summary>
        public void StartLevelWithEffect(bool immediate = false)
        {
            Action<Action> action = (onComplete) =>
            {
                ComixEffectManager.ShowStart(() =>
                {
                    LevelPhase = LevelPhase.SelectBall;
                    onComplete();
                });
            };
            if (immediate)
            {
                LevelMessagesManager.Show(Arkanoid.LevelMessages.Enums.LevelMessageType.ComixEffect, action);
            }
            else
            {
                LevelMessagesManager.Register(Arkanoid.LevelMessages.Enums.LevelMessageType.ComixEffect, action);
            }
        }

        /// <summary>
        /// Looks up the house by the current level id, and Start depends on that house being found.
        /// Spells and spell controllers are gathered once here.
        /// </summary>
        private void Awake()
        {
            _unpauseTime = MaxUnpauseTime;
            PrefabFactory = FindObjectOfType<PrefabFactory>();
            _resourceDropsInitialized = false;
            foreach (var spell in FindObjectsOfType<BaseSpell>())
            {
                _spells.Add(spell);
            }
            _spellControllers = FindObjectsOfType<AbstractSpellController>();

            // Requires a ResourceController in the scene, since Hide is called on the result
            // without a null check.
            FindObjectOfType<ResourceController>().Hide();
            _playTime = 0;
            LevelStatistic = new LevelStatistic();
            TopWallBounds = transform.parent.Find("Field/Top").GetComponent<BoxCollider>().bounds;
            BottomWallBounds = transform.parent.Find("Field/Bottom").GetComponent<BoxCollider>().bounds;
            LeftWallBounds = transform.parent.Find("Field/Left").GetComponent<BoxCollider>().bounds;
            RightWallBounds = transform.parent.Find("Field/Right").GetComponent<BoxCollider>().bounds;

            CanShowSpells = MapManager.CanShowSpells();

            HouseModel = MapManager.GetHouseById(SceneManager.CurrentLevelId);
            Consumable = HouseModel.Consumable;
        }

        /// <summary>
        /// These subscriptions are paired with the removals in OnDisable. The BallController getter
        /// used here also fills _ballController, which Start calls directly.
        /// </summary>
        private void OnEnable()
        {
            BallController.OnBallSelected += BallSelected;
            BallController.OnBallLaunched += BallLaunched;
            Player.OnBonusCountIncreased += BonusCountIncreased;
        }

        /// <summary>
        /// Resource drops and BricksLeftToWin are both computed from _bricks here, so bricks added
        /// after Start get no drop and do not raise the goal count.
        /// </summary>
        private void Start()
        {
            HouseModel.OnLevelEnter();
            MonoSingleton<MusicController>.Instance.EnterToArkanoid();

            MaxBallsAtLevel = HouseModel.GetBallsCount();

            if (MaxBallsAtLevel == 0)
            {
                //если в переменной 0, то этот уровень не задействует алгоритм выбора количества шаров, поставим 3 вручную
                MaxBallsAtLevel = 3;
            }

            BallsLeft = MaxBallsAtLevel;
            AdditionalBall = 0;

            _uiCameraContainer.SetActive(true);

            MonoSingleton<QuestController>.Instance.QuestManager.InitLevel(this);

            InitResourceDrops();

            AdvertisingManager.OnLevelEnter();

            // Outside the editor scene, until the first tutorial block is completed, this method
            // leaves the phase at Intro and queues no start effect.
            if (SceneManager.IsEditorSceneLoaded() || MonoSingleton<TutorialController>.Instance.IsFirstTutorialBlockCompleted())
            {
                StartLevelWithEffect();
            }

            // The level-start statistic is sent only for a house at level 0.
            if (HouseModel.Level == 0)
            {
                StartCoroutine(SendStatisticOnLevelStart(HouseModel));
            }

            _ballController.Initialize(true);

            // Editor example: 40 bricks at 25 percent give 10 bricks to win, and 0 percent means
            // all 40. The result is clamped to between 1 and the brick count.
            if (SceneManager.IsEditorSceneLoaded())
            {
                var percent = _bricksGoalPercent > 0 ? Mathf.Clamp(_bricksGoalPercent, 1, 100) : 100;
                BricksLeftToWin = Mathf.Clamp((int) ((_bricks.Count * percent) / 100), 1, _bricks.Count);
            }
            else
            {
                // Outside the editor, the house settings decide the count from the number of
                // registered bricks.
                BricksLeftToWin = HouseModel.Settings.GetBricksToKillCount(_bricks.Count);
            }

            // Set last, so OnLevelPhaseChanged listeners already see the launch budget and goal
            // counter filled.
            LevelPhase = LevelPhase.Intro;

            MonoSingleton<DevToDevController>.Instance.SendNpe_LevelOpened(HouseModel.Settings.Id);
        }

        /// <summary>
        /// If both flags are set, LastBallLost runs first. It leaves _gameWin set, so GameWin
        /// follows on the next frame. Play time grows only while neither flag is set.
        /// </summary>
        private void Update()
        {
            if (_gameWin && !_lastBallLost)
            {
                GameWin();
            }
            else if (_lastBallLost)
            {
                LastBallLost();
            }
            else if (!Paused && LevelPhase == LevelPhase.Game)
            {
                _playTime += Time.deltaTime;
            }

            // Counts down the window restarted by AddBrick and resets the shared sound counter
            // once it expires. It stays idle until AddBrick sets the window again.
            if (_timeToReset > 0)
            {
                _timeToReset -= Time.deltaTime;
                if (_timeToReset <= 0)
                {
                    BrickAnimator.BricksAppearanceSoundCounter = 0;
                }
            }
        }

        /// <summary>
        /// Clears each ball's WallHited at the end of every frame, so a value set during one frame
        /// is gone by the next.
        /// </summary>
        private void LateUpdate()
        {
            foreach (var ball in Balls)
            {
                ball.WallHited = null;
            }
        }

        /// <summary>
        /// Tells Player that the level was left whenever this component is disabled, whatever the
        /// cause.
        /// </summary>
        private void OnDisable()
        {
            Player.OnLevelExit();
            BallController.OnBallSelected -= BallSelected;
            BallController.OnBallLaunched -= BallLaunched;
            Player.OnBonusCountIncreased -= BonusCountIncreased;
        }

        /// <summary>
        /// For boss levels the king is found among registered bricks by the KingBrick tag. The goal
        /// counts as met once the king is no longer registered or its health is 0 or less.
        /// </summary>
        private bool IsLevelGoalCompleted()
        {
            var goalType = GetGoalType();
            switch (goalType)
            {
                case GoalType.RemoveAllBricks:
                    return BricksLeftToWin <= 0;
                case GoalType.RemoveKing:
                    var king = _bricks.FirstOrDefault(x => x.gameObject.CompareTag("KingBrick"));
                    return king == null || king.Health <= 0;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Runs every time the phase changes to Game, so it can run several times in one level.
        /// </summary>
        private void OnGamePhaseStarted()
        {
            BonusManager.EnableDefaultLevelBonus();

            var spellControllers = _spellControllers;
            for (int i = 0; i < spellControllers.Length; i++)
            {
                var controller = spellControllers[i];
                if (controller.Spell.IsSpellEnabled)
                {
                    MapManager.SpellHintCounterHelper.OnSpellUsedOnLevel(
                        HouseModel.Settings.Id, controller.Spell.SpellCategory);
                }
            }
        }

        /// <summary>
        /// Checked both for spawned drops and for resources credited when the rest of the bricks is
        /// cleared. In both cases the phase must be Game at that moment and the brick must have a
        /// drop config, as assigned by InitResourceDrops.
        /// </summary>
        private bool CanDropResourceFromBrick(Bricks.Brick brick)
        {
            return MapManager.CanDropResources() &&
                LevelPhase == LevelPhase.Game &&
                brick.BrickConfig.BrickResourceDropConfig != null;
        }

        /// <summary>
        /// Adds the caught amount to the running total and reports that total.
        /// </summary>
        private void OnResourceCatched(Resource resource)
        {
            CollectedResources[resource.ResourceType] += resource.ResourceCount;
            OnResourcesChanged.Invoke(resource.ResourceType, CollectedResources[resource.ResourceType]);
        }

        /// <summary>
        /// Unsubscribes both handlers so a destroyed resource no longer calls into the level.
        /// </summary>
        private void OnResourceDestroyed(Resource resource)
        {
            resource.OnResourceDestroyed -= OnResourceDestroyed;
            resource.OnResourceCatched -= OnResourceCatched;
        }

        /// <summary>
        /// The bonus type and count are ignored; the ball of that category is selected again with
        /// both flags true.
        /// </summary>
        private void BonusCountIncreased(BallCategory category, BonusIncreaseType type, int count)
        {
            BallController.SelectBall(category, true, true);
        }

        /// <summary>
        /// Splits each resource over its own block of shuffled droppable bricks. With 10 droppable
        /// bricks and 3 resources, each block is 3 bricks and block k starts at brick k * 3. A
        /// value below 3 goes whole to the block's first brick, a value of 7 is split 2, 2 and 3,
        /// and brick 9 gets nothing.
        /// </summary>
        private void InitResourceDrops()
        {
            // Returns early without setting the flag when there are no droppable bricks or no
            // resources. Only a completed assignment marks the drops as done.
            if (_resourceDropsInitialized)
            {
                return;
            }

            MaxLevelResources = HouseModel.GetLevelResources();
            var dropableBricks = _bricks.Where(brick => brick.BrickConfig.CanDropResource).ToArray();
            if (dropableBricks.Length == 0)
            {
                return;
            }
            var resources = MaxLevelResources.GetDropableResource(dropableBricks.Length);
            if (resources.Count == 0)
            {
                return;
            }

            // The integer division already floors here. When maxResourceForBlocks is 1, each
            // resource goes whole to a single brick.
            int maxResourceForBlocks = Mathf.FloorToInt(dropableBricks.Length / resources.Count);
            dropableBricks.Shuffle();

            int index = 0;
            foreach (var resource in resources)
            {
                if (resource.Value < maxResourceForBlocks || maxResourceForBlocks == 1)
                {
                    dropableBricks[index * maxResourceForBlocks].BrickConfig.BrickResourceDropConfig =
                        new BrickResourceDropConfig() { Type = resource.Key, Count = resource.Value };
                }
                else
                {
                    // The last brick in the block takes the remainder, so the counts add up to the
                    // full value. For example, 8 over 3 bricks gives 2, 2 and 4.
                    int resourceToBlock = Mathf.FloorToInt(resource.Value / ((float) maxResourceForBlocks));
                    for (int i = 0; i < maxResourceForBlocks; i++)
                    {
                        int intex = index * maxResourceForBlocks + i;
                        dropableBricks[intex].BrickConfig.BrickResourceDropConfig = new BrickResourceDropConfig()
                        {
                            Type = resource.Key, Count =
                                i != maxResourceForBlocks - 1
                                    ? resourceToBlock
                                    : resource.Value - (resourceToBlock * (maxResourceForBlocks - 1))
                        };
                    }
                }

                index++;
            }

            _resourceDropsInitialized = true;
        }

        /// <summary>
        /// Marks balls unused, removes spawned bonuses and hides active resources. GameWin and
        /// KillTheRestOfBricks call CollectActiveResources before this, while LastBallLost only
        /// hides them.
        /// </summary>
        private void DestroySceneObjects()
        {
            foreach (var ball in Balls)
            {
                ball.Used = false;
            }

            BonusManager.DestroyInstantiatedBonuses();

            for (int i = 0; i < PrefabFactory.ActiveResources.Count; i++)
            {
                PrefabFactory.ActiveResources[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The LevelPhase setter keeps the end flags for the Win phase, so _gameWin must be cleared
        /// here. Otherwise Update would call this again every frame.
        /// </summary>
        private void GameWin()
        {
            LevelPhase = LevelPhase.Win;
            CollectActiveResources();
            DestroySceneObjects();

            _gameWin = false;

            MonoSingleton<MusicController>.Instance.Win();
            RuntimeManager.PlayOneShot(_extraballWinparty);
            RuntimeManager.PlayOneShot(_levelWinHappyMusic);

            WaitAndWin();
        }

        private void CollectActiveResources()
        {
            for (int i = 0; i < PrefabFactory.ActiveResources.Count; i++)
            {
                PrefabFactory.ActiveResources[i].Collect();
            }
        }

        /// <summary>
        /// Clears _lastBallLost for the same reason as GameWin. The loss is reported by GameLost,
        /// which is public and not called from this class.
        /// </summary>
        private void LastBallLost()
        {
            LevelPhase = LevelPhase.Loose;
            DestroySceneObjects();

            _lastBallLost = false;
        }

        /// <summary>
        /// Sends the loss to statistics, the message queue and analytics, in the same order
        /// WaitAndWin uses for a win.
        /// </summary>
        public void GameLost()
        {
            LevelStatistic.OnLevelEnd(false, _playTime, HouseModel.Settings.Id, HouseModel.TimesCompleted, HouseModel.Level);
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new LevelLostMessage(HouseModel.Settings.Id));
            StartCoroutine(SendStatisticLooseEvent(HouseModel));
        }

        /// <summary>
        /// Seconds left before the brick appearance sound counter is reset. It starts at 3, so the
        /// counter is also reset 3 s after load if no brick is added.
        /// </summary>
        private float _timeToReset = 3f;

        /// <summary>
        /// Runs in a single call: it reports the win, marks balls unused, sets the coin total,
        /// computes both scores, queues the completion message and raises OnLevelWin.
        /// </summary>
        private void WaitAndWin()
        {
            LevelStatistic.OnLevelEnd(true, _playTime, HouseModel.Settings.Id, HouseModel.TimesCompleted, HouseModel.Level);
            foreach (var ball in Balls)
            {
                ball.Used = false;
            }

            // Coins are set, not added: any coins counted so far are replaced by the house's
            // configured amount.
            CollectedResources[ResourceType.Coin] = HouseModel.GetLevelResources().Coin;

            Points = CalculatePoints();
            TotalPoints = ComboManager.CalculatePoints(Points);

            StartCoroutine(SendStatisticWinEvent(HouseModel));
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                new LevelCompleteMessage(HouseModel.Settings.Id, TotalPoints, false));
            OnLevelWin.Invoke();
            MapManager.SpellHintCounterHelper.OnLevelWin(HouseModel.Settings.Id);
        }

        /// <summary>
        /// Like the two coroutines below, this sends its events on the first step and then yields
        /// once, so StartCoroutine adds no delay before sending.
        /// </summary>
        private IEnumerator SendStatisticOnLevelStart(HouseModel houseModel)
        {
            MonoSingleton<DevToDevController>.Instance.SendLevelUp(houseModel.Settings.Id);
            yield return true;
        }

        private IEnumerator SendStatisticWinEvent(HouseModel houseModel)
        {
            MonoSingleton<DevToDevController>.Instance.SendQuantumEndEvent(houseModel, FinishLevelStatus.True);
            MonoSingleton<DevToDevController>.Instance.SendItemReceivedEvent(houseModel, FinishLevelStatus.True,
                CollectedResources);
            MonoSingleton<DevToDevController>.Instance.SendLevelStatsEvent(LevelStatistic);
            yield return true;
        }

        private IEnumerator SendStatisticLooseEvent(HouseModel houseModel)
        {
            MonoSingleton<DevToDevController>.Instance.SendQuantumEndEvent(houseModel, FinishLevelStatus.False);
            MonoSingleton<DevToDevController>.Instance.SendLevelStatsEvent(LevelStatistic);
            yield return true;
        }

        /// <summary>
        /// Example with the defaults: 30 s of play gives 50 - 15 = 35 for time. 2 simple and 1 fire
        /// launches give 50 - 1 - 0.5 = 48.5, which Mathf.RoundToInt rounds to the even 48. The
        /// paddle points are added on top. Launches of other categories cost nothing.
        /// </summary>
        private int CalculatePoints()
        {
            var pointsForTime = Mathf.RoundToInt(_maxPointsForTime - _coefficientForTime * _playTime);
            pointsForTime = pointsForTime >= 1 ? pointsForTime : 1;

            var simpleBalls = _launchedBalls.Count(b => b == BallCategory.Simple);
            simpleBalls = simpleBalls <= 3 ? simpleBalls : 3;

            var fireBalls = _launchedBalls.Count(b => b == BallCategory.Fire);
            fireBalls = fireBalls <= 3 ? fireBalls : 3;

            var pointsForBalls = Mathf.RoundToInt(_maxPointsFoBalls -
                simpleBalls * _coefficientForSimpleBalls -
                fireBalls * _coefficientFoFireBalls);

            return pointsForTime + pointsForBalls + FingerPaddleController.GetPaddlePoints();
        }

        /// <summary>
        /// Takes a floating text from the pool, and the completion callback passed to Init hands it
        /// back to the pool.
        /// </summary>
        public void SpawnFloatingText(string text, Vector3 spawnPosition, bool isNumericText = false)
        {
            FloatingText floatingText = PrefabFactory.GetFloatingText();
            floatingText.Init(spawnPosition, text,
                () => { PrefabFactory.SetFloatingText(floatingText); }, isNumericText);
            floatingText.Spawn();
        }

        /// <summary>
        /// Only these four categories are counted by AddBrick and RemoveBrick; bricks of other
        /// categories are skipped.
        /// </summary>
        private readonly Dictionary<ProtectiveWallCategory, int> _bricksCountByProtectiveWallCategory =
            new Dictionary<ProtectiveWallCategory, int>()
            {
                {ProtectiveWallCategory.Blue, 0},
                {ProtectiveWallCategory.Purple, 0},
                {ProtectiveWallCategory.Green, 0},
                {ProtectiveWallCategory.Orange, 0}
            };

        /// <summary>
        /// Starts each level at zero for the four resource types; CollectedResources exposes this
        /// same instance.
        /// </summary>
        private readonly Dictionary<ResourceType, int> _collectedResources = new Dictionary<ResourceType, int>()
        {
            {ResourceType.Elixir, 0},
            {ResourceType.Wood, 0},
            {ResourceType.Crystal, 0},
            {ResourceType.Coin, 0}
        };

        /// <summary>
        /// Ignores None. If the goal is already met while a ball is being chosen, the level
        /// finishes without a launch. Otherwise the ball at index 0 is reused when its category
        /// matches, or pooled and replaced by a new one. Either way the ball is then parked asleep
        /// at the start position, facing forward, with effects off.
        /// </summary>
        private void BallSelected(BallCategory ballCategory, Vector3 startPosition)
        {
            if (ballCategory == BallCategory.None)
            {
                return;
            }

            if (IsLevelGoalCompleted() && LevelPhase == LevelPhase.SelectBall)
            {
                _gameWin = true;
                KillTheRestOfBricks();
                return;
            }

            // Set when a new ball came from the pool, so that ball is appended after setup; a
            // reused ball is already in the list.
            var donttouch = false;

            Ball ball;
            if (Balls.Count <= 0 || Balls[0].Category != ballCategory)
            {
                donttouch = true;
                if (Balls.Count > 0)
                {
                    Balls[0].OnDied -= BallDied;
                    PrefabFactory.SetBall(Balls[0]);
                    Balls.Remove(Balls[0]);
                }
                ball = PrefabFactory.GetBall(ballCategory);
                ball.OnDied += BallDied;

                ball.Spawn(startPosition, Vector3.forward);
            }
            else
            {
                ball = Balls[0];
            }

            ball.Used = false;
            ball.Sleeping = true;
            ball.Position = startPosition;
            ball.Direction = Vector3.forward;
            ball.IsVisualEffectEnable = false;
            
            if (donttouch)
            {
                Balls.Add(ball);
            }
        }

        /// <summary>
        /// Records the category for the ball score and closes the ball controller until BallDied
        /// opens it again. The ball is respawned at the launch position in the launch direction and
        /// marked used.
        /// </summary>
        private void BallLaunched(BallCategory ballCategory, Vector3 ballDirection, Vector3 startPosition)
        {
            _launchedBalls.Add(ballCategory);
            BallController.IsOpened = false;

            Ball ball;
            if (Balls.Count <= 0 || Balls[0].Category != ballCategory)
            {
                if (Balls.Count > 0)
                {
                    Balls[0].OnDied -= BallDied;
                    PrefabFactory.SetBall(Balls[0]);
                    Balls.Remove(Balls[0]);
                }
                ball = PrefabFactory.GetBall(ballCategory);
                ball.OnDied += BallDied;
            }
            else
            {
                ball = Balls[0];
            }

            ball.Spawn(startPosition, ballDirection);
            ball.Used = true;
            ball.IsVisualEffectEnable = true;
            ball.UpdateAnimation("Idle");

            MonoSingleton<MusicController>.Instance.OnBallStart();
        }

        /// <summary>
        /// Spawns an extra ball that ignores collisions with every ball already in play. The angle
        /// is in degrees from forward (+z) toward +x: 0 gives (0, 0, 1) and 90 gives (1, 0, 0).
        /// Because the ball joins Balls, losing it costs no launch while another ball is still
        /// alive.
        /// </summary>
        public void InitBall(Ball ball, Vector3 position, float angle)
        {
            ball.OnDied += BallDied;
            
            foreach (var levelBall in Balls)
            {
                Physics.IgnoreCollision(ball.Collider, levelBall.Collider);
            }

            var direction = new Vector3(Mathf.Sin(Mathf.Deg2Rad * angle), 0, Mathf.Cos(Mathf.Deg2Rad * angle));
            direction.y = 0;
            
            ball.IsAdditionalBall = true;
            ball.Spawn(position, direction);
            ball.Used = true;
            ball.IsVisualEffectEnable = true;
            ball.UpdateAnimation("Idle");
            ball.Sleeping = false;
            ball.ActivateCatchBonusEffetct();
            Balls.Add(ball);
        }

        /// <summary>
        /// A launch is spent only when the last ball in play dies. The hint counter is told of a
        /// ball death only while no extra launch has been added.
        /// </summary>
        private void BallDied(Ball ball)
        {
            if (AdditionalBall == 0)
            {
                MapManager.SpellHintCounterHelper.OnBallDied(HouseModel.Settings.Id);
            }
            ball.DisableAllBonuses();
            Balls.Remove(ball);
            ball.Used = false;
            ball.OnDied -= BallDied;
            PrefabFactory.SetBall(ball);

            // Other balls are still in play, so the round continues without spending a launch.
            if (Balls.Count > 0)
            {
                return;
            }

            BallsLeft--;
            OnBallDied.Invoke(ball);
            DisableAllSpells();

            foreach (var activeBall in Balls)
            {
                activeBall.Used = false;
            }

            BallController.IsOpened = true;


            // With no launches left, the loss is only flagged and Update handles it. Otherwise the
            // level moves to BallDied and waits for the next ball selection.
            if (!HasStep())
            {
                _lastBallLost = true;
            }
            else
            {
                LevelPhase = LevelPhase.BallDied;
                MonoSingleton<MusicController>.Instance.BallLoose();
            }

            // Lets queued level messages run now that the round has ended.
            LevelMessagesManager.Run();
        }

        /// <summary>
        /// Deactivates every spell gathered in Awake when the last ball dies.
        /// </summary>
        private void DisableAllSpells()
        {
            foreach (var spell in _spells)
            {
                spell.Deactivate();
            }
        }

        /// <summary>
        /// Category of every launch in this level, read only by CalculatePoints.
        /// </summary>
        private readonly List<BallCategory> _launchedBalls = new List<BallCategory>();
        private readonly List<BaseSpell> _spells = new List<BaseSpell>();

        /// <summary>
        /// Guarded by _levelPrefinished, so it runs once per level even if both RemoveBrick and
        /// BallSelected reach it. Resources are collected and scene objects cleared at once. The
        /// remaining bricks are destroyed after the blast delay, which is 1 s without a
        /// FinishLevelBoom, and only then is _gameWin set.
        /// </summary>
        private void KillTheRestOfBricks(Bricks.Brick lastDeadBrick = null)
        {
            if (_levelPrefinished)
            {
                return;
            }

            OnKillingTheRestOfBricks.Invoke();
            bool bricksExist = _bricks.Count != 0;

            float destroyDelayTime = 1f;
            FinishLevelBoom finishLevelBoom = null;
            GameObject finishLevelPrefab = null;

            // The blast prefab is created only when bricks remain. Without an origin brick, as
            // when called from BallSelected, it is placed at the level's position.
            if (bricksExist)
            {
                finishLevelPrefab = Instantiate(_finishLevelPrefab);

                if (lastDeadBrick != null)
                {
                    finishLevelPrefab.transform.SetParent(lastDeadBrick.Transform, false);
                    finishLevelPrefab.transform.localScale = Vector3.zero;
                }
                else
                {
                    finishLevelPrefab.transform.parent = gameObject.transform;
                    finishLevelPrefab.transform.position = gameObject.transform.position;
                }

                finishLevelBoom = finishLevelPrefab.GetComponent<FinishLevelBoom>();
                if (finishLevelBoom != null)
                {
                    destroyDelayTime = finishLevelBoom.DelayBeforeDestroy;
                }
            }

            // Slow motion applies only when the prefab has a FinishLevelBoom with it enabled.
            if (finishLevelBoom != null && finishLevelBoom.EnableSlowTime)
            {
                TimeScaleController.TimeScaleInOut("LevelFinish",
                    finishLevelBoom.SlowDownFactor,
                    finishLevelBoom.SlowInTime,
                    finishLevelBoom.SlowOutTime);
            }

            Action destroyAction = () =>
            {
                foreach (var brick in _bricks)
                {
                    // Drops from the remaining bricks are credited straight to the totals instead
                    // of being spawned.
                    if (CanDropResourceFromBrick(brick))
                    {
                        CollectedResources[brick.BrickConfig.BrickResourceDropConfig.Type] +=
                            brick.BrickConfig.BrickResourceDropConfig.Count;
                    }

                    // Bricks are destroyed in a wave: each waits DestroyDelayByDistance times its
                    // distance from the last destroyed brick, so 0.1 per unit at 5 units gives 0.5
                    // s. Without an origin or blast component they all go at once.
                    if (lastDeadBrick != null && finishLevelBoom != null)
                    {
                        var distance = brick.GetDistanceTo(lastDeadBrick.Transform.position);
                        var destroyDelay = finishLevelBoom.DestroyDelayByDistance * distance;
                        CoroutineManager.RunWithDelay(brick.PlayDestroy, destroyDelay);
                    }
                    else
                    {
                        brick.PlayDestroy();
                    }
                }
                // The list is emptied before the delayed animations finish. Setting _gameWin lets
                // Update run GameWin.
                _bricks.Clear();
                _gameWin = true;
            };

            CollectActiveResources();
            DestroySceneObjects();
            CoroutineManager.RunWithDelay(destroyAction, destroyDelayTime);
            _levelPrefinished = true;
        }

        private int _ballsLeft;

        /// <summary>
        /// Backing list for Balls. Balls removed from it are returned to the pool through
        /// PrefabFactory.SetBall.
        /// </summary>
        private readonly List<Ball> _activeBalls = new List<Ball>();
        private readonly List<Bricks.Brick> _bricks = new List<Bricks.Brick>();

        private readonly List<LevelObject> _levelObjects = new List<LevelObject>();

        /// <summary>
        /// _gameWin and _lastBallLost are end-of-round requests that Update reads.
        /// _levelPrefinished is never cleared, so the finishing blast can start only once.
        /// </summary>
        private bool _gameWin;
        private bool _lastBallLost;
        private bool _levelPrefinished;

        /// <summary>
        /// Filled by the BallController getter; Start calls Initialize on this field directly.
        /// </summary>
        private BallController _ballController;
        /// <summary>
        /// Set only after InitResourceDrops has assigned drops, so the drops are not assigned
        /// twice.
        /// </summary>
        private bool _resourceDropsInitialized;

        private ComixEffectManager _comixEffectManager;
        private LevelMessagesManager _levelMessagesManager;
        private FlyingCameraController _flyingCameraController;
        private KingDecoration _kingDecoration;
        private AbstractSpellController[] _spellControllers;
        private ComboManager _comboManager;
        private ShakeController _shakeController;
        private FingerPaddleController _fingerPaddleController;
    }
}

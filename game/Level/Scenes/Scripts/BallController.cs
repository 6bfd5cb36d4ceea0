/*
 * Runs the ball-selection step between shots. It opens the spell and ball card panels, picks which
 * ball category goes next, and on a slingshot launch hands that category to listeners and moves
 * the level into the Game phase. Selection and launch are reported through OnBallSelected and
 * OnBallLaunched. The balls-left counter panel is shown or hidden in response to ball deaths and
 * phase changes, which it subscribes to while enabled. SelectFirstBall and LaunchBallFromSlingshot
 * both act only in the SelectBall phase.
 */
using System;
using Welvalin.Arkanoid;
using Welvalin.Assets.Scripts.Arkanoid.UI;
using Welvalin.Balls.Enums;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Balls;
using Welvalin.UI.Arkanoid.Spells;
using static Welvalin.Shared.Scripts.Game;
using Shared.Scripts.Panels;
using Shared.Scripts.Panels.Controllers;
using UnityEngine;
using Random = UnityEngine.Random;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Shared.Utils;

namespace Welvalin.Level.Scenes.Scripts
{
    public class BallController : MonoBehaviour
    {
        private static readonly int TriggerOpenCards = Animator.StringToHash("Open");
        private static readonly int TriggerCloseCards = Animator.StringToHash("Close");
        
        [SerializeField]
        private Vector3 _startPoint;
        [SerializeField]
        private Animator _spellsAnimator;
        [SerializeField]
        private Animator _ballsAnimator;
        [SerializeField]
        private BallView[] _ballViews;
        
        /// <summary>
        /// Set when a selection is marked as an additional ball; while it is set, entering the
        /// SelectBall phase shows the balls-left panel again.
        /// </summary>
        private bool _additionalBallActivated;
        private BallsCountPanel _ballsCountPanel;

        private Arkanoid.Level _level;
        private Arkanoid.Level Level => _level ? _level : _level = FindObjectOfType<Arkanoid.Level>();

        private BallsCountPanel BallsCountPanel => _ballsCountPanel
            ? _ballsCountPanel
            : _ballsCountPanel = FindObjectOfType<BallsCountPanel>();

        public QAction<BallCategory, Vector3> OnBallSelected = new QAction<BallCategory, Vector3>();
        public QAction<BallCategory, Vector3, Vector3> OnBallLaunched = new QAction<BallCategory, Vector3, Vector3>();

        public bool IsOpened { get; set; }
        public BallCategory SelectedBall { get; private set; }

        public void SelectFirstBall()
        {
            if (Level.LevelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            // The panel opens at once, or, when the level needs the spell hint, only after the
            // hint panel reports back. The ball choice below does not wait for the hint.
            var isNeedSpellHint = MapManager.NeedShowSpellHintForLevel(Level.HouseModel.Settings.Id);
            if (isNeedSpellHint)
            {
                var useSpellPanel = (UseSpellPanel) MonoSingleton<PanelsManager>.Instance.GetPanel(ModalPanelType.UseSpellPanel);
                useSpellPanel.Init(() => { });
                useSpellPanel.Show(b => { OpenPanel(); });
            }
            else
            {
                OpenPanel();
            }

            // Fire wins over Simple, and with no balls of either kind left Simple is chosen
            // anyway, so a category is always reported.
            SelectedBall = GetNextBall();
            if (SelectedBall == BallCategory.None)
            {
                SelectedBall = BallCategory.Simple;
            }
            
            OnBallSelected.Invoke(SelectedBall, _startPoint);
        }

        public void LaunchBallFromSlingshot(Vector3 direction, Vector3 origin)
        {
            if (Level.LevelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            foreach (var spellController in Level.SpellControllers)
            {
                spellController.View.Close();
            }

            // Listeners get the launch while the phase is still SelectBall, because the switch to
            // Game comes after it. The category falls back to Simple if none was set.
            OnBallLaunched.Invoke(GetSelectedBallCategory(), direction, origin);
            Level.LevelPhase = LevelPhase.Game;
            Level.LevelStatistic.OnBallLaunches();
            // One ball of the launched category is taken from the player's stock after the launch.
            Player.DecreaseBallCount(GetSelectedBallCategory(), 1);
        }

        private BallCategory GetNextBall()
        {
            if (Player.GetBallCount(BallCategory.Fire) > 0)
            {
                return BallCategory.Fire;
            }
            
            if (Player.GetBallCount(BallCategory.Simple) > 0)
            {
                return BallCategory.Simple;
            }
            
            return BallCategory.None;
        }

        /// <summary>
        /// Picking a normal ball after an additional one logs an error but still goes through, and
        /// the flag then follows the new call. With fireEvent false the selection changes silently.
        /// </summary>
        public void SelectBall(BallCategory category, bool fireEvent = true, bool additionalBall = false)
        {
            SelectedBall = category;
            if (_additionalBallActivated && !additionalBall)
            {
                Debug.LogError("Can't continue game after free ad ball used");
            }

            _additionalBallActivated = additionalBall;

            if (fireEvent)
            {
                OnBallSelected.Invoke(SelectedBall, _startPoint);
            }
        }

        /// <summary>
        /// The spell card panel always opens. The spell view refresh and the ball card panel happen
        /// only when the level reports a step, and the counter panel is shown only if it isn't up
        /// already.
        /// </summary>
        public void OpenPanel()
        {
            foreach (var ballView in _ballViews)
            {
                ballView.Refresh();
            }
            
            IsOpened = true;
            OpenPanel(_spellsAnimator);
            if (Level.HasStep())
            {
                foreach (var spellController in Level.SpellControllers)
                {
                    spellController.View.Refresh(false);
                }
                OpenPanel(_ballsAnimator);   
            }
            if (!BallsCountPanel.Showed)
            {
                BallsCountPanel.Show(Level.BallsLeft);
            }
        }

        /// <summary>
        /// Mirrors OpenPanel, except that the counter panel is hidden in every case.
        /// </summary>
        public void ClosePanel()
        {
            IsOpened = false;
            ClosePanel(_spellsAnimator);
            if (Level.HasStep())
            {
                foreach (var spellController in Level.SpellControllers)
                {
                    spellController.View.OnHide();
                }
                ClosePanel(_ballsAnimator);    
            }
            BallsCountPanel.Hide();
        }

        public void Initialize(bool graphicalBallCount = true)
        {
            BallsCountPanel.Initialize(Level.MaxBallsAtLevel, graphicalBallCount);
        }
        
        /// <summary>
        /// Subscribing on enable and unsubscribing on disable keeps a disabled controller from
        /// getting level events.
        /// </summary>
        private void OnEnable()
        {
            Level.OnLevelPhaseChanged += LevelPhaseChanged;
            Level.OnBallDied += OnBallDied;
        }

        private void OnDisable()
        {
            Level.OnLevelPhaseChanged -= LevelPhaseChanged;
            Level.OnBallDied -= OnBallDied;
        }

        private void OnBallDied(Ball ball)
        {
            BallsCountPanel.Show(Level.BallsLeft);
        }

        public void HideBallCountPanel()
        {
            BallsCountPanel.Hide();
        }
        
        /// <summary>
        /// A win hides the counter panel while a loss leaves it up, and both close both card
        /// panels. Every other phase stops after the additional-ball check.
        /// </summary>
        private void LevelPhaseChanged(LevelPhase levelPhase)
        {
            if (_additionalBallActivated && levelPhase == LevelPhase.SelectBall)
            {
                BallsCountPanel.Show(Level.BallsLeft);
            }
            
            if (levelPhase != LevelPhase.Win && levelPhase != LevelPhase.Loose)
            {
                return;
            }

            if (levelPhase == LevelPhase.Win)
            {
                BallsCountPanel.Hide();
            }

            ClosePanel(_spellsAnimator);
            ClosePanel(_ballsAnimator);
        }

        /// <summary>
        /// Clearing the opposite trigger first keeps a pending close from firing after this open;
        /// ClosePanel does the same the other way round.
        /// </summary>
        private void OpenPanel(Animator animator)
        {
            animator.ResetTrigger(TriggerCloseCards);
            animator.SetTrigger(TriggerOpenCards);
        }

        private void ClosePanel(Animator animator)
        {
            animator.ResetTrigger(TriggerOpenCards);
            animator.SetTrigger(TriggerCloseCards);
        }
        
        private BallCategory GetSelectedBallCategory()
        {
            return SelectedBall == BallCategory.None ? BallCategory.Simple : SelectedBall;
        }
    }
}

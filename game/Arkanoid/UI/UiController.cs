/*
 * Connects level events to the game UI panels. A launched ball opens the game-phase panel, and a
 * win or a lost ball closes it. A lost ball also queues a ComixEffect message that either returns
 * the level to ball selection, when a step is left, or opens the buy-turn panel. On that panel,
 * accepting adds a ball and declining ends the level as lost. BuySpell pauses the level behind the
 * spell shop, hiding the ball and game-phase panels and reopening them when the shop closes.
 */
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.BuyBallPanel;
using Welvalin.BuySpellPanel;
using Welvalin.EndLevelPanel;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Shared.Scripts.Panels;
using UnityEngine;


namespace Welvalin.Arkanoid.UI
{
    public class UiController : MonoBehaviour
    {
        [SerializeField] private BallController _ballPanel;

        private Level _level;
        private GamePhasePanel _gamePhasePanel;

        /// <summary>
        /// Looks the panel up on first use and caches it; Unity's bool test fails for a destroyed
        /// object, so the scene is searched again in that case.
        /// </summary>
        private GamePhasePanel GamePhasePanel
        {
            get
            {
                if (_gamePhasePanel)
                {
                    return _gamePhasePanel;
                }

                return _gamePhasePanel = FindObjectOfType<GamePhasePanel>();
            }
        }

        public GameObject InstantiateComboTextAction(GameObject go)
        {
            var spawnedText = Instantiate(go, _gamePhasePanel.transform);
            return spawnedText;
        }

        public void BuySpell(SpellCategory category, System.Action callback = null)
        {
            // Read before closing, so the shop's close callback reopens the ball panel only if it
            // was open when the purchase started.
            var ballPanelOpened = _ballPanel.IsOpened;

            if (ballPanelOpened)
            {
                _ballPanel.ClosePanel();
            }

            if (_level.LevelPhase == LevelPhase.Game)
            {
                GamePhasePanel.Close();
            }

            var buySpellPanel = (BuySpellPanel.BuySpellPanel) PanelsManager.Instance.GetPanel(ModalPanelType.BuySpell);
            // Wraps the caller's callback so that a null one is simply skipped.
            buySpellPanel.Init(category, () =>
            {
                if (callback != null)
                {
                    callback();
                }
            });

            PanelsManager.Instance.ShowPanel(buySpellPanel, result =>
            {
                if (ballPanelOpened)
                {
                    _ballPanel.OpenPanel();
                }

                // The phase is read again when the shop closes, so a phase change while it was
                // shown decides whether the game-phase panel comes back.
                if (_level.LevelPhase == LevelPhase.Game)
                {
                    GamePhasePanel.Open();
                }
            }, true);

            _level.Pause();
        }

        /// <summary>
        /// _level is found in Awake so that OnEnable, which Unity runs after Awake on the same
        /// object, can subscribe to its events.
        /// </summary>
        private void Awake()
        {
            _level = FindObjectOfType<Level>();
        }

        private void OnEnable()
        {
            _ballPanel.OnBallLaunched += BallLaunched;
            _level.OnLevelWin += LevelWin;
            _level.OnBallDied += BallDied;
            _level.OnLevelPhaseChanged += LevelPhaseChanged;
        }

        private void OnDisable()
        {
            _ballPanel.OnBallLaunched -= BallLaunched;
            _level.OnLevelWin -= LevelWin;
            _level.OnBallDied -= BallDied;
            _level.OnLevelPhaseChanged -= LevelPhaseChanged;
        }

        private void BallLaunched(Welvalin.Balls.Enums.BallCategory ballCategory, Vector3 ballDirection, Vector3 startPosition)
        {
            GamePhasePanel.Open();
        }

        private void LevelPhaseChanged(LevelPhase levelPhase)
        {
            if (levelPhase == LevelPhase.SelectBall)
            {
                _ballPanel.SelectFirstBall();
            }
        }

        private void LevelWin()
        {
            GamePhasePanel.Close();
        }

        private void BallDied(Ball ball)
        {
            GamePhasePanel.Close();
            // With a step left the lost-ball effect leads back to ball selection; otherwise it
            // leads to the offer of another turn.
            if (_level.HasStep())
            {
                // The message manager hands in onComplete; it is called only after the phase
                // change or the panel opening, so the effect counts as finished once its follow-up
                // has started.
                _level.LevelMessagesManager.Register(LevelMessageType.ComixEffect, onComplete =>
                   {
                       _level
                           .ComixEffectManager
                           .ShowBallLost(() =>
                           {
                               _level.LevelPhase = LevelPhase.SelectBall;
                               onComplete();
                           });
                   }
                );
            }
            else
            {
                _level.LevelMessagesManager.Register(LevelMessageType.ComixEffect, onComplete =>
                        {
                            _level
                                .ComixEffectManager
                                .ShowBallLost(() =>
                                {
                                    OpenBuyTurnPanel();
                                    onComplete();
                                    _ballPanel.HideBallCountPanel();
                                });
                        }
                    );
            }
            

        }

        private void OpenBuyTurnPanel()
        {
            var panel = (BuyTurnPanel) PanelsManager.Instance.GetPanel(ModalPanelType.BuyTurn);
            panel.Init(BuyBallPanelSuccessCallback, BuyBallPanelDenyCallback);
            PanelsManager.Instance.ShowPanel(panel, null, true);
        }

        /// <summary>
        /// Buying a turn adds a ball, preselects the bought category and sends the level back to
        /// ball selection.
        /// </summary>
        private void BuyBallPanelSuccessCallback(Welvalin.Balls.Enums.BallCategory ballCategory)
        {
            _level.IncreaseBallCount();
            _ballPanel.SelectBall(ballCategory,false,true);
            _level.LevelPhase = LevelPhase.SelectBall;
        }

        /// <summary>
        /// Declining the turn is the losing path: the level is paused before the phase switch, and
        /// the end panel is shown before GameLost is called.
        /// </summary>
        private void BuyBallPanelDenyCallback()
        {
            _level.Pause();
            _level.LevelPhase = LevelPhase.Loose;

            var panel = (EndLevelPanel.EndLevelPanel) PanelsManager.Instance.GetPanel(ModalPanelType.EndLevel);
            panel.Init(false);

            PanelsManager.Instance.ShowPanel(panel, null, true);
            _level.GameLost();
        }
    }
}

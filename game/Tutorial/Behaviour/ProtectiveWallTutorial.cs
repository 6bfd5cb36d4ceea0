/*
 * Teaches the wall spell during an Arkanoid level. Init caches the wall spell controller,
 * subscribes to level phase changes and logs the start under "TutorDialog8". The first change to
 * the SelectBall phase shows a dialog-type level message: the level pauses, dialog 23 plays,
 * spells are enabled and a finger points at the wall spell button. The finger's callback animates
 * the button, unpauses and shows dialog 24, after which Complete runs and the level message's
 * continuation is called. Complete unsubscribes from phase changes through OnAfterComplete and
 * logs the end.
 */
using System;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.LevelMessages.Enums;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial.Interactable;
using Welvalin.UI.Arkanoid.Spells;
using UnityEngine;

namespace Welvalin.Tutorial.Behaviour
{
    public class ProtectiveWallTutorial : ITutorialBehaviour
    {
        private const int FirstDialogId = 23;
        private const int SecondDialogId = 24;

        /// <summary>
        /// Id of the finger object requested from TutorialController, which is cast to
        /// FingerTapOnBombingSpellButton.
        /// </summary>
        private const int TutorialEffectId = 6;

        private TutorialInfo _tutorialInfo;

        private Arkanoid.Level _level;
        /// <summary>
        /// Set before the dialog chain starts, so SelectBall phases that arrive while the chain is
        /// still running are ignored.
        /// </summary>
        private bool _completed;
        private WallSpellController _wallSpellController;

        public bool Activated { get; private set; }

        /// <summary>
        /// Found on first use and cached; Init, the phase handler and OnAfterComplete all go
        /// through this property.
        /// </summary>
        private Arkanoid.Level Level => _level ?? (_level = UnityEngine.Object.FindObjectOfType<Arkanoid.Level>());

        public TutorialType Type => TutorialType.ProtectiveWallTutorial;

        public void Init(TutorialInfo info)
        {
            _tutorialInfo = info;
            
            // Direct cast: a null result is handled after dialog 23, but a controller of another
            // type would throw.
            _wallSpellController = (WallSpellController)Level.GetSpellControllerByCategory(SpellCategory.Wall);
            
            Level.OnLevelPhaseChanged += LevelPhaseChanged;
            
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialActivatedMessage(Type));

            Activated = true;

            MonoSingleton<DevToDevController>.Instance.SendNpe_TutorialLog("TutorDialog8", true);
        }

        public void Update()
        {
        }

        public void Complete()
        {
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new TutorialCompleteMessage(Type));
            OnAfterComplete(_tutorialInfo);
            
            MonoSingleton<DevToDevController>.Instance.SendNpe_TutorialLog("TutorDialog8", false);
        }

        public void OnAfterComplete(TutorialInfo info)
        {
            Level.OnLevelPhaseChanged -= LevelPhaseChanged;
        }

        private void LevelPhaseChanged(LevelPhase levelPhase)
        {
            if (levelPhase != LevelPhase.SelectBall)
            {
                return;
            }

            if (_completed)
            {
                return;
            }
            
            // Setting the flag before showing anything makes the chain run at most once per
            // instance.
            _completed = true;

            Level.LevelMessagesManager.Show(LevelMessageType.Dialog, onComplete =>
            {
                Level.Pause();
                
                MonoSingleton<DialogsController>.Instance.ShowDialog(FirstDialogId, dialogId =>
                {
                    // Without a wall spell controller, the level unpauses and the message closes
                    // without Complete, so the phase handler stays subscribed; the _completed flag
                    // blocks any rerun.
                    if (_wallSpellController == null)
                    {
                        Level.Unpause();
                        onComplete();
                        return;
                    }

                    // Lets the spell UI show so the finger has a visible button to point at.
                    Level.CanShowSpells = true;
                    
                    var spellObject = (FingerTapOnBombingSpellButton)
                        MonoSingleton<TutorialController>.Instance.GetInterpretableObjectBase(TutorialEffectId, () =>
                        {
                            _wallSpellController.ActivateSpellButtonAnimator();
                            Level.Unpause();
                            
                            MonoSingleton<DialogsController>.Instance.ShowDialog(SecondDialogId, dialogIdentifier =>
                            {
                                // Complete runs before onComplete, so the phase handler is removed
                                // before the level message closes.
                                Complete();
                                Level.Unpause();
                                onComplete();
                            });
                            
                        });

                    spellObject.SetButton(_wallSpellController.Button, _wallSpellController.transform, null);
                });
            });
        }
    }
}

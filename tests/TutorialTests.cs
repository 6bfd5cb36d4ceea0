/*
 * Tests for the message bus, triggers, dialogs and tutorials, each run inside a fresh TestGame.
 * Messages are queued on MessagingSystem and delivered on engine frames, so Send queues and then
 * runs five frames before anything is asserted. PlayDialog takes an open dialog to its end by
 * replaying the animator triggers its two characters recorded and clicking the dialog through
 * reflection. The tutorial tests force-finish the first tutorial where saving is needed, send
 * level messages, check which behaviours exist and when they complete, then save, restart and
 * check what persisted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Welvalin.Balls.Enums;
using Welvalin.Dialogs;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.EventSystem.Messages.Levels;
using Welvalin.EventSystem.Messages.Tutorial;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Triggers;
using Welvalin.Tutorial;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Shorthand for the two singletons every test talks to.
        /// </summary>
        private static MessagingSystem Bus => MessagingSystem.Instance;
        private static TutorialController Tutorials => TutorialController.Instance;

        /// <summary>
        /// Queues the message and runs five frames, because the bus delivers only on a frame; the
        /// asserts after a Send see the handled state.
        /// </summary>
        private static void Send(IMessage message)
        {
            Bus.EnqueueMessage(message);
            Engine.Run(5);
        }

        /// <summary>
        /// Reads a non-public field by name through Reflect.Get, used to reach dialog, animator and
        /// panel internals.
        /// </summary>
        private static object Field(object target, string name) => Reflect.Get(target, name);

        /// <summary>
        /// The dialog instance the controller holds in its private field, or null when no dialog is
        /// open; PlayDialog loops on it.
        /// </summary>
        private static DialogBehaviour OpenDialog => (DialogBehaviour)Field(DialogsController.Instance, "_tempInstance");

        // Plays the speakers' animation events and the player's taps until the open dialog has closed.
        internal static void PlayDialog()
        {
            // One frame runs before the first check, so OpenDialog shows the state after the
            // caller's last step.
            Engine.Frame();
            // At most 30 rounds, so a dialog that never closes ends the loop and the caller's
            // asserts report it.
            for (var step = 0; step < 30 && OpenDialog != null; step++)
            {
                var dialog = OpenDialog;
                foreach (var name in new[] {"_ballCharacter", "_kingCharacter"})
                {
                    var character = (Character)Field(dialog, name);
                    var animator = (Animator)Field(character, "_animator");
                    // The recorded triggers are copied and then cleared, so each one is replayed
                    // once and not again in the next round.
                    var triggers = animator.TriggersSet.ToList();
                    animator.TriggersSet.Clear();
                    foreach (var trigger in triggers)
                    {
                        // Plays the animation event each trigger would raise: Close calls OnClose,
                        // Shake calls OnShake, and any other name calls OnOpen.
                        if (trigger == "Close") character.OnClose();
                        else if (trigger == "Shake") character.OnShake();
                        else character.OnOpen();
                    }
                }

                // Clicks only if the same dialog is still open, because a replayed Close may
                // already have closed it or moved on to another.
                if (OpenDialog == dialog)
                    Reflect.Call(dialog, "OnClick");
                Engine.Run(2);
            }
        }

        [Fact]
        public void MessagingSystemDeliversQueuedMessagesInOrderHighestPriorityFirst()
        {
            using (new TestGame())
            {
                var log = new List<string>();
                // Three listeners on the same type: low priority, high priority, and one with no
                // priority given, which the log shows running between the other two.
                Bus.AddListener(MessageType.LevelLost, m => { log.Add("low" + ((LevelLostMessage)m).LevelId); return false; }, ListenerPriority.LowLevel);
                Bus.AddListener(MessageType.LevelLost, m => { log.Add("high" + ((LevelLostMessage)m).LevelId); return false; }, ListenerPriority.HighLevel);
                Bus.AddListener(MessageType.LevelLost, m => { log.Add("mid" + ((LevelLostMessage)m).LevelId); return false; });

                // Enqueueing returns true for LevelLost, which has listeners here, and false for
                // the BallCountChanged message below.
                Assert.True(Bus.EnqueueMessage(new LevelLostMessage(1)));
                Bus.EnqueueMessage(new LevelLostMessage(2));
                Assert.False(Bus.EnqueueMessage(new BallCountChangedMessage(1, 1)));
                // Nothing is delivered at enqueue time.
                Assert.Empty(log);

                Engine.Frame();
                // One frame delivers both queued messages in queue order, and each reaches the
                // listeners high, default, low.
                Assert.Equal(new[] {"high1", "mid1", "low1", "high2", "mid2", "low2"}, log);
            }
        }

        [Fact]
        public void EachTriggerKindFiresOnItsOwnMessageOnlyAndSavesAndLoadsItsState()
        {
            using (new TestGame())
            {
                // Each case holds a trigger's JSON, keyed by its Category number, a message that
                // should fire it, and a near miss of the same message type with one value changed,
                // such as level 2 against 3 or count 1 against 0.
                var cases = new (string json, Func<IMessage> match, Func<IMessage> miss)[]
                {
                    ("{\"Category\":1,\"BallCategory\":1}", () => new BallProducedMessage(BallCategory.Fire), () => new BallProducedMessage(BallCategory.Simple)),
                    ("{\"Category\":2,\"LevelId\":2}", () => new LevelCleanedMessage(Game.MapManager.GetHouseById(2)), () => new LevelCleanedMessage(Game.MapManager.GetHouseById(3))),
                    ("{\"Category\":3,\"LevelId\":2}", () => new LevelCompleteMessage(2, 0), () => new LevelCompleteMessage(3, 0)),
                    ("{\"Category\":4,\"QuestId\":5,\"QuestType\":1}", () => new QuestStartedMessage(5, QuestType.MiddleTime), () => new QuestStartedMessage(5, QuestType.SmallTime)),
                    ("{\"Category\":5,\"QuestId\":5,\"QuestType\":1}", () => new QuestCompleteMessage(5, QuestType.MiddleTime), () => new QuestCompleteMessage(6, QuestType.MiddleTime)),
                    ("{\"Category\":6,\"EpisodeId\":2}", () => new OpenEpisodeMessage(2), () => new OpenEpisodeMessage(1)),
                    ("{\"Category\":7,\"LevelId\":5}", () => new EnterToLevelMessage(5), () => new EnterToLevelMessage(4)),
                    ("{\"Category\":8,\"QuestId\":5,\"QuestType\":1,\"InteractionObjectConsumable\":2}",
                        () => new AllInteractionObjectsConsumedForQuestsMessage(5, QuestType.MiddleTime, InteractionObjectConsumable.MarketPlaceEpisode1),
                        () => new AllInteractionObjectsConsumedForQuestsMessage(5, QuestType.MiddleTime, InteractionObjectConsumable.ElixirFarmEpisode1)),
                    ("{\"Category\":9,\"TutorialStep\":8}", () => new TutorialActivatedMessage(TutorialType.SelectNewLevel), () => new TutorialActivatedMessage(TutorialType.UseFarm)),
                    ("{\"Category\":10,\"TutorialType\":6}", () => new TutorialEventMessage(TutorialType.EnoughConsumableToBuildMarketTutorial), () => new TutorialEventMessage(TutorialType.UseFarm)),
                    ("{\"Category\":11,\"DialogId\":6}", () => new DialogCompleteMessage(6), () => new DialogCompleteMessage(7)),
                    ("{\"Category\":12,\"ObjectAlias\":2}", () => new InteractiveObjectBuildedMessage(InteractionObjectAlias.MarketPlaceEpisode1),
                        () => new InteractiveObjectBuildedMessage(InteractionObjectAlias.ElixirFarmEpisode1)),
                    ("{\"Category\":13,\"SocialNetwork\":1}", () => new SocialNetworkConnectedMessage(SocialNetworkType.Facebook), () => new SocialNetworkConnectedMessage(SocialNetworkType.GooglePlay)),
                    ("{\"Category\":14,\"ObjectAlias\":1}", () => new ConsumableCountChangedMessage(InteractionObjectConsumable.ElixirFarmEpisode1, 1),
                        () => new ConsumableCountChangedMessage(InteractionObjectConsumable.ElixirFarmEpisode1, 0)),
                };
                var activated = new List<Trigger>();
                // Collects every trigger announced on the TriggerActiveted message, so each firing
                // can be checked against it.
                Bus.AddListener(MessageType.TriggerActiveted, m => { activated.Add(((TriggerActivetedMessage)m).Trigger); return false; });

                foreach (var (json, match, miss) in cases)
                {
                    // Every case has one brace pair, so the replace only adds a leading
                    // IsTriggered false, e.g. {"Category":7,"LevelId":5} becomes
                    // {"IsTriggered":false,"Category":7,"LevelId":5}.
                    var trigger = Trigger.TriggerFromJson(new JSONObject(json.Replace("{", "{\"IsTriggered\":false,")));
                    // The factory picks the trigger kind from the Category number, which must cast
                    // to the trigger's Type.
                    Assert.Equal((TriggerType)(int)new JSONObject(json)["Category"].i, trigger.Type);
                    // BindListener subscribes the trigger to the bus; the sends below rely on that
                    // subscription.
                    trigger.BindListener();

                    // The near miss goes first, so a trigger that fired on any message of its type
                    // would fail here.
                    Send(miss());
                    Assert.False(trigger.IsTriggered, json);
                    Send(match());
                    Assert.True(trigger.IsTriggered, json);
                    Assert.Contains(trigger, activated);

                    // Saving and loading keeps the fired state, and saving again gives the same
                    // JSON text.
                    var saved = trigger.ToJson();
                    var loaded = Trigger.TriggerFromJson(saved);
                    Assert.True(loaded.IsTriggered, json);
                    Assert.Equal(saved.ToString(), loaded.ToJson().ToString());
                }
            }
        }

        [Fact]
        public void AResettableTriggerIsSavedUnfiredAndTheEmptyAndFalseKindsKeepTheirAnswer()
        {
            using (new TestGame())
            {
                // A resettable trigger: Category 7 for entering level 3, marked with
                // IsResetableTrigger.
                var trigger = Trigger.TriggerFromJson(new JSONObject("{\"Category\":7,\"IsTriggered\":false,\"IsResetableTrigger\":true,\"LevelId\":3}"));
                trigger.BindListener();
                Send(new EnterToLevelMessage(3));
                Assert.True(trigger.IsTriggered);
                // It fires in memory but its saved JSON loads unfired.
                Assert.False(Trigger.TriggerFromJson(trigger.ToJson()).IsTriggered);
                // Setting the state from a save can clear it in memory as well.
                trigger.SetTriggerStateFromSave(false);
                Assert.False(trigger.IsTriggered);

                var empty = Trigger.TriggerFromJson(new JSONObject("{\"Category\":0,\"IsTriggered\":false}"));
                empty.SetTriggerStateFromSave(false);
                // Category 0 builds an EmptyTrigger, which reports triggered even after being set
                // false.
                Assert.True(empty is EmptyTrigger && empty.IsTriggered);
                var never = Trigger.TriggerFromJson(new JSONObject("{\"Category\":15,\"IsTriggered\":false}"));
                never.SetTriggerStateFromSave(false);
                // Category 15 stays false.
                Assert.False(never.IsTriggered);
            }
        }

        [Fact]
        public void LaunchBallTutorialStartsLevelOneAndItsCompletionLetsSavingBegin()
        {
            using (var game = new TestGame())
            {
                var saveFile = Path.Combine(game.DataFolder, "Save.dat");
                // At the start the first tutorial block is not done and saving is not allowed.
                Assert.False(Tutorials.IsSaveAllowed());
                LevelScene.Install();
                Game.SceneManager.LoadLevel(1);

                // After the intro the level waits in SelectBall with the launch-ball tutorial's
                // behaviour created.
                var level = LevelScene.PlayIntro();
                Assert.Equal(LevelPhase.SelectBall, level.LevelPhase);
                Assert.NotNull(Tutorials.GetBehaviour(TutorialType.LaunchBallAndUsePaddleTutorial));
                Game.SaveManager.SaveAll();
                // SaveAll writes no file while saving is not allowed.
                Assert.False(File.Exists(saveFile));

                // Completing level 1 completes the first block, and from then on SaveAll writes
                // Save.dat.
                Send(new LevelCompleteMessage(1, 100));
                Assert.True(Tutorials.IsFirstTutorialBlockCompleted());
                Game.SaveManager.SaveAll();
                Assert.True(File.Exists(saveFile));

                game.Restart();
                Assert.True(Tutorials.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).IsComplete);
                // The restart keeps the tutorial complete and opens the Episode1 map rather than
                // the level.
                Assert.Equal("Episode1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void StoryDialogIsChosenByItsTriggerShownCompletedAndSaved()
        {
            using (var game = new TestGame())
            {
                var dialog = DialogsController.Instance.FindDialogById(1);
                // Entering level 4 opens no dialog; entering level 3 opens dialog 1, so the dialog
                // is picked by its trigger's level.
                Send(new EnterToLevelMessage(4));
                Assert.False(DialogsController.Instance.HasOpenDialogs());

                Send(new EnterToLevelMessage(3));
                Assert.True(DialogsController.Instance.HasOpenDialogs());
                // IsShowed is set as soon as the dialog opens; IsComplete only once PlayDialog has
                // closed it.
                Assert.True(dialog.IsShowed);
                PlayDialog();
                Assert.False(DialogsController.Instance.HasOpenDialogs());
                Assert.True(dialog.IsComplete);

                // Force-finishing the first tutorial lets SaveAll write the file the restart
                // reads.
                Tutorials.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).ForceFinish();
                Game.SaveManager.SaveAll();
                game.Restart();
                Assert.True(DialogsController.Instance.FindDialogById(1).IsComplete);
                // Only the dialog that was played is saved as complete; dialog 2 is not.
                Assert.False(DialogsController.Instance.FindDialogById(2).IsComplete);
            }
        }

        [Fact]
        public void SelectNewLevelTutorialCleansTheFirstHouseAfterLevelOneAndCompletesWithItsDialog()
        {
            using (var game = new TestGame())
            {
                Tutorials.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).ForceFinish();
                // Level 1 complete activates SelectNewLevel, leaves house 1 not cleaning and opens
                // house 2 for play.
                Send(new LevelCompleteMessage(1, 100));
                Assert.NotNull(Tutorials.GetBehaviour(TutorialType.SelectNewLevel));
                Assert.False(Game.MapManager.GetHouseById(1).IsCleaning());
                Assert.True(Game.MapManager.GetHouseById(2).IsAllowedToPlay());

                var selectNewLevel = Tutorials.FindTutorialByType(TutorialType.SelectNewLevel);
                Assert.False(selectNewLevel.IsComplete);
                var called = 0;
                // The callback receives the closed dialog's id; closing dialog 6 also completes
                // SelectNewLevel.
                DialogsController.Instance.ShowDialog(6, id => called = id);
                PlayDialog();
                Assert.Equal(6, called);
                Assert.True(selectNewLevel.IsComplete);

                Game.SaveManager.SaveAll();
                game.Restart();
                Assert.True(Tutorials.FindTutorialByType(TutorialType.SelectNewLevel).IsComplete);
                Assert.True(Game.MapManager.GetHouseById(2).IsAllowedToPlay());
            }
        }

        [Fact]
        public void UseFarmTutorialWaitsForTheCleaningModalAfterLevelFourAndIsSkippedOnceLevelFiveWasPlayed()
        {
            using (new TestGame())
            {
                Tutorials.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).ForceFinish();
                EpisodeScene.Install();
                Game.SceneManager.LoadEpisode(1);
                // Waits up to 600 frames for the episode scene's controller before sending level
                // messages to it.
                Assert.True(Engine.RunUntil(() => EpisodeScene.Controller != null, 600));
                // Level 4 complete activates UseFarm, which stays incomplete until its chain of
                // dialogs, mask and farm tap has run.
                Send(new LevelCompleteMessage(4, 0));
                Assert.NotNull(Tutorials.GetBehaviour(TutorialType.UseFarm));
                Assert.False(Tutorials.FindTutorialByType(TutorialType.UseFarm).IsComplete);
                PlayDialog(); // the boss's

                // the player taps the house to clean: the farm dialog, the farm behind its mask, then the house beyond the bridge
                Lean.Touch.LeanTouch.Tap(Camera.main.WorldToScreenPoint(EpisodeScene.Controller.LevelControllers[4].transform.position));
                Assert.True(Engine.RunUntil(() => OpenDialog != null, 300));
                PlayDialog();
                // Waits until the mask panel's root is active, i.e. the farm is shown behind its
                // mask.
                Assert.True(Engine.RunUntil(() => ((Component)Field(Welvalin.UI.MaskPanel.Instance, "_root")).gameObject.activeSelf, 600));
                var elixir = Game.Player.Elixir;
                ((UnityEngine.UI.Button)Field(Welvalin.UI.MaskPanel.Instance, "_targetButton")).onClick.Invoke();
                Assert.Equal(elixir + 50, Game.Player.Elixir); // the tutorial's 50 minutes of the farm
                Assert.True(Engine.RunUntil(() => OpenDialog != null, 600));
                PlayDialog();
                // Dialog 22 at the end of the chain is complete.
                Assert.True(DialogsController.Instance.FindDialogById(22).IsComplete);
            }

            // In a second game, house 5 is completed before saving, and after the restart
            // UseFarm's behaviour exists but the tutorial is already complete.
            using (var game = new TestGame())
            {
                Tutorials.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).ForceFinish();
                Send(new LevelCompleteMessage(4, 0));
                Game.MapManager.GetHouseById(5).CompleteLevel(100);
                Game.SaveManager.SaveAll();
                game.Restart();
                Engine.Run(5);
                Assert.NotNull(Tutorials.GetBehaviour(TutorialType.UseFarm));
                Assert.True(Tutorials.FindTutorialByType(TutorialType.UseFarm).IsComplete);
            }
        }

        [Fact]
        public void TutorialsActivateOncePerTypeWhenTheirTriggersChainFires_TheTwoWithoutBehaviourThrow_BombingTutorialPlaysThrough()
        {
            using (new TestGame())
            {
                // These two types have no behaviour, so CreateBehaviour throws
                // ArgumentOutOfRangeException for each.
                Assert.Throws<ArgumentOutOfRangeException>(() => Tutorials.CreateBehaviour(TutorialType.MovableBricksAndBombingSpellTutorial));
                Assert.Throws<ArgumentOutOfRangeException>(() => Tutorials.CreateBehaviour(TutorialType.QuestPanelTutorial));

                var repair = Tutorials.FindTutorialByType(TutorialType.RepairLevel);
                Send(new OpenEpisodeMessage(1));
                // Opening episode 1 leaves RepairLevel's second trigger unfired; level 2 complete
                // fires its first, but the tutorial still does not need to activate and gets no
                // behaviour.
                Assert.False(repair.Triggers[1].IsTriggered);
                Send(new LevelCompleteMessage(2, 0));
                Assert.True(repair.Triggers[0].IsTriggered);
                Assert.False(repair.IsNeedToActivate());
                Assert.Null(Tutorials.GetBehaviour(TutorialType.RepairLevel));

                var paddle = Tutorials.FindTutorialByType(TutorialType.DrawPaddleAboveTheHole);
                // Entering level 6 creates the DrawPaddleAboveTheHole behaviour.
                Send(new EnterToLevelMessage(6));
                var behaviour = Tutorials.GetBehaviour(TutorialType.DrawPaddleAboveTheHole);
                Assert.NotNull(behaviour);
                // Activating the same tutorial again keeps the existing behaviour instance, so
                // each type is activated once.
                Tutorials.ActivateTutorial(paddle);
                Assert.Same(behaviour, Tutorials.GetBehaviour(TutorialType.DrawPaddleAboveTheHole));
                Assert.False(paddle.IsComplete);
                // Level 6 complete finishes it.
                Send(new LevelCompleteMessage(6, 0));
                Assert.True(paddle.IsComplete);

                Game.MapManager.GetHouseById(10).CompleteLevel(100); // house 10 won opens the bombing spell
                var level = LevelTests.StartLevel(11);
                var bombing = Tutorials.FindTutorialByType(TutorialType.BombingSpellTutorial);
                Assert.NotNull(Tutorials.GetBehaviour(TutorialType.BombingSpellTutorial));
                var ball = LevelTests.Launch(level);
                // GetBricks is read again for each kill.
                LevelTests.Kill(ball, level.GetBricks()[0]);
                LevelTests.Kill(ball, level.GetBricks()[0]);
                // The kills open a dialog within 60 frames.
                Assert.True(Engine.RunUntil(() => OpenDialog != null, 60));
                PlayDialog(); // dialog 8, then the finger points at the bombing button
                // The ball stays paused while the tutorial points at the button.
                Assert.True(ball.Paused);
                UnityEngine.Object.FindObjectOfType<Welvalin.UI.Arkanoid.Spells.BombingSpellController>().Button.onClick.Invoke();
                Engine.Run(5);
                // The ball resumes only once the info cards are closed.
                LevelScene.CloseInfoCards();
                Engine.Run(2);
                Assert.False(ball.Paused);
                // The bombing spell lands three bombs.
                Assert.Equal(3, LevelScene.LandBombs().Length);
                Assert.True(Engine.RunUntil(() => OpenDialog != null, 600));
                // The tutorial is still incomplete until dialog 9 has been played through.
                Assert.False(bombing.IsComplete);
                PlayDialog(); // dialog 9
                Assert.True(bombing.IsComplete);
            }
        }
    }
}

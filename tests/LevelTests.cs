/*
 * xUnit tests that drive one arkanoid level through the game's own code inside a TestGame scope.
 * Each test starts a house's level and plays its intro up to the ball choice. It then launches
 * balls, reports ball-brick contacts and moves balls off the field to reach wins, losses and combo
 * results. The static helpers chain together: StartLevel returns the Level, Launch takes its first
 * ball, Hit and Kill report contacts, and Lose drops a ball. Results are read from the Level, from
 * scene objects found by type, from private fields through Reflect, and from the house and player
 * data held by Game.
 */
using System.Linq;
using UnityEngine;
using Welvalin.Balls.Enums;
using Welvalin.Bricks;
using Welvalin.Bricks.Behaviours;
using Welvalin.Bricks.King;
using Welvalin.BuyBallPanel;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.UI.Arkanoid.Combo;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.Configs;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using Welvalin.UI;
using Xunit;
using Level = Welvalin.Arkanoid.Level;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The helpers are internal static so other test classes can start and play a level the same
    /// way; every test wraps its body in a TestGame using block so the game is set up and torn down
    /// per test.
    /// </summary>
    public class LevelTests
    {
        /// <summary>Starts the game, leaves the first tutorial block done and plays house's level up to the ball choice.</summary>
        internal static Level StartLevel(int houseId)
        {
            // With this tutorial marked complete, the level goes straight from its intro to the
            // ball choice instead of stopping on the launch lesson.
            MonoSingleton<TutorialController>.Instance.FindTutorialByType(TutorialType.LaunchBallAndUsePaddleTutorial).IsComplete = true;
            // Engine errors are raised as exceptions so a failure inside game code fails the test
            // at once rather than being logged and skipped.
            Engine.ThrowExceptions = true;
            // The level scene is installed before LoadLevel so the load finds it; PlayIntro then
            // runs the intro and hands back the built Level.
            LevelScene.Install();
            Game.SceneManager.LoadLevel(houseId);
            return LevelScene.PlayIntro();
        }

        /// <summary>What the slingshot does once the player lets go below its aim.</summary>
        internal static Ball Launch(Level level)
        {
            // Forward is the launch direction and (0,1,0) the second vector; one frame lets the
            // ball controller move the ball into the level's list before Balls[0] is read.
            Object.FindObjectOfType<BallController>().LaunchBallFromSlingshot(Vector3.forward, new Vector3(0, 1, 0));
            Engine.Frame();
            return level.Balls[0];
        }

        /// <summary>The physics engine reports a contact of the ball and the brick to both.</summary>
        internal static void Hit(Ball ball, Brick brick)
        {
            // The brick's collider sits on a child, so the collision controller is looked up in
            // children.
            var body = brick.GetComponentInChildren<BrickCollisionController>();
            // The contact is sent both ways, first to the brick with the ball's collider and then
            // to the ball with the brick's collider, because each side reacts to its own half of
            // the event.
            LevelScene.Collide(body, ball.Collider);
            LevelScene.Collide(ball, body.GetComponent<Collider>());
        }

        /// <summary>
        /// Hits until Health is no longer above zero; it relies on every Hit lowering the brick's
        /// Health, for example a 10-health king needs ten calls.
        /// </summary>
        internal static void Kill(Ball ball, Brick brick)
        {
            while (brick.Health > 0) Hit(ball, brick);
        }

        /// <summary>The ball leaves the field below the paddle.</summary>
        internal static void Lose(Ball ball)
        {
            // z = -20 puts the ball behind the paddle; the two frames let the level notice the
            // lost ball.
            ball.Position = new Vector3(0, 0.5f, -20);
            Engine.Run(2);
        }

        /// <summary>
        /// Level 1's data gives 5 bricks, all needed to win, 3 balls with one Simple ball ready,
        /// and the RemoveAllBricks goal.
        /// </summary>
        [Fact]
        public void LevelIsBuiltFromItsDataAndTheIntroEndsOnTheBallChoice()
        {
            using (new TestGame())
            {
                var level = StartLevel(1);
                Assert.Equal(LevelPhase.SelectBall, level.LevelPhase);
                Assert.Equal(5, level.GetBricks().Length);
                Assert.Equal(5, level.BricksLeftToWin);
                Assert.Equal(3, level.MaxBallsAtLevel);
                Assert.Equal(3, level.BallsLeft);
                Assert.Equal(BallCategory.Simple, level.Balls.Single().Category);
                Assert.Equal(GoalType.RemoveAllBricks, level.GetGoalType());
            }
        }

        /// <summary>
        /// Drags a Lean Touch finger across the screen like a slingshot pull and checks that the
        /// ball flies and one ball leaves the player's stock.
        /// </summary>
        [Fact]
        public void TheSelectedBallIsLaunchedAndTakenFromStock()
        {
            using (new TestGame())
            {
                var level = StartLevel(1);
                var before = Game.Player.GetBallCount(BallCategory.Simple);
                Camera.main.transform.position = new Vector3(0, 40, 9); // where the intro's flight ends
                // Euler(90,0,0) looks straight down, so world points on the ground map to screen
                // points the drag can use.
                Camera.main.transform.rotation = Quaternion.Euler(90, 0, 0);
                Vector2 Screen(Vector3 world) => Camera.main.WorldToScreenPoint(world);
                var finger = Lean.Touch.LeanTouch.Down(Screen(new Vector3(0, 0, 0)));
                // Dragging from the origin to (1,0,-2) pulls back and to the right, so the check
                // below expects the ball to head the opposite way, toward negative x and positive
                // z.
                Lean.Touch.LeanTouch.Move(finger, Screen(new Vector3(1, 0, -2)));
                Lean.Touch.LeanTouch.Up(finger);
                Engine.Frame();
                var ball = level.Balls[0];
                Assert.True(ball.Direction.x < 0 && ball.Direction.z > 0);
                Assert.Equal(LevelPhase.Game, level.LevelPhase);
                Assert.True(ball.Used);
                Assert.False(ball.Sleeping);
                // Mathf.Max(0, ...) covers a stock that was already empty: the count is expected
                // to stay at zero and not drop below it.
                Assert.Equal(Mathf.Max(0, before - 1), Game.Player.GetBallCount(BallCategory.Simple));
            }
        }

        /// <summary>
        /// House 11 has one brick behind a blue protective wall; the wall must stay up until the
        /// last brick falls, and then the win must reach the house's saved score.
        /// </summary>
        [Fact]
        public void DestroyingEveryBrickWinsAndSendsTheScore()
        {
            using (new TestGame())
            {
                var level = StartLevel(11);
                var wall = Object.FindObjectOfType<ProtectiveWall>();
                Assert.Equal(ProtectiveWallCategory.Blue, wall.GetComponent<WallConfig>().ProtectiveWallCategory);
                var ball = Launch(level);
                // OrderBy on a bool puts false before true, so bricks without a wall come first
                // and the walled brick ends up at index 4.
                var bricks = level.GetBricks().OrderBy(b => b.BrickConfig.HasProtectiveWall()).ToArray();
                foreach (var brick in bricks.Take(4)) Kill(ball, brick);
                // After four bricks the wall's animator must not have received the Hide trigger.
                Assert.DoesNotContain("Hide", ((Animator)Reflect.Get(wall, "_animator")).TriggersSet);
                Kill(ball, bricks[4]);
                // wall == null uses Unity's overloaded equality, which is true once the object has
                // been destroyed.
                Assert.True(Engine.RunUntil(() => wall == null && level.LevelPhase == LevelPhase.Win, 600));
                Engine.Run(5);
                var house = Game.MapManager.GetHouseById(11);
                Assert.Equal(1, house.TimesCompleted);
                // The points land in a range and not on one value, so the check does not depend on
                // the exact score for this run.
                Assert.InRange(level.Points, 145, 150);
                Assert.Equal(level.Points, level.TotalPoints);
                Assert.Equal(level.TotalPoints, house.Points);
            }
        }

        /// <summary>
        /// Level 1 of house 1 plays with the combo on. Three lost balls lead to the loss phase,
        /// buying a turn for coins gives one more ball, and a second loss with too few coins opens
        /// the shop and then counts the house as lost.
        /// </summary>
        [Fact]
        public void ALostBallResetsTheCombo_LastBallLost_ExtraTurnForCoinsOrTheLevelIsLost()
        {
            using (new TestGame())
            {
                Game.MapManager.GetHouseById(1).Level = 1; // the combo is on
                var level = StartLevel(1);
                Game.Player.AddResources(ResourceType.Coin, 1000);
                var ball = Launch(level);
                Kill(ball, level.GetBricks()[0]);
                // GetBricks()[0] is read again because the first killed brick no longer heads the
                // list; two kills in one flight give combo level 1.
                Kill(ball, level.GetBricks()[0]);
                var combo = Object.FindObjectOfType<ComboManager>();
                Assert.Equal(1, combo.CurrentLevel);
                for (var i = 0; i < 3; i++)
                {
                    Lose(i == 0 ? ball : Launch(level));
                    Assert.Equal(0, combo.CurrentLevel); // a lost ball resets the combo
                    // i is captured by the lambda but is not changed while RunUntil waits, so the
                    // first two losses return to SelectBall and the third, with all 3 balls used,
                    // goes to Loose.
                    Assert.True(Engine.RunUntil(() => level.LevelPhase == (i < 2 ? LevelPhase.SelectBall : LevelPhase.Loose), 600));
                }

                BuyTurnPanel panel = null;
                Assert.True(Engine.RunUntil(() => (panel = Object.FindObjectOfType<BuyTurnPanel>()) != null && panel.IsOpened, 600));
                ((UnityEngine.UI.Button)Reflect.Get(panel, "_buyWithCoins")).onClick.Invoke();
                Assert.True(Engine.RunUntil(() => level.LevelPhase == LevelPhase.SelectBall, 600));
                Assert.Equal(1, level.BallsLeft);
                // With 1000 coins added, the turn bought from the panel leaves the balance at 850.
                Assert.Equal(850, Game.Player.Coin);

                Lose(Launch(level));
                Assert.True(Engine.RunUntil(() => (panel = Object.FindObjectOfType<BuyTurnPanel>()) != null && panel.IsOpened, 600));
                // Taking 800 of those 850 coins leaves 50, which is too few for another turn, so
                // the coins button sends the player to the shop instead.
                Game.Player.TakeResources(new Welvalin.Shared.Scripts.Settings.PriceItem { Count = 800, Resource = ResourceType.Coin });
                ((UnityEngine.UI.Button)Reflect.Get(panel, "_buyWithCoins")).onClick.Invoke();
                Welvalin.UI.Shop.ShopPanel shop = null;
                Assert.True(Engine.RunUntil(() => (shop = Object.FindObjectOfType<Welvalin.UI.Shop.ShopPanel>()) != null && shop.IsOpened && !panel.IsOpened, 600));
                Assert.True(((Component)Reflect.Get(shop, "_coinsContent")).gameObject.activeSelf);
                // The failed purchase takes nothing: the 50 coins remain.
                Assert.Equal(50, Game.Player.Coin);
                shop.OnCancel();
                // Cancelling the shop ends the level as a loss, recorded on the house as TimesLost
                // 1.
                Assert.True(Engine.RunUntil(() => Game.MapManager.GetHouseById(1).TimesLost == 1, 600));
                Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<Welvalin.EndLevelPanel.EndLevelPanel>() != null, 600));
            }
        }
    

        /// <summary>
        /// House 4 is the boss level with a king brick of 10 health; every health change is
        /// collected from KingBrickHealthChanged messages into healths.
        /// </summary>
        [Fact]
        public void TheBossLevelIsWonWhenTheKingDies_HisSuperHitDisablesThePaddle_HeJumpsAtHalfHealth_EachHealthChangeIsAnnounced()
        {
            using (new TestGame())
            {
                var level = StartLevel(4);
                var king = Object.FindObjectOfType<KingBrick>();
                Assert.Equal(GoalType.RemoveKing, level.GetGoalType());
                Assert.Equal(10, king.Health);
                var healths = new System.Collections.Generic.List<int>();
                MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.KingBrickHealthChanged, m => { healths.Add(((KingBrickHealthChangedMessage)m).Value); return false; });
                var ball = Launch(level);
                var from = king.transform.position;
                Engine.Run(30);
                Assert.True(king.transform.position.x < from.x); // the first state walks
                Assert.False(king.KingBrickAnimator.IsJump);
                var paddle = Object.FindObjectOfType<Welvalin.Arkanoid.FingerPaddle.FingerPaddleModel>();
                // A trigger from an object tagged SuperHit stands for the king's super hit
                // reaching the paddle, which turns off the paddle's collider.
                LevelScene.Trigger(paddle, new GameObject("SuperHit") { tag = "SuperHit" }.AddComponent<BoxCollider>());
                Assert.False(paddle.GetComponent<BoxCollider>().enabled);
                Hit(ball, king);
                Engine.Run(2);
                // One hit takes the king from 10 to 9, and exactly one message is seen.
                Assert.Equal(new[] { 9 }, healths);

                Reflect.Set(king.KingJumpBehaviour, "_curve", new AnimationCurve()); // the jump's arc, art the scene loader leaves out
                while (king.Health > 5) Hit(ball, king); // the second state: Jump, then MoveBack along the jump's path
                Engine.Run(2);
                king.KingMoveBehaviour.Stop(); // ends the first state's walk
                Assert.True(Engine.RunUntil(() => king.KingBrickAnimator.IsJump, 60));
                var start = king.transform.position;
                // Without the clip's takeoff event the jump would not begin, so the test fires it
                // by hand.
                king.KingBrickAnimator.OnJumpStart(); // the takeoff event of the jump clip
                Assert.True(Engine.RunUntil(() => king.KingMoveBehaviour.IsMove, 300));
                Assert.NotEqual(start, king.transform.position);
                var route = ((System.Collections.Generic.Queue<Vector3>)Reflect.Get(king.KingMoveBehaviour, "_targetPositions"))
                    .Prepend((Vector3)Reflect.Get(king.KingMoveBehaviour, "_targetToMove"));
                // The last queued target of the move back is the first point of the jump's path,
                // so the king walks back to where the jump began.
                Assert.Equal(king.KingJumpBehaviour.LastPath.First(), route.Last()); // the path's first point is where the jump began
                Kill(ball, king);
                Assert.True(Engine.RunUntil(() => level.LevelPhase == LevelPhase.Win, 1200));
                Engine.Run(5);
                // After the kill the last announced health is 0, and the boss house counts one
                // completion.
                Assert.Equal(0, healths.Last());
                Assert.Equal(1, Game.MapManager.GetHouseById(4).TimesCompleted);
            }
        }

        /// <summary>
        /// Level 1 with the combo on: every two bricks killed in one flight raise the combo by one
        /// level.
        /// </summary>
        [Fact]
        public void BricksInOneFlightRaiseTheComboThatRunsItsActionsAndMultipliesThePoints()
        {
            using (new TestGame())
            {
                Game.MapManager.GetHouseById(1).Level = 1;
                var level = StartLevel(1);
                var combo = Object.FindObjectOfType<ComboManager>();
                Assert.True(combo.IsEnabled);
                var ball = Launch(level);
                var bricks = level.GetBricks();
                Kill(ball, bricks[0]);
                Kill(ball, bricks[1]);
                Assert.Equal(1, combo.MaxLevel);
                Kill(ball, bricks[2]);
                Kill(ball, bricks[3]);
                Assert.Equal(2, combo.MaxLevel);
                // Combo level 2 fires a lightning that kills the remaining brick without any
                // further Hit call.
                Assert.True(Engine.RunUntil(() => bricks[4].Health == 0, 600)); // the second level's lightning
                Assert.True(Engine.RunUntil(() => level.TotalPoints > 0, 1200));
                // The total is three times the level's points, the multiplier reached by the end
                // of the flight.
                Assert.Equal(level.Points * 3, level.TotalPoints);
            }
        }
    }
}

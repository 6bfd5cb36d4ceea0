/*
 * Exercises the level's rules end to end through the level scene. Each test opens a TestGame,
 * starts a level with StartLevel and usually launches a ball. It then drives the engine frame by
 * frame with Engine.Run and Engine.RunUntil, causing hits through Kill, Hit and the LevelScene
 * helpers, which deliver collisions and triggers directly. Waits are bounded by a frame count, and
 * their results are asserted.
 */
using System.Linq;
using UnityEngine;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.FingerPaddle;
using Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle;
using Welvalin.Arkanoid.UI;
using Welvalin.Bricks;
using Welvalin.Bricks.Behaviours;
using Welvalin.BuffsDebuffs;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Enums;
using Welvalin.Level.Resources.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.Configs;
using Xunit;
using Welvalin.Shared.Utils;
using Welvalin.Level.Scenes.Scripts;
using Object = UnityEngine.Object;
using static Tests.LevelTests;

namespace Tests
{
    /// <summary>The brick, bonus, spell, level-object, combo, card and pause rules, played from the start through the level scene.</summary>
    public class LevelRulesTests
    {
        /// <summary>
        /// The first object of T in the loaded scenes, or null if there is none.
        /// </summary>
        static T One<T>() where T : Object => Object.FindObjectOfType<T>();
        /// <summary>
        /// Looks under the paddle with inactive children included, so bonus parts that are switched
        /// off are still found.
        /// </summary>
        static T Paddle<T>() where T : Component => One<FingerPaddleController>().GetComponentInChildren<T>(true);
        /// <summary>
        /// The first brick of runtime type T in the level; First throws when the level has none.
        /// </summary>
        static Brick Brick<T>(Welvalin.Arkanoid.Level level) where T : Brick => level.GetBricks().First(b => b is T);

        [Fact]
        public void ArmorCapsDamage_PureDamagePierces_HealerHealsNeighbours()
        {
            // Each test's game lives only inside its using block.
            using (new TestGame())
            {
                var level = StartLevel(2);
                var ball = Launch(level);
                // unit1 is the first brick with armor. The SimpleBrick5 is made an armorer whose
                // radius of 100 covers it, and unit1 must come under armor within 300 frames.
                var unit1 = level.GetBricks().First(b => b.BrickArmor != null);
                var armorer = Brick<SimpleBrick5>(level);
                armorer.BrickConfig.ArmorValue = 1;
                armorer.BrickConfig.ArmorShieldRadius = 100;
                Assert.True(Engine.RunUntil(() => unit1.BrickArmor.IsUnderArmor(), 300));
                // A bullet of 5 damage still leaves unit1 at 1 health.
                unit1.GetComponentInChildren<BrickCollisionController>().CauseDamageByBullet(5);
                Assert.Equal(1, unit1.Health);

                // The SimpleBrick2 is set to heal 1 within a radius of 100 after 0.1 s; 30 frames
                // after it is killed, unit1 must be back at 2.
                var healer = Brick<SimpleBrick2>(level);
                healer.BrickConfig.HealAmount = 1;
                healer.BrickConfig.HealRadius = 100;
                healer.BrickConfig.HealDelay = 0.1f;
                Kill(ball, healer);
                Engine.Run(30);
                Assert.Equal(2, unit1.Health);
                var healerPart = healer.GetComponentInChildren<BrickHealer>(true);
                // With a radius of 0.01 no brick is in reach, and after a direct Heal call the
                // start-heal effect must be off 30 frames later.
                healer.BrickConfig.HealRadius = 0.01f;
                healerPart.Heal();
                Engine.Run(30);
                Assert.False(((Transform)Reflect.Get(healerPart, "_startHealEffectTransform")).gameObject.activeSelf);
                // The cheat destroys every brick, unit1 included.
                MonoSingleton<Welvalin.App.Cheats.CheatManager>.Instance.DestroyAllBricks();
                Assert.Equal(0, unit1.Health);
            }
        }

        [Fact]
        public void ShieldBrickTurnsOnEachHit_LevelObjectsAreBuiltAndTheBombBlastsTheBricksAround()
        {
            using (new TestGame())
            {
                var level = StartLevel(3);
                var ball = Launch(level);
                // One ball hit leaves the shield brick at 1 health and turns it to another
                // orientation.
                var shield = (ShieldBrick)Brick<ShieldBrick>(level);
                var before = shield.Orientation;
                Hit(ball, shield);
                Assert.Equal(1, shield.Health);
                Assert.NotEqual(before, shield.Orientation);
                // The level's bomb is given a radius of 100, damage 5 and a 0.1 s delay. One ball
                // contact must then clear the bricks or win the level within 600 frames.
                var bomb = One<Welvalin.Bricks.LevelObjects.BombObject>();
                var config = bomb.GetComponent<Welvalin.Bricks.LevelObjects.LevelObjectConfig>();
                config.BombRadius = 100;
                config.BombDamage = 5;
                config.BombDelay = 0.1f;
                LevelScene.Collide(bomb, ball.Collider);
                Assert.True(Engine.RunUntil(() => level.GetBricks().Length == 0 || level.LevelPhase == LevelPhase.Win, 600));
                // Level 3 also builds a cannon and a wagon.
                Assert.NotNull(One<Welvalin.Bricks.LevelObjects.CannonObject>());
                Assert.NotNull(One<Welvalin.Bricks.LevelObjects.WagonObject>());
            }
        }

        [Fact]
        public void CaughtBonusChangesBallsOrPaddle_TheSameBonusTwiceIsRefused_WeightedChoice()
        {
            using (new TestGame())
            {
                // Catch drops a bonus, either from the factory over the first brick or by killing
                // a dropper brick. After two frames it delivers every bonus that is new since the
                // call to the paddle's catcher; Except(before) stops bonuses already on the field
                // from being caught again.
                var level = StartLevel(9);
                var ball = Launch(level);
                Engine.Run(30);
                var radius = ball.Radius;
                void Catch(BonusMode mode, Brick dropper = null)
                {
                    var before = Object.FindObjectsOfType<Bonus>();
                    if (dropper == null) One<PrefabFactory>().InstantiateBonus(mode, level.GetBricks()[0]);
                    else Kill(ball, dropper); // a bonus brick of the layout drops its own
                    Engine.Run(2);
                    foreach (var bonus in Object.FindObjectsOfType<Bonus>().Except(before))
                        LevelScene.Trigger(Paddle<BonusCatcher>(), bonus.GetComponent<Collider>());
                    Engine.Run(2);
                }
                // BigBall doubles the radius, a second BigBall is refused and leaves it doubled,
                // and SmallBall brings it back; values are compared to 3 decimals.
                Catch(BonusMode.BigBall);
                Assert.Equal(radius * 2, ball.Radius, 3);
                Catch(BonusMode.BigBall);
                Assert.Equal(radius * 2, ball.Radius, 3);
                Catch(BonusMode.SmallBall);
                Assert.Equal(radius, ball.Radius, 3);

                // ToArray takes the dropper bricks before any of them is killed, so the kills do
                // not change what is iterated.
                foreach (var dropper in level.GetBricks().Where(b => b.BrickConfig.CanDropBonus).ToArray())
                    Catch(BonusMode.None, dropper);
                Assert.Equal(3, level.Balls.Count); // ExtraBalls
                // Every ball, the added ones too, must be moving.
                Assert.All(level.Balls, b => Assert.NotEqual(Vector3.zero, b.GetComponent<Rigidbody>().velocity));
                Paddle<ShootingPaddleShootAnimationHandler>().Shoot(); // ShootingPaddle: the barrel clip's event fires a bullet
                var target = level.GetBricks()[0];
                // The bullet lands on the first brick, which must be left at 0 health.
                LevelScene.Collide(One<ShootingPaddleBullet>(), LevelScene.Body(target));
                Assert.Equal(0, target.Health);

                // With weights 0, 3 and 1, BigBall must never come up in 60 draws, and both others
                // must. If draws follow the weights, SlowBall is missed in all 60 with chance
                // (3/4)^60, about 3 in 100 million.
                var config = level.GetBricks()[1].BrickConfig;
                config.BonusModes = new[] { new BrickBonusMode { BonusMode = BonusMode.BigBall, Weight = 0 }, new BrickBonusMode { BonusMode = BonusMode.QuickBall, Weight = 3 },
                    new BrickBonusMode { BonusMode = BonusMode.SlowBall, Weight = 1 } };
                Assert.Equal(new[] { BonusMode.SlowBall, BonusMode.QuickBall },
                    Enumerable.Range(0, 60).Select(_ => config.SelectRandomBonusMode(level.GetBricks()[1])).Distinct().OrderBy(m => m));
            }
        }

        [Fact]
        public void ASpellIsBoughtForCoinsInTheLevelAndActivated()
        {
            using (new TestGame())
            {
                // With 1000 coins added, the bombing spell button brings up the close-spell
                // control, and buying a wall opens the buy panel within 600 frames.
                StartLevel(1);
                Game.Player.AddResources(ResourceType.Coin, 1000);
                One<Welvalin.UI.Arkanoid.Spells.BombingSpellController>().Button.onClick.Invoke();
                Assert.True(One<Welvalin.UI.Arkanoid.Spells.CloseSpellController>().gameObject.activeInHierarchy);
                One<UiController>().BuySpell(SpellCategory.Wall, () => { });
                Welvalin.BuySpellPanel.BuySpellPanel panel = null;
                Assert.True(Engine.RunUntil(() => (panel = One<Welvalin.BuySpellPanel.BuySpellPanel>()) != null && panel.IsOpened, 600));
                ((UnityEngine.UI.Button)Reflect.Get(panel.GetComponentInChildren<Welvalin.BuySpellPanel.BuySpellButton>(), "_button")).onClick.Invoke();
                // After the panel's button is tapped, the balance must be 995 and the wall
                // enabled. Then the panel must close and the level must no longer be paused.
                Assert.Equal(995, Game.Player.Coin);
                Assert.True(One<WallSpell>().IsSpellEnabled);
                Assert.True(Engine.RunUntil(() => !panel.IsOpened && !LevelScene.Level.Paused, 600));
            }
        }

        [Fact]
        public void EarthshakeDamagesEveryBrickBeforeLaunch()
        {
            using (new TestGame())
            {
                // One Earthshake charge is granted. Activating it before launch spends exactly one
                // and must clear the bricks or win within 600 frames.
                var level = StartLevel(1);
                Game.Player.IncreaseSpell(SpellCategory.Earthshake, 1);
                var count = Game.Player.GetSpellCount(SpellCategory.Earthshake);
                One<EarthshakeSpell>().Activate();
                Assert.Equal(count - 1, Game.Player.GetSpellCount(SpellCategory.Earthshake));
                Assert.True(Engine.RunUntil(() => level.GetBricks().Length == 0 || level.LevelPhase == LevelPhase.Win, 600));
            }
        }

        [Fact]
        public void EarthshakeIsRefusedDuringPlay()
        {
            using (new TestGame())
            {
                var level = StartLevel(1);
                Game.Player.IncreaseSpell(SpellCategory.Earthshake, 1);
                var count = Game.Player.GetSpellCount(SpellCategory.Earthshake);
                // Once the ball is launched, Activate is refused: after 60 frames the charge count
                // is unchanged and every brick keeps 1 health.
                Launch(level);
                One<EarthshakeSpell>().Activate();
                Engine.Run(60);
                Assert.Equal(count, Game.Player.GetSpellCount(SpellCategory.Earthshake));
                Assert.All(level.GetBricks(), b => Assert.Equal(1, b.Health));
            }
        }

        [Fact]
        public void WallIsSpentOnUse_RefundedWhenCancelledBeforeLaunch_FallsAfterItsLives()
        {
            using (new TestGame())
            {
                // House 1 at level 1 and house 8 completed with 100 set the progress this test
                // starts from.
                Game.MapManager.GetHouseById(1).Level = 1;
                Game.MapManager.GetHouseById(8).CompleteLevel(100);
                var level = StartLevel(1);
                Game.Player.IncreaseSpell(SpellCategory.Wall, 1);
                var count = Game.Player.GetSpellCount(SpellCategory.Wall);
                var wall = One<WallSpell>();
                var fence = One<Welvalin.Level.Scenes.Scripts.DecorationFenceCollider>();
                // Tapping the wall button first shows the spell's info card, and the wall stays
                // off while the card is open.
                One<Welvalin.UI.Arkanoid.Spells.WallSpellController>().Button.onClick.Invoke();
                Welvalin.Arkanoid.InfoCard.SpellInfoController card = null;
                Assert.True(Engine.RunUntil(() => (card = One<Welvalin.Arkanoid.InfoCard.SpellInfoController>()) != null, 60));
                Assert.False(wall.IsSpellEnabled);
                ((UnityEngine.UI.Button)Reflect.Get(card, "_closeButton")).onClick.Invoke();
                // Closing the card records "Spell_Wall" as shown, spends one charge and turns the
                // fence collider on.
                Assert.Contains("Spell_Wall", Game.Player.ShowedInfoCards);
                Assert.Equal(count - 1, Game.Player.GetSpellCount(SpellCategory.Wall));
                Assert.True(fence.BoxCollider.enabled);
                // Deactivating before launch refunds the charge and turns the fence off.
                wall.Deactivate();
                Assert.Equal(count, Game.Player.GetSpellCount(SpellCategory.Wall));
                Assert.False(fence.BoxCollider.enabled);

                // Used again and then hit by the launched ball, the fence turns off and the charge
                // stays spent.
                wall.Activate();
                var ball = Launch(level);
                LevelScene.Collide(fence, ball.Collider);
                Assert.False(fence.BoxCollider.enabled);
                Assert.Equal(count - 1, Game.Player.GetSpellCount(SpellCategory.Wall));
            }
        }

        [Fact]
        public void SlowTimeSlowsTheBallInItsZone_BombingDropsABombOnThreeBricks()
        {
            using (new TestGame())
            {
                // None of the three spells is unlocked in a fresh game; completing houses 10 and
                // 15 unlocks all of them.
                var spells = new[] { SpellCategory.Bombing, SpellCategory.SlowTime, SpellCategory.Earthshake };
                Assert.DoesNotContain(spells, Game.MapManager.IsSpellUnlocked);
                foreach (var id in new[] { 10, 15 }) Game.MapManager.GetHouseById(id).CompleteLevel(100);
                Assert.All(spells, s => Assert.True(Game.MapManager.IsSpellUnlocked(s)));
                var level = StartLevel(2);
                Game.Player.IncreaseSpell(SpellCategory.SlowTime, 1);
                Game.Player.IncreaseSpell(SpellCategory.Bombing, 1);
                // Slow time is active at launch, so the speed after two frames must be positive.
                // After deactivation, the new speed divided by BallSpeedDivider must equal the
                // slowed speed, e.g. 10 with a divider of 2 against a slowed 5.
                var slow = One<SlowTimeBuff>();
                slow.Activate();
                var ball = Launch(level);
                Engine.Run(2);
                var body = ball.GetComponent<Rigidbody>();
                var slowed = body.velocity.magnitude;
                Assert.True(slowed > 0);
                slow.Deactivate();
                Engine.Run(2);
                Assert.Equal(body.velocity.magnitude / slow.BallSpeedDivider, slowed, 3);

                var count = Game.Player.GetSpellCount(SpellCategory.Bombing);
                // Bombing spends one charge, and while the game is paused the bomb's height must
                // not change over 30 frames.
                One<BombingBuff>().Activate();
                Assert.Equal(count - 1, Game.Player.GetSpellCount(SpellCategory.Bombing));
                level.Pause(); // the bombs hold still while the game is paused
                var bomb = One<Bomb>().transform;
                var height = bomb.position.y;
                Engine.Run(30);
                Assert.Equal(height, bomb.position.y);
                level.Unpause();
                // LandBombs must find exactly three targets, each left at 0 health.
                var targets = LevelScene.LandBombs();
                Assert.Equal(3, targets.Length);
                Assert.All(targets, t => Assert.Equal(0, t.Health));
            }
        }

        [Fact]
        public void TheWagonSlidesBackUntilItsFrontIsBlocked_TheCannonShootsACoreAtTheBricks()
        {
            using (new TestGame())
            {
                // A ball hit slides the wagon back by WagonDistance in z, e.g. from 5 to 3 with a
                // distance of 2.
                var level = StartLevel(3);
                var ball = Launch(level);
                var wagon = One<Welvalin.Bricks.LevelObjects.WagonObject>();
                var z = wagon.transform.position.z;
                LevelScene.Collide(wagon, ball.Collider);
                Engine.Run(60);
                Assert.Equal(z - wagon.LevelObjectConfig.WagonDistance, wagon.transform.position.z, 3);
                z = wagon.transform.position.z;
                // On the next hit its front meets the shield brick 5 frames in, so it stops short
                // of the full distance, and a further hit does not move it.
                LevelScene.Collide(wagon, ball.Collider);
                Engine.Run(5);
                LevelScene.Collide(wagon.GetComponentInChildren<Welvalin.Bricks.LevelObjects.WagonFront>(), LevelScene.Body(Brick<ShieldBrick>(level)));
                var stopped = wagon.transform.position.z;
                LevelScene.Collide(wagon, ball.Collider);
                Engine.Run(40);
                Assert.InRange(wagon.transform.position.z, z - wagon.LevelObjectConfig.WagonDistance + 0.1f, z - 0.1f);
                Assert.Equal(stopped, wagon.transform.position.z);
                var shield = LevelScene.Body(Brick<ShieldBrick>(level));
                // The collision exit with the shield frees the front. Four more hits, 40 frames
                // apart, must leave the wagon's back edge (z minus half its collider depth)
                // between the bottom wall's max z and the earlier z.
                Reflect.Call(wagon.GetComponentInChildren<Welvalin.Bricks.LevelObjects.WagonFront>(), "OnCollisionExit", new Collision(shield, new ContactPoint(shield.transform.position, Vector3.back)));
                for (var i = 0; i < 4; i++, Engine.Run(40)) LevelScene.Collide(wagon, ball.Collider);
                Assert.InRange(wagon.transform.position.z - wagon.GetComponent<BoxCollider>().size.z / 2, level.BottomWallBounds.max.z, z);

                // A ball on the cannon fires a core that moves within 5 frames. The core hitting a
                // SimpletonBrickUnit1 brick drops that brick to 0 health, and one frame later the
                // core is destroyed, which the engine's == null reports.
                LevelScene.Collide(One<Welvalin.Bricks.LevelObjects.CannonObject>(), ball.Collider);
                var core = One<Welvalin.Bricks.LevelObjects.CannonCore>();
                var start = core.transform.position;
                Engine.Run(5);
                Assert.NotEqual(start, core.transform.position);
                var brick = level.GetBricks().First(b => b.CompareTag("SimpletonBrickUnit1"));
                LevelScene.Collide(core, LevelScene.Body(brick));
                Assert.Equal(0, brick.Health);
                Engine.Frame();
                Assert.True(core == null);
            }
        }

        [Fact]
        public void ComboIsOffOnAFreshGameAndMultipliesByMaxLevelPlusOne()
        {
            using (new TestGame())
            {
                // Two kills do not turn combo on in a fresh game: MaxLevel is 0, so 7 points times
                // (0 + 1) stay 7.
                var level = StartLevel(1);
                var ball = Launch(level);
                Kill(ball, level.GetBricks()[0]);
                Kill(ball, level.GetBricks()[0]);
                var combo = One<Welvalin.UI.Arkanoid.Combo.ComboManager>();
                Assert.False(combo.IsEnabled);
                Assert.Equal(0, combo.MaxLevel);
                Assert.Equal(7, combo.CalculatePoints(7));
            }
        }

        [Fact]
        public void BrickCardsAreShownOnceAndSaved()
        {
            using (new TestGame())
            {
                // The first start of level 2 records only the Combo card. After going back to the
                // map and starting the level again, a "Brick_" card must have been saved next to
                // it.
                StartLevel(2);
                Assert.Equal(new[] { "Combo" }, Game.Player.ShowedInfoCards);
                Engine.ThrowExceptions = false;
                LevelScene.Level.GoToMap();
                Engine.Run(10);
                StartLevel(2);
                Assert.Contains("Combo", Game.Player.ShowedInfoCards);
                Assert.Contains(Game.Player.ShowedInfoCards, c => c.StartsWith("Brick_"));
            }
        }

        [Fact]
        public void PauseStopsTheBall_ResumeRestartsIt_ExitGoesToTheMap()
        {
            using (new TestGame())
            {
                // The pause button must open the modal and pause the level within 600 frames,
                // which puts the ball to sleep; resuming wakes it.
                var level = StartLevel(1);
                var ball = Launch(level);
                var controller = One<Welvalin.UI.Arkanoid.Pause.PauseModalController>();
                Welvalin.UI.Arkanoid.Pause.PauseModal modal = null;
                void Tap(object owner, string button) => ((UnityEngine.UI.Button)Reflect.Get(owner, button)).onClick.Invoke();
                Tap(controller, "_pauseButton");
                Assert.True(Engine.RunUntil(() => (modal = One<Welvalin.UI.Arkanoid.Pause.PauseModal>()) != null && modal.IsOpened && level.Paused, 600));
                Assert.True(ball.Sleeping);
                Tap(modal, "_resumeButton");
                Assert.True(Engine.RunUntil(() => !level.Paused, 600));
                Assert.False(ball.Sleeping);
                Tap(controller, "_pauseButton");
                Assert.True(Engine.RunUntil(() => modal.IsOpened, 600));
                Engine.ThrowExceptions = false;
                // Leaving for the map saves episode 1 as LastEpisode and unloads the level.
                Tap(modal, "_goToMapButton");
                Engine.Run(5);
                Assert.Equal(1, PlayerPrefs.GetInt("LastEpisode"));
                Assert.Null(LevelScene.Level);
            }
        }

        [Fact]
        public void PaddleHitsAreCounted_CaughtResourcesAreCollected_QueuedForTheMap()
        {
            using (new TestGame())
            {
                Game.MapManager.GetHouseById(8).OnLevelEnter();
                var level = StartLevel(1);
                var ball = Launch(level);
                Engine.Run(30);
                var paddle = Paddle<FingerPaddleModel>();
                // One collision exit between the ball and the paddle counts one hit.
                Reflect.Call(paddle, "OnCollisionExit", new Collision(ball.Collider, new ContactPoint(paddle.transform.position, Vector3.forward)));
                Assert.Equal(1, paddle.BallHitsCount);

                var brick = level.GetBricks()[0];
                // The first brick drops 2 wood. Exactly one active Resource must exist, as Single
                // requires, and once the catcher takes it, 2 wood are collected.
                brick.BrickConfig.BrickResourceDropConfig = new BrickResourceDropConfig { Type = ResourceType.Wood, Count = 2 };
                Kill(ball, brick);
                Engine.Run(2);
                var resource = Object.FindObjectsOfType<Resource>().Single(r => r.gameObject.activeInHierarchy);
                LevelScene.Trigger(Paddle<ResourceCatcher>(), resource.GetComponent<Collider>());
                Assert.Equal(2, level.CollectedResources[ResourceType.Wood]);

                // Every brick is killed. Then each frame closes info cards and finishes the
                // fly-to-cave animation once its trigger is set, until the player has a reward
                // waiting, within 1200 frames.
                foreach (var b in level.GetBricks()) Kill(ball, b);
                var camera = One<Welvalin.Arkanoid.UI.Camera.FlyingCameraController>();
                Assert.True(Engine.RunUntil(() =>
                {
                    LevelScene.CloseInfoCards();
                    // Remove returns true only while the trigger is in the set, so the finish call
                    // is made once per trigger set.
                    if (camera.GetComponent<Animator>().TriggersSet.Remove("FlyToCave")) camera.FlyToCaveAnimationFinished();
                    return Game.Player.GetNextReward() != null;
                }, 1200));
                // The reward must hold the collected resources that are above zero, with the same
                // amounts in the same order.
                Assert.Equal(level.CollectedResources.Where(p => p.Value > 0).Select(p => (p.Key, p.Value)),
                    Game.Player.GetNextReward().Rewards.Select(r => (r.ResourceType, r.Value)));
            }
        }
    }
}

// Plays the engine's part for the level scene ("Empty") in the level tests: creates the scene's root objects and
// the prefabs the PrefabFactory holds, with the game's own components and serialized values, and wires the
// references a scene file would hold (the one object of that type in the scene or prefab). It also delivers what
// the engine would: animation events, collisions and triggers. No game rule lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Welvalin.Arkanoid;
using Welvalin.Arkanoid.FingerPaddle;
using Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle;
using Welvalin.Arkanoid.FingerPaddle.Views;
using Welvalin.Arkanoid.InfoCard;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Arkanoid.LevelMessages;
using Welvalin.Arkanoid.UI;
using Welvalin.Arkanoid.UI.Camera;
using Welvalin.Arkanoid.UI.ComixEffects;
using Welvalin.Arkanoid.UI.ComixEffects.Effects;
using Welvalin.Assets.Scripts.Arkanoid.UI;
using Welvalin.Assets.Scripts.UI;
using Welvalin.Balls.Enums;
using Welvalin.Bricks;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.Behaviours;
using Welvalin.Bricks.BrickSkills;
using Welvalin.Bricks.BrickView;
using Welvalin.Bricks.King;
using Welvalin.Bricks.LevelObjects;
using Welvalin.BuffsDebuffs;
using Welvalin.BuffsDebuffs.Bonuses;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.BuyBallPanel;
using Welvalin.Enums;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Resources.Scripts;
using Welvalin.Level.Scenes.Scripts;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Save.Configs;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Combo;
using Welvalin.UI.Arkanoid.Pause;
using Welvalin.UI.Arkanoid.Spells;
using Welvalin.UI.StartsProgressBar;
using Shared.Scripts.Panels;
using Shared.Scripts.Panels.Controllers;
using Level = Welvalin.Arkanoid.Level;
using static Reflect;

public static class LevelScene
{
    /// <summary>
    /// Each access searches the loaded objects again and nothing is cached, so the value follows
    /// scene loads and stays null until Build has run; PlayIntro waits on this becoming non-null.
    /// </summary>
    public static Level Level => UnityEngine.Object.FindObjectOfType<Level>();

    /// <summary>Plays the scene loader for the level scene from now on (call after the game has started).</summary>
    public static void Install()
    {
        // The sceneLoaded subscription sits before the guard, so each call to Install adds one
        // more handler; only the per-frame panel hook below is limited to one subscription.
        SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Empty") Build(); };
        if (_hooked) return;
        _hooked = true;
        // From here on, PlayPanelClips runs on every frame the Engine updates.
        Engine.Updating += PlayPanelClips;
    }

    /// <summary>
    /// Set once PlayPanelClips has been added to Engine.Updating, so it is not added again on later
    /// calls.
    /// </summary>
    static bool _hooked;

    /// <summary>A panel's Open and Close clips end with the animation events OnOpened and OnClosed.</summary>
    static void PlayPanelClips()
    {
        // Outside the level scene there is no Level, and panels elsewhere are left to whatever
        // drives them.
        if (Level == null) return;
        foreach (var panel in UnityEngine.Object.FindObjectsOfType<PanelBase>())
        {
            // TriggersSet holds the trigger names set on the panel's Animator; taking a name out
            // of it marks that clip as played, so it cannot fire again next frame.
            var triggers = panel.GetComponent<Animator>().TriggersSet;
            // Remove runs before the state check, so an "Open" trigger is consumed even when the
            // panel is not opening; OnOpened is delivered only if IsOpening still holds, and at
            // most once per trigger.
            if (triggers.Remove("Open") && panel.IsOpening) panel.OnOpened();
            if (triggers.Remove("Close") && panel.IsClosing) panel.OnClosed();
        }
    }

    /// <summary>A collision of the ball (or any object) with the collider's object, delivered as the engine would.</summary>
    public static void Collide(Component receiver, Collider other) =>
        Call(receiver, "OnCollisionEnter", new Collision(other, new ContactPoint(other.transform.position, Vector3.back)));

    /// <summary>
    /// OnTriggerEnter takes the other collider itself as its argument, with no contact data built.
    /// </summary>
    public static void Trigger(Component receiver, Collider other) => Call(receiver, "OnTriggerEnter", other);

    /// <summary>The collider a brick is hit on.</summary>
    public static Collider Body(Brick brick) => brick.GetComponentInChildren<BrickCollisionController>().GetComponent<Collider>();

    /// <summary>Runs frames, delivering each falling bomb's collision with its brick as it comes down; the bombed bricks.</summary>
    public static Brick[] LandBombs()
    {
        // The bombs are gathered once, before any frame runs, so a bomb that appears while frames
        // run is neither waited for nor landed.
        var bombs = UnityEngine.Object.FindObjectsOfType<Bomb>();
        // Several bombs can hang under the same brick, so Distinct keeps one entry per brick; the
        // list is fixed here, before any collision is delivered.
        var targets = bombs.Select(b => b.GetComponentInParent<Brick>()).Distinct().ToArray();
        var landed = new HashSet<Bomb>();
        // RunUntil runs frames until the check returns true, for at most 300 frames.
        Engine.RunUntil(() =>
        {
            // A bomb lands once its world height reaches 0.5 or less; HashSet.Add returns false
            // for a bomb already landed, so each bomb hits its brick exactly once even though the
            // check runs every frame.
            foreach (var bomb in bombs)
                if (bomb.transform.position.y <= 0.5f && landed.Add(bomb))
                    Collide(bomb, Body(bomb.GetComponentInParent<Brick>()));
            // Finishes when every bomb gathered at the start has landed.
            return landed.Count == bombs.Length;
        }, 300);
        return targets;
    }

    /// <summary>
    /// An object gets a RectTransform when asked for one or when its parent has one, so every
    /// descendant of the UI root comes out as a UI object. SetParent with worldPositionStays false
    /// keeps the new object's local values, so a later localPosition is measured from the parent. A
    /// null parent leaves the object at the scene root, and the tag is set only when one is given.
    /// </summary>
    static GameObject Go(string name, Transform parent, string tag = null, bool ui = false)
    {
        var go = ui || parent is RectTransform ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (tag != null) go.tag = tag;
        return go;
    }

    /// <summary>
    /// Shorthand that creates the named object under the parent and returns the component added to
    /// it.
    /// </summary>
    static T Add<T>(string name, Transform parent, string tag = null) where T : Component => Go(name, parent, tag).AddComponent<T>();

    // ---- prefabs ----

    static Transform _prefabs;

    /// <summary>
    /// Every prefab is parented to the inactive Prefabs root, so it stays inactive in the scene and
    /// only copies made from it take part in play. Build must assign _prefabs before anything calls
    /// this.
    /// </summary>
    static GameObject Prefab(string name, string tag = null)
    {
        var go = Go(name, _prefabs, tag);
        return go;
    }

    /// <summary>
    /// The tag serves as both the prefab's name and its tag, and the factory's entry for the prefab
    /// is later keyed by it. The brick takes the Brick subtype and a BrickConfig at its root, with
    /// Body, View and Animator children.
    /// </summary>
    static GameObject BrickPrefab<TBrick>(string tag, Action<GameObject> extra = null) where TBrick : Brick
    {
        var go = Prefab(tag, tag);
        go.AddComponent<TBrick>();
        go.AddComponent<BrickConfig>();
        // The hit collider sits on a child tagged "Brick", not on the root. Body(brick) finds this
        // child through its collision controller.
        var body = Go("Body", go.transform, "Brick");
        var collider = body.AddComponent<BoxCollider>();
        // A 1.8 by 0.9 footprint on the ground plane, one unit high.
        collider.size = new Vector3(1.8f, 1, 0.9f);
        // Only ShieldBrick gets the shield collision controller; every other brick type gets the
        // plain one.
        if (typeof(TBrick) == typeof(ShieldBrick)) body.AddComponent<ShieldBrickCollisionController>();
        else body.AddComponent<BrickCollisionController>();
        // Only the king gets KingBrickView, and the next line leaves the king without a per-brick
        // health bar.
        var view = typeof(TBrick) == typeof(KingBrick) ? Go("View", go.transform).AddComponent<KingBrickView>() : Go("View", go.transform).AddComponent<BrickView>();
        if (typeof(TBrick) != typeof(KingBrick)) Add<BrickHealthBar>("HealthBar", view.transform);
        // Animator choice, checked in order: KingBrick gets the king animator, ShieldBrick the
        // shield animator, the "SimpletonBrickUnit4" tag the movable animator, and anything else
        // the plain BrickAnimator. For example, "SimpletonBrickUnit1" falls through to
        // BrickAnimator.
        var animator = Go("Animator", go.transform).AddComponent(typeof(TBrick) == typeof(KingBrick) ? typeof(KingBrickAnimator)
            : typeof(TBrick) == typeof(ShieldBrick) ? typeof(ShieldBrickAnimator) : tag == "SimpletonBrickUnit4" ? typeof(MovableBrickAnimator) : typeof(BrickAnimator));
        // Weight is a nested type of BrickAnimator, reached through reflection with the All
        // binding flags. It is built by name because the test has no direct access to it.
        var weight = Activator.CreateInstance(typeof(BrickAnimator).GetNestedType("Weight", All)); // the idle clip's weight
        weight.GetType().GetField("TriggerName").SetValue(weight, "Idle1");
        weight.GetType().GetField("Value").SetValue(weight, 1);
        // A one-element array makes "Idle1", at weight 1, the animator's only weighted trigger.
        var weights = Array.CreateInstance(weight.GetType(), 1);
        weights.SetValue(weight, 0);
        Set(animator, "_weights", weights);
        // The brick's own collider reference is the Body collider, the same one Body() returns and
        // the one collisions are delivered on.
        Set(go.GetComponent<Brick>(), "_collider", collider);
        // Extras run after the common structure is in place, so they can look up children such as
        // the Animator.
        extra?.Invoke(go);
        return go;
    }

    static PrefabFactory.BrickPrefab[] BrickPrefabs()
    {
        // The king brick moves, jumps, spawns bonuses, super-hits, restores bricks and raises fog;
        // its values are set on private fields by name.
        var king = BrickPrefab<KingBrick>("KingBrick", go =>
        {
            go.AddComponent<KingMoveBehaviour>();
            Set(go.AddComponent<KingJumpBehaviour>(), "_jumpSpeed", 10f);
            // The bonus spawn skill uses a one-entry list, SmallBall, with a count of 1.
            Set(go.AddComponent<SpownBonusesSkillBase>(), "_bonusTypes", new[] { BonusMode.SmallBall });
            Set(go.GetComponent<SpownBonusesSkillBase>(), "_bonusesCount", 1);
            // The SuperHit prefab is a separate object under the prefabs root, referenced only
            // through the skill's field.
            var superHit = Prefab("SuperHit", "SuperHit").AddComponent<SuperHit>();
            Set(go.AddComponent<SuperHitSkill>(), "_superHitPrefab", superHit);
            // Minimum and maximum brick counts are both 100.
            Set(go.AddComponent<BricksRecoverySkill>(), "_maxBricks", 100f);
            Set(go.GetComponent<BricksRecoverySkill>(), "_minBricks", 100f);
            go.AddComponent<FogSkill>();
            // One area with one 12 by 12 region centred at (0, 0, 9). That is the middle of the
            // walled field, whose top and bottom walls stand at z 21 and z -3.
            Set(go.GetComponent<BricksRecoverySkill>(), "_areas", new[] { new Area { Regions = new[] { new Region { Position = new Vector3(0, 0, 9), Size = new Vector2(12, 12) } } } });
            var move = new AnimationClip { name = "move" };
            // includeInactive is needed because the prefab hangs under the inactive Prefabs root,
            // and the Animator would not be found otherwise.
            var controller = go.GetComponentInChildren<Animator>(true).runtimeAnimatorController;
            // The controller's only clip is "move", and it is played while either MoveLeft or
            // MoveRight is true.
            controller.animationClips = new[] { move };
            controller.clipWhileTrue["MoveLeft"] = controller.clipWhileTrue["MoveRight"] = move;
        });
        // Unit 4 is the only brick that gets MovableBrick, matching the movable animator chosen in
        // BrickPrefab.
        var unit4 = BrickPrefab<SimpletonBrick>("SimpletonBrickUnit4", go => go.AddComponent<MovableBrick>());
        var list = new[]
        {
            BrickPrefab<SimpletonBrick>("SimpletonBrickUnit1", go => Add<BrickArmor>("Armor", go.transform)),
            BrickPrefab<SimpleBrick2>("SimpletonBrickUnit2", go => Add<BrickHealer>("Healer", go.transform)),
            unit4,
            BrickPrefab<SimpleBrick5>("SimpletonBrickUnit5"),
            BrickPrefab<ShieldBrick>("ShieldBrick"),
            king,
        };
        // Wiring runs per prefab, so each prefab's references point inside that prefab, not into
        // the scene.
        foreach (var go in list) Wire(go);
        // Each entry's Tag comes from the GameObject's tag, which BrickPrefab set to the same
        // string as the name.
        return list.Select(go => new PrefabFactory.BrickPrefab { Tag = go.tag, Prefab = go }).ToArray();
    }

    /// <summary>
    /// Two ball prefabs, named "SimpleBall" and "FireBall", both tagged "Ball". They differ only in
    /// the Ball subtype; speed 20, radius 0.5 and damage 1 are the same for both.
    /// </summary>
    static PrefabFactory.BallPrefab[] BallPrefabs()
    {
        var result = new List<PrefabFactory.BallPrefab>();
        foreach (var category in new[] { BallCategory.Simple, BallCategory.Fire })
        {
            var go = Prefab(category + "Ball", "Ball");
            go.AddComponent<Rigidbody>();
            var collider = go.AddComponent<BoxCollider>();
            Ball ball = category == BallCategory.Simple ? go.AddComponent<SimpleBall>() : go.AddComponent<FireBall>();
            Set(ball, "BaseSpeed", 20f); Set(ball, "BaseRadius", 0.5f); Set(ball, "BaseDamage", 1);
            Set(ball, "_collider", collider);
            Wire(go);
            // The factory entry holds the Ball component rather than the GameObject.
            result.Add(new PrefabFactory.BallPrefab { BallCategory = category, Prefab = ball });
        }
        return result.ToArray();
    }

    /// <summary>
    /// Eight bonus modes, each mapped to the buff or debuff type its prefab root carries;
    /// SlickPaddle uses FallingPaddleDebuff.
    /// </summary>
    static PrefabFactory.BonusPrefab[] BonusPrefabs()
    {
        var types = new Dictionary<BonusMode, Type>
        {
            { BonusMode.BigBall, typeof(BigBallBuff) }, { BonusMode.SmallBall, typeof(SmallBallDebuff) },
            { BonusMode.QuickBall, typeof(QuickBallDebuff) }, { BonusMode.SlowBall, typeof(SlowBallBuff) },
            { BonusMode.ExtraBalls, typeof(ExtraBallsBuff) }, { BonusMode.ShootingPaddle, typeof(ShootingPaddleBuff) },
            { BonusMode.SlickPaddle, typeof(FallingPaddleDebuff) }, { BonusMode.StickyPaddle, typeof(StickyPaddleBuff) },
        };
        // Each prefab is named after its mode and has no tag of its own. The tagged, physical part
        // is the "Bonus" grandchild under a "Body" child, and _body points at that Body child.
        return types.Select(pair =>
        {
            var go = Prefab(pair.Key.ToString());
            var baseBonus = (BaseBonus)go.AddComponent(pair.Value);
            var body = Go("Body", go.transform);
            var bonus = Go("Bonus", body.transform, "Bonus");
            bonus.AddComponent<BoxCollider>();
            bonus.AddComponent<Rigidbody>();
            bonus.AddComponent<MeshRenderer>();
            bonus.AddComponent<Bonus>();
            Set(baseBonus, "_body", body);
            Wire(go);
            return new PrefabFactory.BonusPrefab { BonusMode = pair.Key, Prefab = baseBonus };
        }).ToArray();
    }

    static PrefabFactory.LevelObjectPrefab[] LevelObjectPrefabs()
    {
        // One cannon core prefab is made and shared by the cannon prefab. It is not returned in
        // the list, so it is reachable only through CannonObject's _cannonCore.
        var core = Prefab("CannonCore").AddComponent<CannonCore>();
        core.gameObject.AddComponent<BoxCollider>();
        core.gameObject.AddComponent<Rigidbody>();
        var list = new List<GameObject>();
        // Each level object takes its tag as both name and tag, and gets a collider, its object
        // type and a LevelObjectConfig.
        foreach (var (tag, type) in new[] { ("BombBrick", typeof(BombObject)), ("CannonBrick", typeof(CannonObject)), ("WagonBrick", typeof(WagonObject)) })
        {
            var go = Prefab(tag, tag);
            go.AddComponent<BoxCollider>();
            go.AddComponent(type);
            go.AddComponent<LevelObjectConfig>();
            if (type == typeof(CannonObject)) Set(go.GetComponent<CannonObject>(), "_cannonCore", core);
            // Only the wagon gets a "Front" child with WagonFront and a collider of its own.
            if (type == typeof(WagonObject)) Add<WagonFront>("Front", go.transform).gameObject.AddComponent<BoxCollider>();
            Wire(go);
            list.Add(go);
        }
        return list.Select(go => new PrefabFactory.LevelObjectPrefab { Tag = go.tag, Prefab = go }).ToArray();
    }

    // ---- the scene ----

    static void Build()
    {
        // Every scene load builds a new inactive Prefabs root, so prefabs from an earlier load are
        // not reused.
        _prefabs = Go("Prefabs", null).transform;
        _prefabs.gameObject.SetActive(false);

        // Root, with its Bricks and Walls containers, stays outside LevelScene, so it is active
        // from the start and outside the Wire(scene) call at the end.
        var root = Go("Root", null);
        var scene = Go("LevelScene", null);
        // LevelScene stays inactive while it is assembled, and becomes active only after
        // everything under it is wired.
        scene.SetActive(false);
        var s = scene.transform;

        var field = Go("Field", s).transform;
        // Walls 2 units thick: top at z 21 and bottom at z -3, each 24 wide; left at x -11 and
        // right at x 11, each 26 deep and centred at z 9. The inner field therefore runs x -10 to
        // 10 and z -2 to 20, and the side walls, spanning z -4 to 22, close the corners.
        foreach (var (name, pos, size) in new[]
                 {
                     ("Top", new Vector3(0, 0, 21), new Vector3(24, 2, 2)), ("Bottom", new Vector3(0, 0, -3), new Vector3(24, 2, 2)),
                     ("Left", new Vector3(-11, 0, 9), new Vector3(2, 2, 26)), ("Right", new Vector3(11, 0, 9), new Vector3(2, 2, 26)),
                 })
        {
            var wall = Go(name, field, "Wall");
            wall.transform.localPosition = pos;
            wall.AddComponent<BoxCollider>().size = size;
        }
        // TouchPlane sits one unit below the field, on the "Raycast" layer. At 30 by 40 it reaches
        // past the walls on every side.
        var touchPlane = Go("TouchPlane", field);
        touchPlane.layer = LayerMask.NameToLayer("Raycast");
        touchPlane.transform.localPosition = new Vector3(0, -1, 9);
        touchPlane.AddComponent<BoxCollider>().size = new Vector3(30, 0.1f, 40);

        // Level, phase manager, bonus manager and UI controller share one object, so GetComponent
        // between them finds each other.
        var levelGo = Go("Level", s);
        levelGo.AddComponent<Level>();
        levelGo.AddComponent<LevelPhaseManager>();
        levelGo.AddComponent<BonusManager>();
        levelGo.AddComponent<UiController>();

        Go("Bricks", root.transform);
        Go("Walls", root.transform);

        // All four prefab lists are filled before the scene is wired or activated.
        var factory = Add<PrefabFactory>("PrefabFactory", s);
        Set(factory, "_bricks", BrickPrefabs());
        Set(factory, "_ballPrefabs", BallPrefabs());
        Set(factory, "_bonuses", BonusPrefabs());
        Set(factory, "_levelObjects", LevelObjectPrefabs());
        var wallPrefab = Prefab("ProtectiveWall"); // the wall prefab house 11's layout names
        // The wall's _wallConfig is the WallConfig on the same prefab object.
        Set(wallPrefab.AddComponent<ProtectiveWall>(), "_wallConfig", wallPrefab.AddComponent<WallConfig>());
        // Registered under its resource path, so a load of that path returns this prefab.
        Resources.Register("Level/Bricks/Prefabs/Walls/ProtectiveWall", wallPrefab);
        var floating = Prefab("FloatingText").AddComponent<FloatingText>();
        Set(factory, "_resourceFloatingTextPrefab", floating);
        Set(factory, "_clashSimpleBall", Prefab("ClashSimple").AddComponent<ClashBall>());
        Set(factory, "_clashFireBall", Prefab("ClashFire").AddComponent<ClashBall>());
        // A single Resource object, inactive and tagged "Resource", is the whole preinstantiated
        // pool. It lives under the scene, not under the prefabs root.
        var resources = Go("Resources", s);
        var resource = Add<Resource>("Resource", resources.transform, "Resource");
        resource.gameObject.AddComponent<BoxCollider>();
        resource.gameObject.SetActive(false);
        Set(factory, "_preInstantiatedResourcePrefabs", new[] { resource });

        Add<DecorationManager>("DecorationManager", s);
        Add<LevelMessagesManager>("LevelMessagesManager", s);
        var comix = Add<ComixEffectManager>("ComixEffects", s);
        // Five comic effects, each a disabled child of the manager, with its _delay set to 0.2.
        foreach (var type in new[] { typeof(StartEffect), typeof(BallLostEffect), typeof(LastBallEffect), typeof(ExtraStepEffect), typeof(VictoryEffectNormal) })
        {
            var effect = Go(type.Name, comix.transform);
            effect.AddComponent(type);
            Set(effect.GetComponent(type), "_delay", 0.2f);
            effect.SetActive(false);
        }

        // Tagged "MainCamera", so Camera.main resolves to it.
        var camera = Go("Camera", s, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<FlyingCameraController>();
        camera.AddComponent<ShakeController>();
        Add<FlyingCameraTrigger>("FlyingCameraTrigger", camera.transform);
        Set(Add<KingDecoration>("KingDecoration", s), "_laughDuration", 0.2f);
        // This Animator is the one PlayIntro watches for the "Fly" trigger.
        Set(camera.GetComponent<FlyingCameraController>(), "_animator", camera.GetComponent<Animator>());

        // Combo levels: 2 bricks show the ComboText prefab, and 4 bricks cast a lightning spell on
        // 1 brick for 1 damage. The LightingSpell component is created just below.
        var combo = Add<ComboManager>("Combo", s);
        combo.gameObject.AddComponent<ComboBarController>();
        Set(combo, "_levels", new[]
        {
            new ComboManager.ComboLevel { BricksCount = 2, ActionType = Welvalin.UI.Arkanoid.Combo.Enums.ComboActionType.Text, TextPrefab = Prefab("ComboText") },
            new ComboManager.ComboLevel { BricksCount = 4, ActionType = Welvalin.UI.Arkanoid.Combo.Enums.ComboActionType.LightingSpell, LightingBricksCount = 1, LightingDamage = 1 },
        });
        var lightning = Add<LightingSpell>("LightingSpell", s);
        Set(lightning, "_lightingSpellChainSpotPrefab", Prefab("ChainSpot").AddComponent<LightingSpellComponent>());

        // Created with a RectTransform, so through Go's parent check every object placed under it
        // is a UI object too.
        var ui = Go("UI", s, ui: true);
        EpisodeScene.ResourceItems(Add<ResourceController>("ResourceController", ui.transform));
        Add<BallsCountPanel>("BallsCountPanel", ui.transform);
        Add<BallsCountPanelElement>("BallElement", ui.transform).gameObject.SetActive(false);
        Add<GamePhasePanel>("GamePhasePanel", ui.transform);
        Add<KillBricksIndicator>("KillBricksIndicator", ui.transform);
        Add<KingBrickHealthBar>("KingHealthBar", ui.transform);
        Add<PauseModalController>("PauseModalController", ui.transform);
        Add<Welvalin.Arkanoid.Replay.ReplayManager>("ReplayController", ui.transform).gameObject.AddComponent<Welvalin.Arkanoid.Replay.ReplayController>();
        // Six info card controllers, each a disabled child of InfoCards. Their entries are filled
        // below: one per spell category, one per level-object tag and one per brick name.
        var info = Add<InfoCardController>("InfoCards", ui.transform);
        foreach (var type in new[] { typeof(SpellInfoController), typeof(BrickInfoController), typeof(BonusInfoController), typeof(LevelObjectInfoController), typeof(ResourceInfoController), typeof(ComboInfoController) })
            Go(type.Name, info.transform).AddComponent(type).gameObject.SetActive(false);
        EpisodeScene.Entries(info.GetComponentInChildren<SpellInfoController>(true), "_spellsInfo", "_spellCategory", Enum.GetValues(typeof(SpellCategory)));
        EpisodeScene.Entries(info.GetComponentInChildren<LevelObjectInfoController>(true), "_levelObjectsInfo", "_levelObjectTag", new[] { "BombBrick", "CannonBrick", "WagonBrick" });
        EpisodeScene.Entries(info.GetComponentInChildren<BrickInfoController>(true), "_bricksInfo", "_brickName", Enum.GetValues(typeof(Welvalin.Bricks.Enums.BrickName)));
        // The sprite manager singleton gets one entry per spell category and per resource type.
        var sprites = MonoSingleton<Welvalin.Shared.Scripts.Managers.SpriteManager>.Instance;
        EpisodeScene.Entries(sprites, "_spellSprites", "SpellCategory", Enum.GetValues(typeof(SpellCategory)));
        EpisodeScene.Entries(sprites, "_resourceTypeSprites", "ResourceType", Enum.GetValues(typeof(ResourceType)));
        Add<Camera>("UICamera", ui.transform, "UICamera");
        Add<CloseSpellController>("ClosedSpellPopup", ui.transform).gameObject.SetActive(false);
        var fog = Add<FogController>("Fog", s);
        // Five fog sections at local z 0, 4, 8, 12 and 16; the loop stops before 20.
        for (var z = 0; z < 20; z += 4)
            Add<FogSection>("FogSection" + z, fog.transform).transform.localPosition = new Vector3(0, 0, z);

        Add<Lean.Touch.LeanTouch>("LeanTouch", s);
        var balls = Add<BallController>("BallController", s);
        // The ball start point and the slingshot aim both sit at height 0.5.
        Set(balls, "_startPoint", new Vector3(0, 0.5f, 0));
        var slingshot = Add<SlingshotController>("Slingshot", s);
        // An AnimationCurve built with no arguments has no keys.
        Set(slingshot, "_maxRadius", 3f); Set(slingshot, "_holderSpeed", 20f); Set(slingshot, "_holderCurve", new AnimationCurve());
        var aim = Go("Aim", slingshot.transform).transform;
        aim.localPosition = new Vector3(0, 0.5f, 0);
        Set(slingshot, "_aim", aim);
        // Each rope gets a LineRenderer next to its positioner.
        foreach (var side in new[] { "LeftRope", "RightRope" })
            Add<SlingshotRopePositioner>(side, slingshot.transform).gameObject.AddComponent<LineRenderer>();

        var paddle = Add<FingerPaddleController>("Paddle", s);
        // The paddle's physical part is the "Model" child, tagged "Paddle". It carries the
        // collider and both catchers, and its _collider refers to that collider.
        var model = Add<FingerPaddleModel>("Model", paddle.transform, "Paddle");
        Set(model, "_collider", model.gameObject.AddComponent<BoxCollider>());
        model.gameObject.AddComponent<BonusCatcher>();
        model.gameObject.AddComponent<ResourceCatcher>();
        Add<FingerPaddleModelView>("View", model.transform);
        Add<PaddleBonusesManager>("Bonuses", paddle.transform);
        var shooting = Add<ShootingPaddleBehaviour>("Shooting", paddle.transform);
        Set(shooting, "_bonusDuration", 5f);
        // Each barrel object is named after the field it fills.
        foreach (var barrel in new[] { "_leftShootingBarrel", "_rightShootingBarrel" })
            Set(shooting, barrel, Add<ShootingPaddleShootAnimationHandler>(barrel, shooting.transform));
        // The bullet prefab, with its collider, sits under the prefabs root and is referenced only
        // through _bulletPrefab.
        var bullet = Prefab("Bullet").AddComponent<ShootingPaddleBullet>();
        bullet.gameObject.AddComponent<BoxCollider>();
        Set(shooting, "_bulletPrefab", bullet);
        Add<Welvalin.Arkanoid.FingerPaddle.Bonuses.SlickPaddle.SlickPaddleBehaviour>("Slick", paddle.transform);
        Add<BossHitBehaviour>("BossHit", paddle.transform);
        Add<DamagedModelView>("DamagedView", model.transform);

        var spells = Go("Spells", s);
        var slow = Add<SlowTimeBuff>("SlowTime", spells.transform);
        Set(slow, "_ballSpeedDivider", 2f);
        // Border objects are placed in world z: -3 for the bottom, the same line as the bottom
        // wall, and 5 for the top.
        foreach (var (border, z) in new[] { ("_bottomBorderTransform", -3), ("_topBorderTransform", 5) })
        {
            var transform = Go(border, slow.transform).transform;
            transform.position = new Vector3(0, 0, z);
            Set(slow, border, transform);
        }
        var comet = Prefab("Bombing"); // the bombing spell's comet: a bomb that falls from above
        var bomb = Go("Bomb", comet.transform);
        // The bomb starts 5 units above the comet's origin. LandBombs delivers its hit once it
        // comes down to a world height of 0.5.
        bomb.transform.localPosition = new Vector3(0, 5, 0);
        var falling = bomb.AddComponent<Bomb>();
        // Gravity starts and ends at the same 0.25, with a damage multiplier of 1.
        foreach (var (name, value) in new[] { ("_gravityFrom", 0.25f), ("_gravityTo", 0.25f), ("_damageMultiplier", 1f) })
            Set(falling, name, value);
        Set(Add<BombingBuff>("Bombing", spells.transform), "_bombingPrefab", comet);
        var earth = Add<EarthshakeSpell>("Earthshake", spells.transform);
        Set(earth, "_brickDamage", 1); Set(earth, "_duration", 0.5f);
        Set(Add<WallSpell>("Wall", spells.transform), "_lifes", 1);
        Add<Decoration>("Decoration", spells.transform);
        Add<DecorationFenceCollider>("Fence", spells.transform).gameObject.AddComponent<BoxCollider>();
        // Each spell controller gets its own UI object with a SpellView next to it.
        foreach (var type in new[] { typeof(SlowTimeSpellController), typeof(BombingSpellController), typeof(EarthshakeSpellController), typeof(WallSpellController) })
        {
            var go = Go(type.Name, ui.transform);
            go.AddComponent(type);
            go.AddComponent<SpellView>();
        }

        var panels = Add<PanelsManager>("Panels", ui.transform);
        // Seven modal panels, each given its ModalPanelType by field and left inactive until
        // opened.
        foreach (var (type, panelType) in new[]
                 {
                     (typeof(GoalsPanel), ModalPanelType.LevelGoal), (typeof(Welvalin.EndLevelPanel.EndLevelPanel), ModalPanelType.EndLevel),
                     (typeof(BuyTurnPanel), ModalPanelType.BuyTurn), (typeof(Welvalin.BuySpellPanel.BuySpellPanel), ModalPanelType.BuySpell),
                     (typeof(UseSpellPanel), ModalPanelType.UseSpellPanel), (typeof(PauseModal), ModalPanelType.PauseModal),
                     (typeof(Welvalin.UI.Shop.ShopPanel), ModalPanelType.Shop),
                 })
        {
            var go = Go(type.Name, panels.transform);
            Set(go.AddComponent(type), "_modalPanelType", panelType);
            go.SetActive(false);
        }
        // The shop is searched among inactive children, since every panel was just deactivated.
        var shop = panels.GetComponentInChildren<Welvalin.UI.Shop.ShopPanel>(true);
        EpisodeScene.Shop(shop);
        Wire(shop.gameObject, true);
        Add<TouchBlocker>("TouchBlocker", panels.transform);
        Add<StarsProgressBar>("Progress", panels.transform);
        Add<Welvalin.EndLevelPanel.RewardTemplateController>("Rewards", panels.transform);
        foreach (var panel in panels.GetComponentsInChildren<ModalPanel>(true))
        {
            // BuyTurnPanel and BuySpellPanel get an AdvButton. BuySpellPanel also gets a
            // BuySpellButton, and EndLevelPanel gets an AdvButtonSimple instead.
            if (panel is BuyTurnPanel || panel is Welvalin.BuySpellPanel.BuySpellPanel) Add<Welvalin.Map.CookingSlots.UI.AdvButton>("AdvButton", panel.transform);
            if (panel is Welvalin.BuySpellPanel.BuySpellPanel) Add<Welvalin.BuySpellPanel.BuySpellButton>("BuySpellButton", panel.transform);
            else if (panel is Welvalin.EndLevelPanel.EndLevelPanel) Add<Welvalin.Map.CookingSlots.UI.AdvButtonSimple>("AdvButton", panel.transform);
        }

        Add<LevelConfig>("LevelConfig", s);

        // A single wiring pass covers everything under LevelScene; Root and the prefabs were
        // handled apart.
        Wire(scene);
        // Ad content is attached after wiring and before activation, so it is in place when the
        // end panel's button first runs.
        foreach (var adv in panels.GetComponentsInChildren<Welvalin.Map.CookingSlots.UI.AdvButtonSimple>(true)) EpisodeScene.AdvContent(adv);
        // Activating here starts the scene's components, with every reference already set.
        scene.SetActive(true);
    }

    // ---- the engine's part during play ----

    /// <summary>Runs frames, delivering the camera's animation event, until the level waits for a ball.</summary>
    public static Level PlayIntro(int maxFrames = 2000)
    {
        // The scene is built on sceneLoaded, so this waits up to 200 frames for its Level to
        // appear.
        Engine.RunUntil(() => Level != null, 200);
        var level = Level;
        var camera = UnityEngine.Object.FindObjectOfType<FlyingCameraController>();
        var shown = false;
        Engine.RunUntil(() =>
        {
            // The "Fly" trigger is only checked with Contains, never removed, so `shown` makes
            // ShowBricks, the camera's animation event, fire once and only during the Intro phase.
            if (!shown && level.LevelPhase == Welvalin.Level.Scenes.Scripts.Enums.LevelPhase.Intro && camera.GetComponent<Animator>().TriggersSet.Contains("Fly"))
            {
                shown = true;
                Call(camera, "ShowBricks");
            }
            // Info cards opened during the intro pause the level, so they are closed on every
            // frame.
            CloseInfoCards();
            // The intro counts as over when the level reaches SelectBall, or when maxFrames runs
            // out.
            return level.LevelPhase == Welvalin.Level.Scenes.Scripts.Enums.LevelPhase.SelectBall;
        }, maxFrames);
        return level;
    }

    /// <summary>The player taps the close button of any info card that is open.</summary>
    public static void CloseInfoCards()
    {
        // A card is closed only while it is active and the level is paused. The tap is made by
        // invoking the onClick of its private _closeButton.
        foreach (var card in UnityEngine.Object.FindObjectsOfType<BaseInfoController>())
            if (card.gameObject.activeInHierarchy && Level.Paused)
                ((UnityEngine.UI.Button)Get(card, "_closeButton")).onClick.Invoke();
    }
}

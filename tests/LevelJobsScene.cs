// Scene pieces LevelScene.cs lacks, played as the engine would load them: the moving brick's own animator
// (MovableBrick casts its BrickAnimator to MovableBrickAnimator), the spell and resource sprites the SpriteManager
// holds, the bricks' idle weights, the slow-time zone's borders, the bombing spell's falling bomb, the brick cards'
// infos and BuySpellPanel's spell-pack button and the EndLevelPanel video button's content.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Welvalin.Bricks;
using Welvalin.Bricks.Animations;
using Welvalin.Arkanoid.InfoCard;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;

public static class LevelJobsScene
{
    /// <summary>Call after LevelScene.Install: completes the scene LevelScene builds.</summary>
    public static void Install() =>
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => { if (scene.name == "Empty") Complete(); };

    static void Complete()
    {
        foreach (var movable in UnityEngine.Object.FindObjectsOfType<MovableBrick>())
        {
            var brick = movable.GetComponent<Brick>();
            if (brick.BrickAnimator is MovableBrickAnimator) continue;
            var animator = brick.BrickAnimator.gameObject.AddComponent<MovableBrickAnimator>();
            Reflect.Set(brick, "_brickAnimator", animator);
        }

        var bricks = ((Welvalin.Shared.Scripts.PrefabFactory.BrickPrefab[])Reflect.Get(UnityEngine.Object.FindObjectOfType<Welvalin.Shared.Scripts.PrefabFactory>(), "_bricks")).Select(p => p.Prefab);
        foreach (var animator in bricks.Concat(UnityEngine.Object.FindObjectsOfType<Brick>().Select(b => b.gameObject)).SelectMany(go => go.GetComponentsInChildren<BrickAnimator>(true)))
            if (((Array)Reflect.Get(animator, "_weights")).Length == 0)
            {
                var weights = Array.CreateInstance(typeof(BrickAnimator).GetNestedType("Weight", BindingFlags.NonPublic), 1);
                var weight = Activator.CreateInstance(weights.GetType().GetElementType());
                weight.GetType().GetField("TriggerName").SetValue(weight, "Idle1");
                weight.GetType().GetField("Value").SetValue(weight, 1);
                weights.SetValue(weight, 0);
                Reflect.Set(animator, "_weights", weights);
            }

        var sprites = MonoSingleton<SpriteManager>.Instance;
        Fill(sprites, "_spellSprites", "SpellCategory", typeof(SpellCategory), item => item.GetType().GetField("Sprite").SetValue(item, Activator.CreateInstance(typeof(Sprite), true)));
        Fill(sprites, "_resourceTypeSprites", "ResourceType", typeof(ResourceType), item => item.GetType().GetField("Sprite").SetValue(item, Activator.CreateInstance(typeof(Sprite), true)));
        Fill(UnityEngine.Object.FindObjectOfType<InfoCardController>().GetComponentInChildren<BrickInfoController>(true), "_bricksInfo", "_brickName", typeof(Welvalin.Bricks.Enums.BrickName), item => { });

        var slow = UnityEngine.Object.FindObjectOfType<Welvalin.BuffsDebuffs.Spells.SlowTimeBuff>();
        ((Transform)Reflect.Get(slow, "_bottomBorderTransform")).position = new Vector3(0, 0, -3);
        ((Transform)Reflect.Get(slow, "_topBorderTransform")).position = new Vector3(0, 0, 5);
        var prefabs = new GameObject("SpellPrefabs");
        prefabs.SetActive(false);
        var comet = new GameObject("Bombing");
        comet.transform.SetParent(prefabs.transform, false);
        var bomb = new GameObject("Bomb");
        bomb.transform.SetParent(comet.transform, false);
        bomb.transform.localPosition = new Vector3(0, 5, 0);
        var falling = bomb.AddComponent<Welvalin.BuffsDebuffs.Spells.Bomb>();
        foreach (var (name, value) in new[] { ("_gravityFrom", 0.25f), ("_gravityTo", 0.25f), ("_damageMultiplier", 1f) })
            Reflect.Set(falling, name, value);
        Reflect.Set(UnityEngine.Object.FindObjectOfType<Welvalin.BuffsDebuffs.Spells.BombingBuff>(), "_bombingPrefab", comet);

        var panel = UnityEngine.Object.FindObjectOfType<global::Shared.Scripts.Panels.PanelsManager>().GetComponentsInChildren<Welvalin.BuySpellPanel.BuySpellPanel>(true).First();
        if (((Array)Reflect.Get(panel, "_buySpellButtons")).Length == 0)
        {
            var button = new GameObject("BuySpellButton", typeof(RectTransform));
            button.transform.SetParent(panel.transform, false);
            Reflect.Set(panel, "_buySpellButtons", new[] { button.AddComponent<Welvalin.BuySpellPanel.BuySpellButton>() });
        }
        foreach (var simple in panel.transform.parent.GetComponentsInChildren<Welvalin.Map.CookingSlots.UI.AdvButtonSimple>(true))
            if (Reflect.Get(Reflect.Get(simple, "_advButtonContent"), "_watchAndGetRewardButton") == null)
                ((Welvalin.Map.CookingSlots.UI.AdvButtonContent)Reflect.Get(simple, "_advButtonContent")).Setup(
                    simple.gameObject.AddComponent<UnityEngine.UI.Button>(), simple.gameObject.AddComponent<TMPro.TextMeshProUGUI>());
    }

    /// <summary>A serialized array holding one entry for each value of an enum, as the inspector would list them.</summary>
    static void Fill(object target, string field, string key, Type keyType, Action<object> extra)
    {
        var f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic);
        if (f.GetValue(target) is Array given && given.Length > 0) return;
        var type = f.FieldType.GetElementType();
        var keys = Enum.GetValues(keyType);
        var array = Array.CreateInstance(type, keys.Length);
        for (var i = 0; i < keys.Length; i++)
        {
            var item = Activator.CreateInstance(type, true);
            type.GetField(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(item, keys.GetValue(i));
            extra(item);
            array.SetValue(item, i);
        }
        f.SetValue(target, array);
    }
}

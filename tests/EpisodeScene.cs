// Plays the engine's part for the episode scenes ("Episode{N}" and "EpisodeGui") in the map tests: creates the
// scenes' root objects and the prefabs the EpisodeConfig holds, with the game's own components and the serialized
// values a scene file would hold (house ids, building aliases, panel types, portal states), and wires the
// references (the object of that type in the same scene or prefab, else a child made as a prefab would hold it).
// No game rule lives here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Welvalin.FlyingResources;
using Welvalin.Map.CookingSlots.Controllers;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Map.CookingSlots.UI.Modals;
using Welvalin.Map.Houses.Enums;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models.Portal;
using Welvalin.Map.InteractionObjects.UI;
using Welvalin.Map.InteractionObjects.UI.Worlds;
using Welvalin.Map.ScriptableObjects;
using Welvalin.Quests.Behaviour;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Map.Scripts.Views;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Panels.Rewards;
using Welvalin.UI;
using Welvalin.UI.CleanLevelModal;
using Welvalin.UI.GetShopItemPanel;
using Welvalin.UI.ResourceInfoPopup;
using Welvalin.UI.ResourcePanel;
using Welvalin.UI.Shop;
using Welvalin.UI.StartLevelPopUp;
using Shared.Scripts.Panels;
using Object = UnityEngine.Object;
using static Reflect;

/// <summary>
/// Builds, for the map tests, the objects that loading an episode scene would bring. Install hooks
/// scene loading, and each load of an "Episode{N}" scene runs BuildGui and then BuildEpisode. Each
/// of those makes a fresh inactive root, fills serialized fields through reflection, wires the rest
/// and only then activates the root. The public builders (ResourceItems, Shop, FlyingResources,
/// Entries, AdvContent) can also be called on their own.
/// </summary>
public static class EpisodeScene
{
    /// <summary>
    /// Pairs each modal component type with the ModalPanelType it is registered under. BuildGui
    /// makes one inactive object per entry and writes the value into its _modalPanelType, and
    /// Panel&lt;T&gt; looks the type up here. A modal missing from this table is therefore never
    /// built, and Panel&lt;T&gt; throws KeyNotFoundException for it.
    /// </summary>
    static readonly Dictionary<Type, ModalPanelType> Modals = new Dictionary<Type, ModalPanelType>
    {
        {typeof(StartLevelModal), ModalPanelType.StartLevelModal},
        {typeof(NoEnergyToStartModal), ModalPanelType.NoEnergyToStartModal},
        {typeof(CleanLevelModal), ModalPanelType.CleanLevelPanel},
        {typeof(RepairInteractionObjectModal), ModalPanelType.RepairInteractionObject},
        {typeof(NotEnoughResourcesModal), ModalPanelType.NotEnoughResourcesModal},
        {typeof(NotEnoughConsumableModal), ModalPanelType.NotEnoughConsumableModal},
        {typeof(MarketPlaceObjectModal), ModalPanelType.MarketPlaceInteractionObject},
        {typeof(BuyFireBuffModal), ModalPanelType.BuyFireBuff},
        {typeof(WorldsModal), ModalPanelType.Worlds},
        {typeof(ChestPopup), ModalPanelType.Chest},
        {typeof(ShopPanel), ModalPanelType.Shop},
        {typeof(UpgradeHouseModal), ModalPanelType.UpgradeHouseModal},
        {typeof(TooDifficultPopup), ModalPanelType.TooDifficultModal},
        {typeof(Welvalin.UI.Facebook.FacebookConnectModal), ModalPanelType.FacebookConnectModal},
    };

    /// <summary>The panels' open and close clips end: the animation events the engine would send.</summary>
    public static void Animate()
    {
        // Settles every panel that is mid-animation at once: an opening panel gets OnOpened and a
        // closing one gets OnClosed, the calls the end events of their clips would make. A panel
        // in neither state is left as it is. Call this after opening or closing a panel to finish
        // the transition without playing the clip.
        foreach (var panel in Object.FindObjectsOfType<PanelBase>())
        {
            // Because of the else, a panel that reports both states gets only OnOpened.
            if (panel.IsOpening) panel.OnOpened();
            else if (panel.IsClosing) panel.OnClosed();
        }
    }

    /// <summary>
    /// Searched anew on each read, so it reflects the episode currently loaded; FindObjectOfType
    /// gives null when no episode scene is loaded.
    /// </summary>
    public static EpisodeSceneController Controller => Object.FindObjectOfType<EpisodeSceneController>();

    public static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    /// <summary>
    /// Goes from the panel's type to its ModalPanelType through Modals and asks PanelsManager,
    /// which BuildGui adds, for that panel; the cast throws if the registered panel is of another
    /// type.
    /// </summary>
    public static T Panel<T>() where T : ModalPanel => (T)PanelsManager.Instance.GetPanel(Modals[typeof(T)]);

    /// <summary>Plays the scene loader for the episode scenes from now on (call after the game has started).</summary>
    public static void Install() => UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) =>
    {
        // Only episode scenes proper are built. "EpisodeGui" is excluded, so the GUI scene's own
        // load does nothing, and the rest of the name must parse as an int, as in "Episode3".
        if (scene.name.StartsWith("Episode") && scene.name != "EpisodeGui")
        {
            // The GUI comes first, then the episode; both are rebuilt on every episode load.
            BuildGui();
            // "Episode3".Substring(7) is "3", so episode 3 is built.
            BuildEpisode(int.Parse(scene.name.Substring("Episode".Length)));
        }
    };

    /// <summary>
    /// Builds one episode's world under an inactive root: the EpisodeConfig with its prefabs, the
    /// scene's controllers and camera, one level object per house shown, one object per interaction
    /// building of the episode, and the portal with its states. It then wires references and
    /// activates the root. Everything is read from Game.MapManager, which must already hold the
    /// houses and buildings.
    /// </summary>
    static void BuildEpisode(int episodeId)
    {
        var root = new GameObject("Episode" + episodeId);
        // With the root inactive, Awake and OnEnable of every component added below are deferred
        // until SetActive(true) at the end, so they first run with all fields already set.
        root.SetActive(false);
        var config = ScriptableObject.CreateInstance<EpisodeConfig>();
        // One entry per EpisodeLevelBrickType, each with its own freshly made "Bricks" prefab
        // carrying a BrickHouseView.
        config.BrickLevelPrefabs = ((EpisodeLevelBrickType[])Enum.GetValues(typeof(EpisodeLevelBrickType)))
            .Select(t => new BrickLevelPrefab {EpisodeLevelBrickType = t, Prefab = Prefab<BrickHouseView>("Bricks").transform}).ToArray();
        // One entry per HouseLevelPrefabType: CleaningUp gets a "Cleaning" prefab with a
        // CleaningHouseView, and every other type gets a HouseView prefab named "House" plus the
        // type's name.
        config.HouseLevelPrefabs = ((HouseLevelPrefabType[])Enum.GetValues(typeof(HouseLevelPrefabType)))
            .Select(t => new HouseLevelPrefab {HouseLevelPrefabType = t,
                Prefab = (t == HouseLevelPrefabType.CleaningUp ? Prefab<CleaningHouseView>("Cleaning") : Prefab<HouseView>("House" + t)).transform}).ToArray();
        // Only the Upgrade animation is given a prefab.
        config.HouseAnimationPrefabs = new[] {new HouseAnimations {HouseAnimationType = HouseAnimationType.Upgrade, Prefab = Engine.NewPrefab("Upgrade").transform}};
        config.RepairInfoIcon = Prefab<RepairInfoIcon>("RepairInfoIcon");
        config.GeneratedResourcesIcon = Prefab<GeneratedResourcesIcon>("GeneratedResourcesIcon");
        config.MarketPlaceExchangeTimeIcon = Prefab<MarketPlaceExchangeTimeIcon>("MarketPlaceExchangeTimeIcon");
        // Prefab<T> has already wired the exchange-time icon before this Idle child exists. The
        // child, with its CanvasGroup, is therefore parented under the icon and set into _idle
        // explicitly.
        var idle = Engine.NewPrefab("Idle");
        idle.AddComponent<CanvasGroup>();
        idle.transform.SetParent(config.MarketPlaceExchangeTimeIcon.transform, false);
        Set(config.MarketPlaceExchangeTimeIcon, "_idle", idle);

        // The episode's resource bar with its four items.
        ResourceItems(Add<ResourceController>("ResourceController", root));
        // The MainCamera tag is what Camera.main looks up.
        Add<ScrollableCamera>("MainCamera", root).gameObject.AddComponent<Camera>().tag = "MainCamera";
        Add<Lean.Touch.LeanTouch>("LeanTouch", root);
        Add<EnergyRecoveryController>("EnergyRecovery", root);
        Add<RewardsController>("RewardsController", root);
        var episode = Add<EpisodeSceneController>("EpisodeSceneController", root);
        Set(episode, "_episodeId", episodeId);
        Set(episode, "_episodeConfig", config);
        // One consumable icon prefab, shared by every LevelView made below.
        var consumableIcon = Prefab<HouseConsumableIcon>("HouseConsumableIcon").gameObject;
        // The canvas is tagged and also set on the controller directly, so it can be reached
        // either way.
        var canvas = Add<Canvas>("WorldSpaceCanvas", root);
        canvas.gameObject.tag = "EpisodeWorldSpaceCanvas";
        Set(episode, "_worldSpaceCanvas", canvas);
        // A deferred query, run again at each use: in the house filter below for every house, in
        // the building loop, and for the portal's blocker.
        var buildings = Game.MapManager.InteractionObjects.Where(o => o.Settings.EpisodeId == episodeId);
        // the episode's houses, and those seen beyond its buildings that block them (house 5 beyond episode 1's bridge)
        foreach (var house in Game.MapManager.Houses.Values.Where(h => h.Settings.EpisodeId == episodeId || buildings.Any(b => b.Settings.Alias == h.Settings.BlockerAlias)))
        {
            // Each level object sits at x = 2 × house id, so house 3 is at (6, 0, 10) and no two
            // houses share a position.
            var go = new GameObject("Level" + house.Settings.Id);
            go.transform.SetParent(root.transform, false);
            go.transform.position = new Vector3(2 * house.Settings.Id, 0, 10);
            // Gives the level object a collider on the MapLevel layer, as a level on the map
            // carries.
            go.AddComponent<BoxCollider>();
            go.layer = LayerMask.NameToLayer("MapLevel");
            Set(go.AddComponent<LevelView>(), "_houseConsumableIconPrefab", consumableIcon);
            // Reuses a LevelController already present after LevelView is added, else adds one, so
            // the object ends up with a single controller holding the house id.
            Set(go.GetComponent<LevelController>() ?? go.AddComponent<LevelController>(), "_id", house.Settings.Id);
            // The child an animated level holds: an Animator with the LevelAnimationController
            // beside it.
            var animation = new GameObject("Animation");
            animation.transform.SetParent(go.transform, false);
            animation.AddComponent<Animator>();
            animation.AddComponent<LevelAnimationController>();
        }

        foreach (var building in buildings)
        {
            // Chooses the controller by building type; any type not listed here gets
            // LevelBlockerController.
            var type = building.Settings.BuildingType == InteractionObjectType.Farm ? typeof(FarmController)
                : building.Settings.BuildingType == InteractionObjectType.MarketPlace ? typeof(MarketPlaceController)
                : building.Settings.BuildingType == InteractionObjectType.EpisodeBlocker ? typeof(EpisodeBlockerController)
                : building.Settings.BuildingType == InteractionObjectType.Decoration ? typeof(DecorationObjectController)
                : building.Settings.BuildingType == InteractionObjectType.Obelisk ? typeof(ObeliskController)
                : typeof(LevelBlockerController);
            // The object is named by the alias, and its controller is given the same alias.
            var go = new GameObject(building.Settings.Alias.ToString());
            go.transform.SetParent(root.transform, false);
            ((InteractionObjectBaseController)go.AddComponent(type)).Alias = building.Settings.Alias;
        }

        // The portal's states: state 1 waits for the episode's last house to be cleaned. State 2
        // is made only when the episode has an EpisodeBlocker building, and waits for that
        // building to work. Last() throws InvalidOperationException for an episode with no houses.
        var portal = Add<PortalController>("Portal", root);
        var model = portal.gameObject.AddComponent<PortalModel>();
        var lastHouse = Game.MapManager.GetHouseModelsByEpisode(episodeId).Last().Settings.Id;
        var blocker = buildings.FirstOrDefault(b => b.Settings.BuildingType == InteractionObjectType.EpisodeBlocker);
        // For an episode with a blocker the state ids are {1, 2}; without one, only {1}.
        model.StateItems = new[] {PortalState(1, PortalStateConditionType.LevelCleaned, "_levelCleanedCondition", "_levelId", lastHouse)}
            .Concat(blocker == null ? new PortalStateItem[0] : new[] {PortalState(2, PortalStateConditionType.InteractionBuildingWorking,
                "_interactoinBuildingWorkingCondition", "_objectAlias", blocker.Settings.Alias)}).ToArray();
        // Wiring runs only once every object of the episode exists, so references can find them;
        // activation comes last.
        Wire(root, true);
        root.SetActive(true);
    }

    /// <summary>
    /// Sets one value inside the item's condition object, found by field name. For example,
    /// PortalState(1, LevelCleaned, "_levelCleanedCondition", "_levelId", 7) makes item 1 whose
    /// _levelCleanedCondition._levelId is 7.
    /// </summary>
    static PortalStateItem PortalState(int id, PortalStateConditionType type, string conditionField, string valueField, object value)
    {
        var item = new PortalStateItem {Id = id, ConditionType = type};
        Set(Get(item, conditionField), valueField, value);
        return item;
    }

    /// <summary>
    /// Builds the episode GUI under an inactive root: one panel per Modals entry plus two popups,
    /// and the parts and templates the panels' fields expect. It also fills the SpriteManager's
    /// sprite tables and adds the quest popup, the managers and the UI camera. It then wires the
    /// root, gives every video button its content and activates the root.
    /// </summary>
    static void BuildGui()
    {
        var root = new GameObject("EpisodeGui");
        root.SetActive(false);
        // Each modal starts inactive, with an Animator, and knows its ModalPanelType.
        foreach (var modal in Modals)
        {
            var panel = Add(modal.Key, modal.Key.Name, root);
            panel.gameObject.AddComponent<Animator>();
            panel.gameObject.SetActive(false);
            Set(panel, "_modalPanelType", modal.Value);
        }

        // The shop panel gets its tabs and its resource bar.
        Shop(Panel(root, typeof(ShopPanel)));
        // One world entry inside the worlds modal for each of episodes 1 to 4.
        foreach (var episodeId in new[] {1, 2, 3, 4})
            Set(Add<WorldsModalItem>("World" + episodeId, Panel(root, typeof(WorldsModal)).gameObject), "_episodeId", episodeId);

        // The same setup as the modals, with a PopUpPanelType in _popUpPanelType.
        foreach (var popup in new[] {(typeof(DummyPopUpPanel), PopUpPanelType.DummyPopUpPanel), (typeof(EnergyPopupPanel), PopUpPanelType.EnergyInfo)})
        {
            var panel = Add(popup.Item1, popup.Item1.Name, root);
            panel.gameObject.AddComponent<Animator>();
            panel.gameObject.SetActive(false);
            Set(panel, "_popUpPanelType", popup.Item2);
        }

        var dummy = Panel(root, typeof(DummyPopUpPanel));
        // The container type is nested in DummyPopUpPanel, so the array is made by reflection,
        // with room for two.
        var containers = Array.CreateInstance(typeof(DummyPopUpPanel).GetNestedType("DummyPopupPanelContainer"), 2);
        for (var i = 0; i < 2; i++)
        {
            var container = Activator.CreateInstance(containers.GetType().GetElementType());
            // i = 0 gives the style whose value is 1 and i = 1 the one with value 2. Each
            // container thus holds one style, a child named after it, and a text under that child.
            var style = (DummyPopupPanelStyle)(i + 1);
            var box = Add<RectTransform>(style.ToString(), dummy.gameObject);
            // GetField without binding flags finds only public fields, so Style, RectTransform and
            // Text must be public on the container.
            foreach (var (name, value) in new (string, object)[] {("Style", style), ("RectTransform", box), ("Text", Add<TMPro.TextMeshProUGUI>("Text", box.gameObject))})
                container.GetType().GetField(name).SetValue(container, value);
            containers.SetValue(container, i);
        }
        Set(dummy, "_containers", containers);

        // The templates the repair and marketplace modals hold. Each is its own prefab with a
        // RectTransform and its component, wired on its own. Only _priceItemPrefab goes to
        // RepairInteractionObjectModal; the other three go to MarketPlaceObjectModal.
        foreach (var template in new[] {("_priceItemPrefab", typeof(InteractionObjectPriceItem)), ("_upgradeTabPriceItemTemplate", typeof(InteractionObjectPriceItem)),
                     ("_exchangeTabPositionTemplate", typeof(MarketPlacePositionItem)), ("_advButtonTemplate", typeof(AdvButton))})
        {
            var prefab = Engine.NewPrefab(template.Item1);
            prefab.AddComponent<RectTransform>();
            prefab.AddComponent(template.Item2);
            Wire(prefab, true, true);
            Set(Panel(root, template.Item1 == "_priceItemPrefab" ? typeof(RepairInteractionObjectModal) : typeof(MarketPlaceObjectModal)), template.Item1, prefab);
        }

        var fireBuff = Panel(root, typeof(BuyFireBuffModal));
        // Each of these BuyFireBuffModal fields holds an array, and each gets a one-element array
        // with a new child's component.
        foreach (var slot in new[] {("_priceWithCoin", typeof(TMPro.TextMeshProUGUI)), ("_spellCountText", typeof(TMPro.TextMeshProUGUI)),
                     ("_shopItem", typeof(ShopItem)), ("_buyBallsWithCoinsContainer", typeof(Transform)), ("_buyBallsWithCoins", typeof(Button))})
        {
            var slots = Array.CreateInstance(slot.Item2, 1);
            var go = new GameObject(slot.Item1);
            go.transform.SetParent(fireBuff.transform, false);
            // A GameObject already has its Transform and cannot take a second one, so the
            // Transform slot takes the child's own.
            slots.SetValue(slot.Item2 == typeof(Transform) ? go.transform : go.AddComponent(slot.Item2), 0);
            Set(fireBuff, slot.Item1, slots);
        }

        // The take-shop-item panel. Its Root starts inactive and holds one rewarded chest per
        // ChestType above zero, each with a ChestAnimatorController of the same type.
        var take = Add<TakeShopItemPanel>("TakeShopItemPanel", root);
        var takeRoot = new GameObject("Root");
        takeRoot.transform.SetParent(take.transform, false);
        takeRoot.SetActive(false);
        Set(take, "_root", takeRoot);
        Set(take, "_advButton", Add<AdvButtonSimple>("_advButton", take.gameObject));
        // The t > 0 filter leaves out the zero value and any negative one.
        Set(take, "_chests", ((Welvalin.UI.Shop.Enums.ChestType[])Enum.GetValues(typeof(Welvalin.UI.Shop.Enums.ChestType))).Where(t => t > 0).Select(type =>
        {
            var chest = Add<UiRewardedChest>("Chest" + type, takeRoot);
            chest.gameObject.AddComponent<RectTransform>();
            chest.ChestType = type;
            return Set(chest.gameObject.AddComponent<ChestAnimatorController>(), "_chestType", type).GetComponent<UiRewardedChest>();
        }).ToList());
        // The chest popup and the take panel each get their own templates. Template n holds n
        // contents, so Template3 gets Content30, Content31 and Content32, set into
        // _shopItemContents3.
        foreach (var owner in new[] {Panel(root, typeof(ChestPopup)), take})
        {
            var templates = new ResourcesRewardTemplates();
            for (var n = 1; n <= 5; n++)
            {
                var group = new GameObject("Template" + n);
                group.transform.SetParent(owner.transform, false);
                Set(templates, "_shopItemContents" + n, Enumerable.Range(0, n).Select(i => Add<RectTransform>("Content" + n + i, group).gameObject.AddComponent<ShopItemContent>()).ToArray());
            }
            Set(owner, "_resourcesRewardTemplates", templates);
        }

        // Sprite tables on the SpriteManager singleton: one entry per resource type, chest type
        // and consumable, and one per listed name.
        var sprites = MonoSingleton<SpriteManager>.Instance;
        Entries(sprites, "_resourceTypeSprites", "ResourceType", Enum.GetValues(typeof(ResourceType)));
        Entries(sprites, "_chestSprites", "Type", Enum.GetValues(typeof(Welvalin.UI.Shop.Enums.ChestType)));
        Entries(sprites, "_consumableOutlinedSprites", "Consumable", Enum.GetValues(typeof(InteractionObjectConsumable)));

        Entries(sprites, "_questSprites", "SpriteName", new[] {"Daily"});
        Entries(sprites, "_namedSprites", "Name", new[] {"Coins", "Elixir", "Wood", "Crystal", "Coin"});
        // The quest popup: a container for its items, and a QuestItem prefab whose reward has a
        // first image and a second-reward object.
        var quests = Add<QuestPopUpPanel>("QuestPopUpPanel", root);
        Set(quests, "_questItemsContainer", Add<VerticalLayoutGroup>("Items", quests.gameObject).transform);
        var questItem = Engine.NewPrefab("QuestItem");
        questItem.AddComponent<RectTransform>();
        questItem.AddComponent<LayoutElement>();
        var reward = Add<QuestReward>("Reward", questItem);
        Set(reward, "_firstImage", Add<RectTransform>("FirstImage", reward.gameObject).gameObject.AddComponent<Image>());
        Set(reward, "_secondReward", Add<RectTransform>("SecondReward", reward.gameObject).gameObject);
        Set(quests, "_questItemPrefab", questItem.AddComponent<QuestItem>());
        Wire(questItem, true, true);
        // The first video button found under the quest item prefab after its wiring gets its
        // content here.
        AdvContent(questItem.GetComponentInChildren<AdvButtonSimple>(true));

        Add<PanelsManager>("PanelsManager", root);
        Add<EnergyRecoverySlotView>("EnergyRecoverySlotView", root);
        Add<ChestIcon>("ChestIcon", root);
        FlyingResources(Add<FlyingResourcesManager>("FlyingResourcesManager", root));
        // Tagged UICamera so it can be found by tag.
        Add<Camera>("UICamera", root).tag = "UICamera";
        // Content for every video button under the root, inactive ones included, is set up after
        // wiring.
        Wire(root, true);
        foreach (var adv in root.GetComponentsInChildren<AdvButtonSimple>(true)) AdvContent(adv);
        root.SetActive(true);
    }

    /// <summary>A resource bar's four items: the count, icon and button of each resource the player holds.</summary>
    public static void ResourceItems(Component bar) => Set(bar, "_items", new[] {ResourceType.Elixir, ResourceType.Wood, ResourceType.Crystal, ResourceType.Coin}.Select(type =>
    {
        // Four items in the order Elixir, Wood, Crystal, Coin. Each is one child named for its
        // resource that carries the text, animator and button, and whose own transform is the
        // icon.
        var go = new GameObject(type.ToString());
        go.transform.SetParent(bar.transform, false);
        return new ResourceControllerItem {ResourceType = type, Text = go.AddComponent<TMPro.TextMeshProUGUI>(), IconTransform = go.transform,
            Animator = go.AddComponent<Animator>(), Button = go.AddComponent<Button>()};
    }).ToArray());

    /// <summary>The shop as a scene holds it: its four tabs, one for each content, and its own resource bar.</summary>
    public static void Shop(Component shop)
    {
        // Four tabs, each a ShopTab child set into the field of the same name.
        foreach (var tab in new[] {"_resourcesButton", "_coinsButton", "_chestsButton", "_spellsButton"})
            Set(shop, tab, Add<ShopTab>(tab, shop.gameObject));
        // The shop's own resource controller is a child set into _resourceController, then given
        // the same four items as the episode bar.
        ResourceItems(Set(shop, "_resourceController", Add<ShopResourceController>("ShopResourceController", shop.gameObject)).GetComponentInChildren<ShopResourceController>(true));
    }

    /// <summary>The flight settings the scene gives FlyingResourcesManager: one blank flight for each resource type.</summary>
    public static void FlyingResources(FlyingResourcesManager flying)
    {
        // One flight entry per ResourceType value, in the enum's order, so the array's length is
        // the number of values.
        var flyingParams = Array.CreateInstance(typeof(FlyingResourcesManager).GetNestedType("FlyingResourcesParams", All), Enum.GetValues(typeof(ResourceType)).Length);
        for (var i = 0; i < flyingParams.Length; i++)
        {
            // Makes an instance of a nested type of FlyingResourcesManager by name and sets each
            // named public field on it.
            object Entry(string type, params (string, object)[] values)
            {
                var entry = Activator.CreateInstance(typeof(FlyingResourcesManager).GetNestedType(type, All));
                foreach (var (name, value) in values) entry.GetType().GetField(name).SetValue(entry, value);
                return entry;
            }
            // A one-element array whose element type is the item's runtime type.
            Array One(object item) { var array = Array.CreateInstance(item.GetType(), 1); array.SetValue(item, 0); return array; }
            // A single group of one element, with both times at 0.2 and an empty curve. It sits
            // inside a container whose MaxValue is int.MaxValue, with one element of size 50.
            var group = Entry("ResourceSpownParametersContainer", ("Count", 1), ("FirstTime", 0.2f), ("SecondTime", 0.2f), ("SpeedCurve", new AnimationCurve()));
            var container = Entry("ResourceContainer", ("MaxValue", int.MaxValue), ("ElementsCount", 1), ("MinSize", 50), ("MaxSize", 50), ("Groups", One(group)));
            flyingParams.SetValue(Entry("FlyingResourcesParams", ("ResourceType", Enum.GetValues(typeof(ResourceType)).GetValue(i)), ("ResourceContainer", One(container))), i);
        }
        Set(flying, "_flyingResourcesParams", flyingParams);
        // The prefab each flying resource is made from, wired on its own.
        var flyingPrefab = Engine.NewPrefab("FlyingResource");
        flyingPrefab.AddComponent<RectTransform>();
        Set(flying, "_flyingResourcePrefab", flyingPrefab.AddComponent<FlyingResource>());
        Wire(flyingPrefab, true, true);
    }

    /// <summary>A serialized table the scene gives: one entry for each key, each of its sprites a blank one.</summary>
    public static void Entries(object target, string field, string key, Array keys)
    {
        // The field must be an array; its element type is the entry type, made below once per key.
        var type = FindField(target.GetType(), field).FieldType.GetElementType();
        var entries = Array.CreateInstance(type, keys.Length);
        for (var i = 0; i < keys.Length; i++)
        {
            // The true argument lets a non-public parameterless constructor be used.
            var entry = Activator.CreateInstance(type, true);
            FindField(type, key).SetValue(entry, keys.GetValue(i));
            // Each public Sprite field of the entry is loaded from Resources by the key's text;
            // ResourceType.Wood loads "Wood". Resources.Load gives null when nothing is found.
            foreach (var sprite in type.GetFields().Where(f => f.FieldType == typeof(Sprite)))
                sprite.SetValue(entry, Resources.Load<Sprite>(keys.GetValue(i).ToString()));
            entries.SetValue(entry, i);
        }
        Set(target, field, entries);
    }

    /// <summary>A video button's content as its prefab holds it: its own button and text.</summary>
    public static void AdvContent(AdvButtonSimple adv) =>
        ((AdvButtonContent)Get(adv, "_advButtonContent")).Setup(Add<Button>("Watch", adv.gameObject), Add<TMPro.TextMeshProUGUI>("Text", adv.gameObject));

    /// <summary>
    /// Returns the first component of the type under the root, inactive ones included; First throws
    /// InvalidOperationException if there is none.
    /// </summary>
    static Component Panel(GameObject root, Type type) => root.GetComponentsInChildren<Component>(true).First(type.IsInstanceOfType);

    /// <summary>
    /// A new prefab with the given name carrying T, wired on its own before it is returned.
    /// </summary>
    static T Prefab<T>(string name) where T : Component
    {
        var go = Engine.NewPrefab(name);
        var component = go.AddComponent<T>();
        Wire(go, true, true);
        return component;
    }

    static T Add<T>(string name, GameObject parent) where T : Component => (T)Add(typeof(T), name, parent);

    /// <summary>
    /// SetParent with false keeps the child's local position, so a new child sits at its parent's
    /// origin.
    /// </summary>
    static Component Add(Type type, string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go.AddComponent(type);
    }
}

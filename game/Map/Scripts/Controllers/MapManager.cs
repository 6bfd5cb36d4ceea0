/*
 * Holds the map's runtime state: one HouseModel per configured house keyed by id, the interaction
 * objects built from settings and save data, the market exchange manager and the two chests.
 * Initialize subscribes to level and interactive-object messages, then builds objects, houses and
 * chests in that order, because recalculating house statuses reads the interaction object list.
 * Level wins and losses and building events update house models and save data.
 * RecalculateHouseStatuses then re-evaluates every house against the shared dictionary and list.
 * Other queries allow spells, combos and resource drops only once particular houses have been
 * played.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.Houses.Json;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.Houses.Save;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Save.Controllers;
using Welvalin.Shared.Utils;
using UnityEngine;
using Messages = Welvalin.EventSystem.Messages;

namespace Welvalin.Map.Scripts.Controllers
{
	public class MapManager : AbstractGameManager
	{
		/// <summary>
		/// Created by SettingsController on first access and reused afterwards.
		/// </summary>
		private MapSettingsController _settingsController;
		private readonly Dictionary<int, HouseModel> _houses = new Dictionary<int, HouseModel>();
		private readonly List<InteractionBaseObject> _interactionObjects = new List<InteractionBaseObject>();

		/// <summary>
		/// Not cached: every read goes to SaveManager, so it always returns the map save controller
		/// SaveManager holds at that moment.
		/// </summary>
		public MapSaveController SaveController
		{
			get { return SaveManager.MapSaveController; }
		}

		public MapSettingsController SettingsController
		{
			get { return _settingsController ?? (_settingsController = new MapSettingsController()); }
		}

		/// <summary>
		/// Keyed by HouseData.Id and filled once in InitHouses, so a duplicate id in the settings
		/// makes Dictionary.Add throw there.
		/// </summary>
		public Dictionary<int, HouseModel> Houses
		{
			get
			{
				return _houses;
			}
		}

		/// <summary>
		/// Returned by reference, so a caller that adds or removes entries changes the list that
		/// RecalculateHouseStatuses passes to every house.
		/// </summary>
		public List<InteractionBaseObject> InteractionObjects
		{
			get
			{
				return _interactionObjects;
			}
		}

		public MarketExchangePositionManager MarketExchangePositionManager { get; private set; }
		public AdvChestObject AdvChest { get; private set; }
		public DailyChestObject DailyChest { get; private set; }
		/// <summary>
		/// Tracks balls lost in a row per house and how often each spell was used;
		/// NeedShowSpellHintForLevel reads it.
		/// </summary>
		public readonly SpellHintCounter SpellHintCounterHelper = new SpellHintCounter();

		/// <summary>
		/// Checks in order: no hint while no spell is unlocked; a hint whenever the counter reports
		/// enough balls lost in a row; otherwise a tutorial wall-spell hint limited by the
		/// TutorialSpellHint preference.
		/// </summary>
		public bool NeedShowSpellHintForLevel(int houseId)
		{
			if (!IsAnySpellUnlocked())
			{
				return false;
			}
			
			if (SpellHintCounterHelper.NeedShowSpellHintForLevel(houseId))
			{
				return true;
			}

			// TutorialSpellHint counts tutorial hints already given; after two, only the
			// loss-streak rule above can return true.
			if (PlayerPrefs.HasKey("TutorialSpellHint") && PlayerPrefs.GetInt("TutorialSpellHint") >= 2)
			{
				return false;
			}
			
			// Example: wall unlocked, wall used once, one ball lost on this house, preference
			// absent. The cursor starts at 0, the preference becomes 1 and the call returns true;
			// the next such call stores 2, and a third stops at the check above. Asking writes the
			// preference, so every call that takes this branch uses up one hint.
			if (IsSpellUnlocked(SpellCategory.Wall) && SpellHintCounterHelper.SpellUseCount(SpellCategory.Wall) < 3 && SpellHintCounterHelper.BallsLostonLevel(houseId) > 0)
			{
				int cursor = 0;
				if (PlayerPrefs.HasKey("TutorialSpellHint"))
				{
					cursor = PlayerPrefs.GetInt("TutorialSpellHint");
				}
				
				PlayerPrefs.SetInt("TutorialSpellHint", cursor + 1);
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// The editor scene skips the check; otherwise drops need house 8 to exist and to have been
		/// launched at least once.
		/// </summary>
		public bool CanDropResources()
		{
			if (Game.SceneManager.IsEditorSceneLoaded())
			{
				return true;
			}
			
			HouseModel houseModel = GetHouseById(8);
			return houseModel != null && houseModel.TimesLaunched > 0;
		}
		
		/// <summary>
		/// The editor scene skips the check; otherwise house 1 must exist with Level above zero.
		/// </summary>
		public bool CanShowSpells()
		{
			if (Game.SceneManager.IsEditorSceneLoaded())
			{
				return true;
			}
			
			HouseModel houseModel = GetHouseById(1);
			return houseModel != null && houseModel.Level > 0;
		}

		/// <summary>
		/// Maps a spell to the house id whose completion unlocks it; SlowTime and Earthshake share
		/// 15, and 0 means the spell needs no house.
		/// </summary>
		public int GetSpellUnlockLevelId(SpellCategory spellCategory)
		{
			switch (spellCategory)
			{
				case SpellCategory.Bombing:
					return 10;
				case SpellCategory.Wall:
					return 8;
				case SpellCategory.SlowTime:
				case SpellCategory.Earthshake:
					return 15;

				default:
					return 0;
			}
		}

		public bool IsAnySpellUnlocked()
		{
			return IsSpellUnlocked(SpellCategory.Bombing)
			       || IsSpellUnlocked(SpellCategory.Earthshake)
			       || IsSpellUnlocked(SpellCategory.Wall);
		}

		/// <summary>
		/// An unlock id of 0 returns true at once; otherwise the spell is unlocked when that house
		/// exists with Level above zero, for example Bombing checks house 10.
		/// </summary>
		public bool IsSpellUnlocked(SpellCategory spellCategory)
		{
			int levelId = GetSpellUnlockLevelId(spellCategory);
			if (levelId == 0)
			{
				return true;
			}
			
			HouseModel houseModel = GetHouseById(levelId);
			return houseModel != null && houseModel.Level > 0;
		}

		/// <summary>
		/// Same rule as CanShowSpells: the editor scene, or house 1 with Level above zero.
		/// </summary>
		public bool CanShowCombo()
		{
			if (Game.SceneManager.IsEditorSceneLoaded())
			{
				return true;
			}
			
			HouseModel houseModel = GetHouseById(1);
			return houseModel != null && houseModel.Level > 0;
		}

		/// <summary>
		/// Listeners are added before the model is built. Objects must come before houses because
		/// InitHouses ends with RecalculateHouseStatuses, which reads _interactionObjects.
		/// </summary>
		protected override void Initialize()
		{
			MonoSingleton<MessagingSystem>.Instance.AddListener(Messages.MessageType.InteractiveObjectEnabled,
				HandleInteractiveObjectEnabledMessage, ListenerPriority.MiddleLevel);
			MonoSingleton<MessagingSystem>.Instance.AddListener(Messages.MessageType.InteractiveObjectEnabledWithConsumable,
				HandleInteractiveObjectEnabledWithConsumableMessage, ListenerPriority.MiddleLevel);
			MonoSingleton<MessagingSystem>.Instance.AddListener(Messages.MessageType.LevelComplete,
				HandleLevelCompleteMessage, ListenerPriority.MiddleLevel);
			MonoSingleton<MessagingSystem>.Instance.AddListener(Messages.MessageType.LevelLost, HandleLevelLostMessage,
				ListenerPriority.MiddleLevel);
			MonoSingleton<MessagingSystem>.Instance.AddListener(Messages.MessageType.InteractiveObjectBuilded,
				HandleInteractiveObjectBuildedMessage, ListenerPriority.MiddleLevel);

			InitInteractionObjects();
			InitHouses();
			InitChest();
		}

		/// <summary>
		/// Finds the interaction object named by the message alias and marks it damaged.
		/// </summary>
		private bool HandleInteractiveObjectEnabledMessage(Messages.IMessage msg)
		{
			InteractiveObjectEnabledMessage message = (InteractiveObjectEnabledMessage)msg;
			InteractionBaseObject interactionObject = GetInteractionObjectByAlias(message.ObjectAlias);
			interactionObject.SetDamaged();

			return false;
		}

		/// <summary>
		/// Gives every house listed in LevelIds the message's consumable, then marks the named
		/// object damaged; the consumable is paid out later when one of those levels is won.
		/// </summary>
		private bool HandleInteractiveObjectEnabledWithConsumableMessage(Messages.IMessage msg)
		{
			InteractiveObjectEnabledWithConsumableMessage message =
				(InteractiveObjectEnabledWithConsumableMessage)msg;
			InteractionBaseObject interactionObject = GetInteractionObjectByAlias(message.ObjectAlias);

			int[] levels = message.LevelIds;
			foreach (int level in levels)
			{
				HouseModel houseModel = GetHouseById(level);
				houseModel.SetConsumable(message.InteractionObjectConsumable);
			}
			
			interactionObject.SetDamaged();

			return false;
		}

		/// <summary>
		/// Passes the loss to the lost level's house model; no save data or statuses change here.
		/// </summary>
		private bool HandleLevelLostMessage(Messages.IMessage msg)
		{
			LevelLostMessage message = (LevelLostMessage)msg;
			HouseModel houseModel = GetHouseById(message.LevelId);

			houseModel.OnLevelLost();

			return false;
		}

		/// <summary>
		/// Records the win in map save data and pays out any consumable the house carries. It then
		/// completes the level with the points, recalculates all statuses so following houses can
		/// open, and last adds the points to the player score.
		/// </summary>
		private bool HandleLevelCompleteMessage(Messages.IMessage msg)
		{
			LevelCompleteMessage message = (LevelCompleteMessage)msg;
			HouseModel houseModel = GetHouseById(message.LevelId);
			
			SaveController.MapData.LastPlayedLevelId = houseModel.Settings.Id;
			// A cheat win stores 0 as the session's last won house id instead of the real id.
			SaveController.SessionLastWinHouseId = (message.IsCheat) ? 0 : houseModel.Settings.Id;
			SaveController.MapData.LevelFinishedCount++;

			// Reset to None right after paying, so a house holding a consumable gives one unit
			// once and then holds None.
			if (houseModel.Consumable != InteractionObjectConsumable.None)
			{
				Player.AddRepairConsumable(houseModel.Consumable, 1);
				houseModel.SetConsumable(InteractionObjectConsumable.None);
			}
			
			houseModel.CompleteLevel(message.Points);

			// Cheat wins also call Clean after CompleteLevel and before statuses are recalculated.
			if (message.IsCheat)
			{
				houseModel.Clean();
			} 

			RecalculateHouseStatuses();
			
			Player.AddScore(message.Points);

			return false;
		}

		/// <summary>
		/// Only objects flagged ShouldRecalculateLevelStatusesAfterBuilding trigger a full house
		/// status pass when built.
		/// </summary>
		private bool HandleInteractiveObjectBuildedMessage(Messages.IMessage msg)
		{
			InteractiveObjectBuildedMessage message = (InteractiveObjectBuildedMessage)msg;
			InteractionBaseObject interactionObject = GetInteractionObjectByAlias(message.ObjectAlias);

			if (interactionObject.ShouldRecalculateLevelStatusesAfterBuilding)
			{
				RecalculateHouseStatuses();
			}

			return false;
		}
		
		/// <summary>
		/// Builds one object per settings entry of each kind, all given the
		/// InteractionObjectsSaveData from the map save. List order follows the groups below, farms
		/// first and level blockers last.
		/// </summary>
		private void InitInteractionObjects()
		{
			MapSaveController mapSaveController = SaveManager.MapSaveController;

			MarketExchangePositionManager = new MarketExchangePositionManager(mapSaveController.MapData.MarketExchangePositionManagerSaveData);

			foreach (FarmData farmData in SettingsController.InteractionObjectSettings.Farms)
				_interactionObjects.Add(new FarmObject(farmData, mapSaveController.MapData.InteractionObjectsSaveData));

			foreach (MarketPlaceData marketPlaceData in SettingsController.InteractionObjectSettings.MarketPlaces)
				_interactionObjects.Add(new MarketPlaceObject(marketPlaceData, mapSaveController.MapData.InteractionObjectsSaveData));

			foreach (EpisodeBlockerData episodeBlockerData in SettingsController.InteractionObjectSettings.EpisodeBlockers)
				_interactionObjects.Add(new EpisodeBlockerObject(episodeBlockerData, mapSaveController.MapData.InteractionObjectsSaveData));

			foreach (DecorationObjectData decorationObjectData in SettingsController.InteractionObjectSettings.DecorationObjects)
				_interactionObjects.Add(new DecorationObject(decorationObjectData, mapSaveController.MapData.InteractionObjectsSaveData));

			foreach (ObeliskObjectData obeliskObjectData in SettingsController.InteractionObjectSettings.ObeliskObjects)
				_interactionObjects.Add(new ObeliskObject(obeliskObjectData, mapSaveController.MapData.InteractionObjectsSaveData));

			foreach (LevelBlockerData levelBlockerData in SettingsController.InteractionObjectSettings.LevelBlockerObjects)
				_interactionObjects.Add(new LevelBlockerObject(levelBlockerData, mapSaveController.MapData.InteractionObjectsSaveData));
		}

		/// <summary>
		/// Pairs each house's settings with its save data looked up by id, then computes the
		/// initial statuses.
		/// </summary>
		private void InitHouses()
		{
			foreach (HouseData levelData in SettingsController.HouseSettings)
			{
				HouseSaveData houseSaveData = SaveManager.MapSaveController.GetHouseSaveDataByHouseId(levelData.Id);
				_houses.Add(levelData.Id, new HouseModel(levelData, houseSaveData));
			}

			RecalculateHouseStatuses();
		}
			
		/// <summary>
		/// DailyChest also receives this manager, unlike AdvChest.
		/// </summary>
		private void InitChest()
		{
			AdvChest = new AdvChestObject(SaveManager.MapSaveController.MapData.InteractionObjectsSaveData.AdvChest, SettingsController.InteractionObjectSettings.AdvChest);
			DailyChest = new DailyChestObject(this, SaveManager.MapSaveController.MapData.InteractionObjectsSaveData.DailyChest, SettingsController.InteractionObjectSettings.DailyChest);
		}

		/// <summary>
		/// Returns the first object with that alias, or null when none matches.
		/// </summary>
		public InteractionBaseObject GetInteractionObjectByAlias(InteractionObjectAlias alias)
		{
			return _interactionObjects.FirstOrDefault(o => o.Settings.Alias == alias);
		}

		public List<InteractionBaseObject> GetInteractionObjectsByBuildingType(
			InteractionObjectType buildingType)
		{
			return _interactionObjects.FindAll(o => o.Settings.BuildingType == buildingType);
		}

		/// <summary>
		/// Returns null for ids not in Houses, which is why the methods that allow features check
		/// for null.
		/// </summary>
		public HouseModel GetHouseById(int id)
		{
			HouseModel value;
			return _houses.TryGetValue(id, out value) ? value : null;
		}

		public HouseModel[] GetHouseModelsWithConsumable(InteractionObjectConsumable consumable)
		{
			return Houses.Values.Where(x => x.Consumable == consumable)
				.ToArray();
		}

		public HouseModel[] GetHouseModelsByEpisode(int episodeId)
		{
			return Houses.Values.Where(x => x.Settings.EpisodeId == episodeId)
				.ToArray();
		}

		/// <summary>
		/// Takes the last opened house in Houses enumeration and returns the ids of houses in its
		/// episode whose id is not above its own. For example, last opened house 12 in episode 2
		/// gives the episode 2 ids up to 12; no open house gives an empty list.
		/// </summary>
		public List<int> GetOpenedHouseIds()
		{
			HouseModel lastOpenedHouse = Houses.Values.LastOrDefault(h => h.IsOpened());

			if (lastOpenedHouse == null)
				return new List<int>();
			
			List<int> levelIds = Houses.Values
				.Where(h => h.Settings.Id <= lastOpenedHouse.Settings.Id && h.Settings.EpisodeId == lastOpenedHouse.Settings.EpisodeId)
				.Select(l => l.Settings.Id)
				.ToList();
			
			return levelIds;
		}

		/// <summary>
		/// Returns 0 when no house is opened.
		/// </summary>
		public int GetLastOpenedHouseId()
		{
			HouseModel lastOpenedHouse = Houses.Values.LastOrDefault(h => h.IsOpened());
			return lastOpenedHouse == null ? 0 : lastOpenedHouse.Settings.Id;
		}
		
		/// <summary>
		/// Returns 0 when no house is current.
		/// </summary>
		public int GetCurrentHouseId()
		{
			HouseModel lastOpenedHouse = Houses.Values.LastOrDefault(h => h.IsCurrent());
			return lastOpenedHouse == null ? 0 : lastOpenedHouse.Settings.Id;
		}
		
		/// <summary>
		/// Besides the hide check, an episode is playable when any of its houses is allowed to play
		/// or is being cleaned.
		/// </summary>
		public bool IsPlayableEpisode(int episodeId)
		{
			if (ShouldHideEpisode(episodeId))
			{
				return false;
			}
			
			return Houses.Values.Any(x => (x.IsAllowedToPlay() || x.IsCleaning()) && x.Settings.EpisodeId == episodeId);
		}
		
		public bool IsComingSoonEpisode(int episodeId)
		{
			return ShouldHideEpisode(episodeId);
		}

		private bool ShouldHideEpisode(int episodeId)
		{
			return false;
		}

		/// <summary>
		/// Each house recalculates from the full house dictionary and object list, so one house's
		/// status can depend on other houses and on built objects.
		/// </summary>
		public void RecalculateHouseStatuses()
		{
			foreach (HouseModel houseModel in _houses.Values)
			{
				houseModel.RecalculateStatus(_houses, _interactionObjects);
			}
		}

		/// <summary>
		/// Episode blockers, market places and obelisks are found with FindObjectOfType, and that
		/// one controller is returned only if its alias matches. Level blockers, farms and
		/// decorations search all controllers of their type for the alias. Any other alias gives
		/// null.
		/// </summary>
		public InteractionObjectBaseController FindInteractionObjectBaseControllerByAlias(
			InteractionObjectAlias objectAlias)
		{
			switch (objectAlias)
			{
				case InteractionObjectAlias.EpisodeBlockerEpisode1:
				case InteractionObjectAlias.EpisodeBlockerEpisode2:
				case InteractionObjectAlias.EpisodeBlockerEpisode3:
				case InteractionObjectAlias.EpisodeBlockerEpisode4:
					EpisodeBlockerController episodeBlocker = FindObjectOfType<EpisodeBlockerController>();
					return episodeBlocker.Alias != objectAlias ? null : episodeBlocker;

				case InteractionObjectAlias.LevelBlocker1Episode2:
				case InteractionObjectAlias.LevelBlocker1Episode3:
				case InteractionObjectAlias.LevelBlocker2Episode3:
				case InteractionObjectAlias.LevelBlocker3Episode3:
				case InteractionObjectAlias.LevelBlocker1Episode4:
				case InteractionObjectAlias.LevelBlocker2Episode4:
				case InteractionObjectAlias.LevelBlocker3Episode4:
					return FindObjectsOfType<LevelBlockerController>()
						.FirstOrDefault(f => f.Alias == objectAlias);

				case InteractionObjectAlias.MarketPlaceEpisode1:
				case InteractionObjectAlias.MarketPlaceEpisode2:
				case InteractionObjectAlias.MarketPlaceEpisode3:
				case InteractionObjectAlias.MarketPlaceEpisode4:
					MarketPlaceController marketPlace = FindObjectOfType<MarketPlaceController>();
					return marketPlace.Alias != objectAlias ? null : marketPlace;

				case InteractionObjectAlias.ElixirFarmEpisode1:
				case InteractionObjectAlias.ElixirFarmEpisode2:
				case InteractionObjectAlias.WoodFarmEpisode2:
				case InteractionObjectAlias.ElixirFarmEpisode3:
				case InteractionObjectAlias.WoodFarmEpisode3:
				case InteractionObjectAlias.ElixirFarmEpisode4:
				case InteractionObjectAlias.WoodFarmEpisode4:
					return FindObjectsOfType<FarmController>()
						.FirstOrDefault(f => f.Alias == objectAlias);

				case InteractionObjectAlias.DecorationBuildingEpisode2:
				case InteractionObjectAlias.DecorationBuilding1Episode3:
				case InteractionObjectAlias.DecorationBuilding2Episode3:
				case InteractionObjectAlias.DecorationBuilding1Episode4:
				case InteractionObjectAlias.DecorationBuilding2Episode4:
				case InteractionObjectAlias.DecorationBuilding3Episode4:
					return FindObjectsOfType<DecorationObjectController>()
						.FirstOrDefault(f => f.Alias == objectAlias);
				
				case InteractionObjectAlias.ObeliskEpisode2:
				case InteractionObjectAlias.ObeliskEpisode3:
				case InteractionObjectAlias.ObeliskEpisode4:
					ObeliskController obelisk = FindObjectOfType<ObeliskController>();
					return obelisk.Alias != objectAlias ? null : obelisk;

				default:
					return null;
			}
		}
	}
}

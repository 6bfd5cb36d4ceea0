/*
 * Builds the player's save record by loading it once from the shared save data. On every read it
 * then overwrites the record's fields with live values from the player manager and the dialog,
 * quest and tutorial controllers. PrepareDataForSave reads that property and passes the refreshed
 * record to PlayerSerialization.ToJson. The cached record is kept between reads, so any field not
 * refreshed here keeps the value Load produced. Game.SaveManager.SaveData and the controllers'
 * Instance objects must exist before the property is first read.
 */
using System;
using System.Linq;
using Welvalin.Dialogs;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Quests.Behaviour;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.Controllers
{
	public class PlayerSaveController : AbstractSaveController
	{
		public PlayerSaveController()
		{

		}
		
		/// <summary>
		/// Cached record: null until PlayerData is first read, then reused for the lifetime of this
		/// controller.
		/// </summary>
		private PlayerData _currentPlayerData;

		public PlayerData PlayerData
		{
			get
			{
				// Loading happens only on the first read; later reads reuse the same object and
				// only refresh the fields below.
				if (_currentPlayerData == null)
				{
					_currentPlayerData = Load();
				}

				PlayerManager player = Game.Player;
				
				// Each Key/Value pair becomes one category/count item, so a pair (X, 3) gives
				// Category X and Count 3. Array order follows the enumeration order of the source
				// collection.
				_currentPlayerData.Resources = player.Resources.Select(ball =>
				{
					ResourceCategoryItem item = new ResourceCategoryItem();
					item.Category = ball.Key;
					item.Count = ball.Value;
					return item;
				}).ToArray();

				_currentPlayerData.Balls = player.Balls.Select(ball =>
				{
					BallCategoryItem item = new BallCategoryItem();
					item.Category = ball.Key;
					item.Count = ball.Value;
					return item;
				}).ToArray();

				_currentPlayerData.Spells = player.Spells.Select(ball =>
				{
					SpellCategoryItem item = new SpellCategoryItem();
					item.Category = ball.Key;
					item.Count = ball.Value;
					return item;
				}).ToArray();

				_currentPlayerData.RewardsToTake = player.RewadsItems;
				_currentPlayerData.RepairConsumables = player.RepairConsumables.Select(position =>
				{
					RepairConsumable item = new RepairConsumable();
					item.Consumable = position.Key;
					item.Count = position.Value;
					return item;
				}).ToArray();

				_currentPlayerData.ShowedInfoCards = Game.Player.ShowedInfoCards;
				_currentPlayerData.BoughtOffers = Game.Player.BoughtOffers;

				_currentPlayerData.DialogsJsonData = new JSONObject(DialogsController.Instance.GetDialogsProgressJsonString());
				_currentPlayerData.Energy = player.EnergySave;

				// Active quests are stored as an array of strings. Each string is the quest Id's
				// bytes formatted by BitConverter.ToString as uppercase hex pairs joined by
				// dashes, so bytes {0x0A, 0xFF} give "0A-FF".
				JSONObject questsArrayToSave = new JSONObject(JSONObject.Type.ARRAY);
				foreach (var quest in QuestController.Instance.GetActiveQuests())
				{
					string hex = BitConverter.ToString(quest.Id.ToByteArray());
					{
						questsArrayToSave.list.Add(new JSONObject(JSONObject.Type.STRING) { str = hex });
					}
				}

				_currentPlayerData.ActiveQuestsJsonData = questsArrayToSave;

				// ToBinary packs the DateTime, including its Kind, into one long that
				// DateTime.FromBinary can restore.
				_currentPlayerData.LastRefreshDate = QuestController.Instance.LastUpdateDateTime.ToBinary();
				_currentPlayerData.QuestsJsonData = new JSONObject(QuestController.Instance.QuestsSerializer.GetJsonObjectProgress().ToString());
				_currentPlayerData.TutorialJsonData = TutorialController.Instance.ProgressToJson();
				_currentPlayerData.RepairConsumables = player.RepairConsumables.Select(position =>
				{
					RepairConsumable item = new RepairConsumable();
					item.Consumable = position.Key;
					item.Count = position.Value;
					return item;
				}).ToArray();
				
				_currentPlayerData.IsRatedApp = player.IsRatedApp;
				_currentPlayerData.IsPaying = player.IsPaying;
				_currentPlayerData.TotalScore = player.TotalScore;

				return _currentPlayerData;
			}
		}

		protected override string OldSavePath
		{
			get
			{
				return Application.persistentDataPath + "/Player.json";
			}
		}

		public static PlayerData Load()
		{
			JSONObject data = Game.SaveManager.SaveData.Player;

			// A missing or empty player section yields a fresh default PlayerData instead of being
			// parsed.
			return data == null || data.Count <= 0
				?  new PlayerData()
				: PlayerSerialization.GetPlayerData(data);
		}

		public override JSONObject PrepareDataForSave()
		{
			// Reading the property refreshes the cached record first, so the returned JSON
			// reflects live state at the moment of saving.
			PlayerData myPlayerData = PlayerData;
			return PlayerSerialization.ToJson(myPlayerData);
		}
	}

}

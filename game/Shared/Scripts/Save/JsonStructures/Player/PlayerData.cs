/*
 * Holds the player's persistent inventory and progress and converts it to and from JSONObject. A
 * new PlayerData starts with fixed starting stocks. A loaded one fills every field from a JSON
 * object through the PlayerSerialization readers. PlayerSerialization.ToJson writes the keys those
 * readers expect: enum categories are stored as integers, each collection as a JSON array, and
 * quest, dialog and tutorial data pass through as raw JSON. Serializing also refreshes the energy
 * snapshot from the live game state, and corrects its start time when regeneration would otherwise
 * never begin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.Balls.Enums;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Map.CookingSlots.Save;
using Welvalin.Map.InteractionObjects.Json;
using UnityEngine;

namespace Welvalin.Shared.Scripts.Save.JsonStructures.Player
{
    /// <summary>
    /// One stack of a ball type, serialized as Category (the enum cast to int) and Count.
    /// </summary>
    [Serializable]
    public class BallCategoryItem
    {
        public BallCategory Category;
        public int Count;
    }
    
    [Serializable]
    public class PlayerData
    {
        /// <summary>
        /// Starting elixir and wood for a new player. DefaultElixirCount is also the target the
        /// 1.2.0 migration uses when topping up elixir.
        /// </summary>
        public const int DefaultElixirCount = 200;
        public const int DefaultWoodCount = 100;
        
        public EnergySave Energy = new EnergySave();
        /// <summary>
        /// New players start with 200 elixir, 100 wood and no crystal or coin. The JSON constructor
        /// replaces this array entirely, so these defaults apply only to newly created data.
        /// </summary>
        public ResourceCategoryItem[] Resources = {
            new ResourceCategoryItem
            {
                Category = ResourceType.Elixir,
                Count = DefaultElixirCount
            },
            new ResourceCategoryItem
            {
                Category = ResourceType.Wood,
                Count = DefaultWoodCount
            },
            new ResourceCategoryItem
            {
                Category = ResourceType.Crystal,
                Count = 0
            },
            new ResourceCategoryItem
            {
                Category = ResourceType.Coin,
                Count = 0
            }
        };

        public RewardToTake[] RewardsToTake = {};
        
        /// <summary>
        /// Like Resources, these starting ball and spell stocks are discarded when a save is
        /// loaded, because the JSON constructor assigns Balls and Spells from the save.
        /// </summary>
        public BallCategoryItem[] Balls =
        {
            new BallCategoryItem {Category = BallCategory.Simple, Count = 10},
            new BallCategoryItem {Category = BallCategory.Fire, Count = 0}
        };

        public SpellCategoryItem[] Spells =
        {
            new SpellCategoryItem {Category = SpellCategory.SlowTime, Count = 3},
            new SpellCategoryItem {Category = SpellCategory.Wall, Count = 10},
            new SpellCategoryItem {Category = SpellCategory.Earthshake, Count = 3},
            new SpellCategoryItem {Category = SpellCategory.Bombing, Count = 15}
        };

        /// <summary>
        /// Holds a DateTime packed by ToBinary. It is saved and loaded as a raw long, never as a
        /// formatted date.
        /// </summary>
        public long LastRefreshDate;

        public RepairConsumable[] RepairConsumables = { };

        public string[] ShowedInfoCards = { };

        public bool IsRatedApp = false;
        public bool IsPaying = false;

        public int TotalScore;

        public string[] BoughtOffers = { };

        /// <summary>
        /// Raw JSON subtrees kept opaque here. They stay null unless the loaded save has a non-null
        /// value under the matching key.
        /// </summary>
        public JSONObject DialogsJsonData;
        public JSONObject TutorialJsonData;
        public JSONObject ActiveQuestsJsonData;
        public JSONObject QuestsJsonData;

        public PlayerData()
        {
            // ToBinary encodes both the local time and its DateTimeKind in one long, so the value
            // must be decoded with DateTime.FromBinary rather than read as ticks.
            LastRefreshDate = DateTime.Now.ToBinary();
        }

        /// <summary>
        /// Every collection is replaced by what the save holds. A Resources, Balls or Spells value
        /// stored as JSON null yields an empty array, not the starting defaults above.
        /// </summary>
        public PlayerData(JSONObject data)
        {
            Resources = data.GetResources();
            Balls = data.GetBalls();
            Spells = data.GetSpells();
            RewardsToTake = data.GetRewardsToTake();
            ShowedInfoCards = data.GetShowedInfoCards();
            BoughtOffers = data.GetBoughtOffers();
            RepairConsumables = data.GetRepairConsumables();
            // Restores the ToBinary long exactly as ToJson wrote it.
            LastRefreshDate = data["LastRefreshDate"].i;
            IsRatedApp = data.GetIsAppRated();
            IsPaying = data.GetIsPayingUser();
            // TotalScore is optional, and saves without the key get 0.
            TotalScore = data.HasField(PlayerSerialization.TotalScoreKey) ? (int) data[PlayerSerialization.TotalScoreKey].i : 0;
            Energy = data.GetEnergySave();
            
            // Only non-null subtrees are kept, so a JSON null in the save leaves the field null
            // rather than holding a null JSONObject.
            if (!data["Quests"].IsNull)
            {
                QuestsJsonData = data["Quests"];
            }
            
            if (!data["ActiveQuests"].IsNull)
            {
                ActiveQuestsJsonData = data["ActiveQuests"];
            }

            if (!data["Dialogs"].IsNull)
            {
                DialogsJsonData = data["Dialogs"];
            }
            
            if (!data["Tutorial"].IsNull)
            {
                TutorialJsonData = data["Tutorial"];
            }
        }
    }

    // ReSharper disable once InconsistentNaming
    public static class PlayerSerialization
    {
        /// <summary>
        /// Resources, balls and spells all serialize as a Count and Category pair, so one pair of
        /// keys serves all three.
        /// </summary>
        private const string CountKey = "Count";
        private const string CategoryKey = "Category";
        private const string LevelIdKey = "LevelId";
        private const string RewardsKey = "Rewards";
        private const string ResourceTypeKey = "ResourceType";
        private const string ValueKey = "Value";

        private const string RepairConsumablesField = "RepairConsumables";

        /// <summary>
        /// Saved key names can differ from the field names, for example IsRatedApp is saved as
        /// AppRate. TotalScoreKey is internal because the PlayerData constructor reads it directly.
        /// </summary>
        private const string IsAppRatedKey = "AppRate";
        private const string IsPayingUserKey = "IsPaying";
        internal const string TotalScoreKey = "TotalScore";

        public static JSONObject ToJson(this PlayerData data)
        {
            var payload = new JSONObject();
            var resourcesArray = new JSONObject(JSONObject.Type.ARRAY);

            // Each collection becomes a JSON array in its current order. ShowedInfoCards and
            // BoughtOffers entries are added as plain string elements.
            foreach (var item in data.Resources)
            {
                resourcesArray.Add(item.ToJson());
            }

            payload.AddField("Resources", resourcesArray);

            var rewardsToTakeArray = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var item in data.RewardsToTake)
            {
                rewardsToTakeArray.Add(item.ToJson());
            }

            payload.AddField("RewardsToTake", rewardsToTakeArray);

            var ballsArray = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var item in data.Balls)
            {
                ballsArray.Add(item.ToJson());
            }

            payload.AddField("Balls", ballsArray);

            var spellsArray = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var item in data.Spells)
            {
                spellsArray.Add(item.ToJson());
            }

            payload.AddField("Spells", spellsArray);

            var showedInfoCards = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var card in data.ShowedInfoCards)
            {
                showedInfoCards.Add(card);
            }

            payload.AddField("ShowedInfoCards", showedInfoCards);
            
            var boughtOffers = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var offer in data.BoughtOffers)
            {
                boughtOffers.Add(offer);
            }

            payload.AddField("BoughtOffers", boughtOffers);

            var repairConsumablesJson = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var repairConsumable in data.RepairConsumables)
            {
                repairConsumablesJson.Add(repairConsumable.ToJson());
            }

            payload.AddField(RepairConsumablesField, repairConsumablesJson);

            // Overwrites the passed-in data with the live energy state before writing, so calling
            // ToJson changes data.Energy as a side effect.
            data.Energy = Game.Player.EnergySave;

            // Example: with a maximum of 5 and a snapshot of Count 4 and StartedAt 0, the check
            // below sets StartedAt to the current Unix time, so regeneration of the missing unit
            // is timed from this save.
            var germMaxCount = Game.MapManager.SettingsController.EnergyRecoverySettings.MaxAmount;
            if (data.Energy.StartedAt == 0 && data.Energy.Count < germMaxCount)
            {
                // Will cause a logic error in energy regeneration
                // So, take current time and init energy's regeneration for at least one germ, because
                // it has been sending to a server in an awful state: current = maxAmount - 1, start = 0
                Debug.LogErrorFormat("Logic error. Will produce nothing while offline, current = {0}, max = {1}", data.Energy.Count, germMaxCount);
                data.Energy.StartedAt = Game.CurrentUnixTimestamp();
            }

            payload.AddField("Energy", data.Energy.ToJson());

            payload.AddField("LastRefreshDate", data.LastRefreshDate);

            payload.AddField("Dialogs", data.DialogsJsonData);
            payload.AddField("ActiveQuests", data.ActiveQuestsJsonData);
            payload.AddField("Quests", data.QuestsJsonData);
            payload.AddField("Tutorial", data.TutorialJsonData);

            // The flags and total score are written under their own keys, and the readers default
            // them to false and 0 when the key is absent.
            payload.AddField(IsAppRatedKey, data.IsRatedApp);
            payload.AddField(IsPayingUserKey, data.IsPaying);
            payload.AddField(TotalScoreKey, data.TotalScore);

            return payload;
        }

        /// <summary>
        /// Writes LevelId and a Rewards array. Each entry stores the resource type as its int value
        /// plus the amount, and GetRewardsToTake and GetRewards read the same shape back.
        /// </summary>
        public static JSONObject ToJson(this RewardToTake data)
        {
            var payload = new JSONObject();
            payload.AddField(LevelIdKey, data.LevelId);

            var rewardsArray = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var reward in data.Rewards)
            {
                var rewardJson = new JSONObject();
                rewardJson.AddField(ResourceTypeKey, (int) reward.ResourceType);
                rewardJson.AddField(ValueKey, reward.Value);
                rewardsArray.Add(rewardJson);
            }

            payload.AddField(RewardsKey, rewardsArray);
            return payload;
        }

        /// <summary>
        /// Resource, ball and spell items share this Count and Category layout. They differ only in
        /// which enum the integer Category is cast back to on load.
        /// </summary>
        public static JSONObject ToJson(this ResourceCategoryItem data)
        {
            var payload = new JSONObject();
            payload.AddField(CountKey, data.Count);
            payload.AddField(CategoryKey, (int) data.Category);

            return payload;
        }

        public static JSONObject ToJson(this BallCategoryItem data)
        {
            var payload = new JSONObject();
            payload.AddField(CountKey, data.Count);
            payload.AddField(CategoryKey, (int) data.Category);

            return payload;
        }

        public static JSONObject ToJson(this SpellCategoryItem data)
        {
            var payload = new JSONObject();
            payload.AddField(CountKey, data.Count);
            payload.AddField(CategoryKey, (int) data.Category);

            return payload;
        }

        /// <summary>
        /// Lets loading mirror ToJson as an extension call on the JSON object.
        /// </summary>
        public static PlayerData GetPlayerData(this JSONObject data)
        {
            var json = new PlayerData(data);
            return json;
        }

        public static ResourceCategoryItem[] GetResources(this JSONObject baseData)
        {
            // A JSON null value yields an empty array. Otherwise each element's long values are
            // narrowed to int, and Category is cast back through int to the enum; an integer with
            // no matching member is kept as an unnamed enum value.
            var baseResources = baseData["Resources"];
            if (baseResources.IsNull)
            {
                return new ResourceCategoryItem[0];
            }

            var result = new ResourceCategoryItem[baseResources.Count];
            for (var i = 0; i < baseResources.Count; i++)
            {
                var item = baseResources.list[i];
                result[i] = new ResourceCategoryItem
                {
                    Category = (ResourceType) (int) item[CategoryKey].i,
                    Count = (int) item[CountKey].i
                };
            }

            return result;
        }

        public static BallCategoryItem[] GetBalls(this JSONObject baseData)
        {
            // Same layout and rules as GetResources, with BallCategory as the target enum.
            var baseBalls = baseData["Balls"];
            if (baseBalls.IsNull)
            {
                return new BallCategoryItem[0];
            }

            var result = new BallCategoryItem[baseBalls.Count];
            for (var i = 0; i < baseBalls.Count; i++)
            {
                var item = baseBalls.list[i];
                result[i] = new BallCategoryItem
                {
                    Category = (BallCategory) (int) item[CategoryKey].i,
                    Count = (int) item[CountKey].i
                };
            }

            return result;
        }

        public static EnergySave GetEnergySave(this JSONObject baseData)
        {
            // A null lookup returns a default EnergySave. Otherwise the stored object is parsed by
            // the EnergySave constructor.
            return baseData["Energy"] == null ? new EnergySave() : new EnergySave(baseData["Energy"]);
        }
        
        public static SpellCategoryItem[] GetSpells(this JSONObject baseData)
        {
            // Same layout and rules as GetResources, with SpellCategory as the target enum.
            var baseSpells = baseData["Spells"];
            if (baseSpells.IsNull)
            {
                return new SpellCategoryItem[0];
            }

            var result = new SpellCategoryItem[baseSpells.Count];
            for (var i = 0; i < baseSpells.Count; i++)
            {
                var item = baseSpells.list[i];
                result[i] = new SpellCategoryItem
                {
                    Category = (SpellCategory) (int) item[CategoryKey].i,
                    Count = (int) item[CountKey].i
                };
            }

            return result;
        }

        public static RewardToTake[] GetRewardsToTake(this JSONObject baseData)
        {
            var baseRewardsToTake = baseData["RewardsToTake"];
            if (baseRewardsToTake.IsNull)
            {
                return new RewardToTake[0];
            }

            // Each entry's nested Rewards value goes through GetRewards, so a JSON null there
            // becomes an empty array rather than null.
            var result = new RewardToTake[baseRewardsToTake.Count];
            for (var i = 0; i < baseRewardsToTake.Count; i++)
            {
                var item = baseRewardsToTake.list[i];
                result[i] = new RewardToTake
                {
                    LevelId = (int) item[LevelIdKey].i,
                    Rewards = item[RewardsKey].GetRewards()
                };
            }

            return result;
        }

        /// <summary>
        /// Called on the Rewards array itself, not on its parent object. Element order is kept.
        /// </summary>
        public static Reward[] GetRewards(this JSONObject data)
        {
            if (data.IsNull)
            {
                return new Reward[0];
            }

            var result = new Reward[data.Count];
            for (var i = 0; i < data.Count; i++)
            {
                var item = data.list[i];
                result[i] = new Reward
                {
                    ResourceType = (ResourceType) (int) item[ResourceTypeKey].i,
                    Value = (int) item[ValueKey].i
                };
            }

            return result;
        }

        public static string[] GetShowedInfoCards(this JSONObject baseData)
        {
            // Two guards apply: a missing key and a value that is not an array both give an empty
            // array.
            if (!baseData.HasField("ShowedInfoCards"))
            {
                return new string[0];
            }

            var showedInfoCards = baseData["ShowedInfoCards"];
            
            if (!showedInfoCards.IsArray)
            {
                return new string[0];
            }

            var result = new string[showedInfoCards.Count];
            for (var i = 0; i < showedInfoCards.Count; i++)
            {
                result[i] = showedInfoCards[i].str;
            }

            return result;
        }

        public static string[] GetBoughtOffers(this JSONObject baseData)
        {
            if (!baseData.HasField("BoughtOffers"))
            {
                return new string[0];
            }

            var boughtOffers = baseData["BoughtOffers"];
            
            if (!boughtOffers.IsArray)
            {
                return new string[0];
            }

            var result = new string[boughtOffers.Count];
            for (var i = 0; i < boughtOffers.Count; i++)
            {
                result[i] = boughtOffers[i].str;
            }

            return result;
        }

        /// <summary>
        /// Uses the same two guards as the string arrays, then parses each element with the
        /// RepairConsumable constructor.
        /// </summary>
        public static RepairConsumable[] GetRepairConsumables(this JSONObject baseData)
        {
            if (!baseData.HasField(RepairConsumablesField))
            {
                return new RepairConsumable[0];
            }

            var repairConsumables = baseData[RepairConsumablesField];
            if (!repairConsumables.IsArray)
            {
                return new RepairConsumable[0];
            }

            var result = new RepairConsumable[repairConsumables.Count];
            for (var i = 0; i < repairConsumables.Count; i++)
            {
                result[i] = new RepairConsumable(repairConsumables[i]);
            }

            return result;
        }

        /// <summary>
        /// A missing flag reads as false, so saves without these keys load as not rated and not
        /// paying.
        /// </summary>
        public static bool GetIsAppRated(this JSONObject baseData)
        {
            if(!baseData.HasField(IsAppRatedKey))
                return false;
            
            return baseData[IsAppRatedKey].b;
        }
        
        public static bool GetIsPayingUser(this JSONObject baseData)
        {
            if(!baseData.HasField(IsPayingUserKey))
                return false;
            
            return baseData[IsPayingUserKey].b;
        }

        /// <summary>
        /// Parses a string of two-digit hex bytes, each followed by one separator character, so n =
        /// (length + 1) / 3. For example, a 47-character string gives 16 bytes, the count
        /// Guid(byte[]) requires; any other count makes that constructor throw. The characters at
        /// positions 3i+2 are skipped without being checked.
        /// </summary>
        public static Guid GetGuid(this JSONObject data)
        {
            var n = (data.str.Length + 1) / 3;
            var a = new byte[n];
            for (var i = 0; i < n; ++i)
            {
                a[i] = Convert.ToByte(data.str.Substring(3 * i, 2), 16);
            }
            return new Guid(a);
        }
    }

    [Serializable]
    public class ResourceCategoryItem
    {
        public ResourceType Category;

        public int Count;
    }

    [Serializable]
    public class RewardToTake
    {
        public int LevelId;

        public Reward[] Rewards;
    }

    [Serializable]
    public class Reward
    {
        /// <summary>
        /// Defaults to ResourceType.None and 0, so a Reward created without values carries no
        /// resource.
        /// </summary>
        public ResourceType ResourceType = ResourceType.None;

        public int Value = 0;
    }

    [Serializable]
    public class SpellCategoryItem
    {
        public SpellCategory Category;
        public int Count;
    }
}

/*
 * Keeps the player's saved economy in memory: resources, ball and spell counts, per-ball
 * free-prize flags, repair consumables, energy, info cards seen, offers bought, queued rewards,
 * score and two flags. Initialize fills this state from PlayerSaveController.Load. It passes the
 * same save to the dialog, tutorial and quest controllers, then matches upgrade-building quests
 * against house consumables on the map. Purchases call EnoughResource before TakeResources
 * subtracts anything, and resource changes go through ChangeResourceCount, which raises
 * OnResourceCountChanged. A free-prize flag adds one ball to the reported count, is used up first
 * on a decrease, and is cleared by OnLevelExit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Welvalin.App.LeaderBoard;
using Welvalin.ArkanoidLevel.InfoCard;
using Welvalin.Balls.Enums;
using Welvalin.Dialogs;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Map;
using Welvalin.Map.CookingSlots.Save;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Controllers;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Purchasing;
using Welvalin.Quests;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Quests.MiddleTimeQuests;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.Controllers;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.Tutorial;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Welvalin.Shared.Scripts.Managers
{
    /// <summary>
    /// Energy members read EnergySave directly, so they need Initialize to have run first.
    /// </summary>
    public class PlayerManager : AbstractGameManager
    {
        #region EV
        
        /// <summary>
        /// Carries the change (new count minus old), not the new total; AddResources with
        /// triggerEvents false and TakeReward never raise it.
        /// </summary>
        public QAction<ResourceType, int> OnResourceCountChanged = new QAction<ResourceType, int>();
        /// <summary>
        /// The last argument is the count after the increase, including any free-prize ball.
        /// </summary>
        public QAction<BallCategory, BonusIncreaseType, int> OnBonusCountIncreased = new QAction<BallCategory, BonusIncreaseType, int>();
        /// <summary>
        /// Raised only when the stored count really drops; using up a free-prize flag does not
        /// raise it.
        /// </summary>
        public QAction<BallCategory, int> OnBallCountDecreased = new QAction<BallCategory, int>();
        /// <summary>
        /// The energy events carry the resulting total, not the amount added or removed.
        /// </summary>
        public QAction<int> OnEnergyCountIncreased = new QAction<int>();
        /// <summary>
        /// Raised in addition to OnEnergyCountIncreased, and only for the VideoReward and
        /// RecoverySpeedUp increase types.
        /// </summary>
        public QAction<EnergyIncreaseType> OnEnergySpeedUp = new QAction<EnergyIncreaseType>();
        public QAction<int> OnEnergyCountDecreased = new QAction<int>();
        #endregion

        #region Public Variables

        /// <summary>
        /// Replaced wholesale by the loaded save's Energy object in Initialize; Count and StartedAt
        /// are changed in place afterwards.
        /// </summary>
        public EnergySave EnergySave { get; private set; }
        #endregion

        #region Private variables
        
        /// <summary>
        /// AddShowedInfoCard keeps this list free of duplicate names.
        /// </summary>
        private readonly List<string> _showedInfoCards = new List<string>();
        
        private readonly List<string> _boughtOffers = new List<string>();
        
        /// <summary>
        /// Pre-seeded so the indexers below never miss for these four types; ResourceType.VideoAdv
        /// is never stored, and every spend path skips it.
        /// </summary>
        private readonly Dictionary<ResourceType, int> _resources = new Dictionary<ResourceType, int>
        {
            { ResourceType.Elixir, 0 },
            { ResourceType.Wood, 0 },
            { ResourceType.Crystal, 0 },
            { ResourceType.Coin, 0 }
        };

        /// <summary>
        /// Only Simple and Fire exist, and Initialize ignores saved entries for any other category.
        /// </summary>
        private readonly Dictionary<BallCategory, int> _ballCounts = new Dictionary<BallCategory, int>
        {
            { BallCategory.Simple, 0 },
            { BallCategory.Fire, 0 },
        };

        /// <summary>
        /// Each spell starts at 3, and a saved entry for that category overwrites it.
        /// </summary>
        private readonly Dictionary<SpellCategory, int> _spells = new Dictionary<SpellCategory, int>
        {
            { SpellCategory.Bombing, 3 },
            { SpellCategory.Wall, 3 },
            { SpellCategory.SlowTime, 3 },
            { SpellCategory.Earthshake, 3 },
        };

        /// <summary>
        /// True means one extra ball from a FreePrize increase, counted on top of the stored count
        /// until it is used up or OnLevelExit clears it.
        /// </summary>
        private readonly Dictionary<BallCategory, bool> _prizeBuffs = new Dictionary<BallCategory, bool>
        {
            { BallCategory.Simple, false },
            { BallCategory.Fire, false }
        };

        /// <summary>
        /// Starts empty; GetRepairConsumableCount treats a missing key as 0.
        /// </summary>
        private readonly Dictionary<InteractionObjectConsumable, int> _repairConsumables = new Dictionary<InteractionObjectConsumable, int>();

        /// <summary>
        /// First-in, first-out: SetNextReward adds at the back, and GetNextReward and
        /// TakeNextReward read from the front.
        /// </summary>
        private readonly Queue<RewardToTake> _rewardsToTake = new Queue<RewardToTake>();
            
        #endregion
        
        #region API

        /// <summary>
        /// Both arrays are fresh copies, so changing them does not touch the stored lists.
        /// </summary>
        public string[] ShowedInfoCards => _showedInfoCards.ToArray();
        
        public string[] BoughtOffers => _boughtOffers.ToArray();

        /// <summary>
        /// These expose the live dictionaries; writing through them skips clamping, events and
        /// messages.
        /// </summary>
        public Dictionary<ResourceType, int> Resources => _resources;
        public Dictionary<BallCategory, int> Balls => _ballCounts;
        public Dictionary<SpellCategory, int> Spells => _spells;
        /// <summary>
        /// A snapshot in queue order, oldest first.
        /// </summary>
        public RewardToTake[] RewadsItems => _rewardsToTake.ToArray();

        public Dictionary<InteractionObjectConsumable, int> RepairConsumables => _repairConsumables;
        
        public bool IsRatedApp { get; private set; }

        public bool IsPaying { get; private set; } 
        
        public int TotalScore { get; private set; }

        public void SetAppRated()
        {
            IsRatedApp = true;
        }
        
        public void MarkUserAsPaying()
        {
            IsPaying = true;
        }
        
        /// <summary>
        /// Posts the running total to the leaderboard after every addition, not just the added
        /// score.
        /// </summary>
        public void AddScore(int score)
        {
            TotalScore += score;

            MonoSingleton<LeaderBoardManager>.Instance.PostScoreOnLeaderBoard(TotalScore);
        }

        /// <summary>
        /// Cards are matched by GetName(), so two cards with the same name count as one.
        /// </summary>
        public void AddShowedInfoCard(BaseInfo card)
        {
            if (_showedInfoCards.Exists(x => x == card.GetName())) return;

            _showedInfoCards.Add(card.GetName());
        }
        
        public bool IsShowedInfoCards(BaseInfo card)
        {
            // FirstOrDefault returns null only when no stored name matches, so this is a
            // membership test.
            return _showedInfoCards.FirstOrDefault(x => x == card.GetName()) != null;
        }
        
        public bool IsShowedInfoCards(string name)
        {
            return _showedInfoCards.FirstOrDefault(x => x == name) != null;
        }
        
        public void AddBoughtOffer(ChestPackItemData chestPackItemData)
        {
            if (_boughtOffers.Exists(x => x == chestPackItemData.Name)) return;

            _boughtOffers.Add(chestPackItemData.Name);
        }
        
        public bool IsOfferWasBought(string offerName)
        {
            return _boughtOffers.FirstOrDefault(x => x == offerName) != null;
        }
        
        /// <summary>
        /// Looks at the front without removing it, and returns null on an empty queue.
        /// </summary>
        public RewardToTake GetNextReward()
        {
            return _rewardsToTake.FirstOrDefault();
        }

        /// <summary>
        /// Queue.Dequeue throws InvalidOperationException when the queue is empty, so check
        /// RewardToTakeCount or GetNextReward first.
        /// </summary>
        public RewardToTake TakeNextReward()
        {
            return _rewardsToTake.Dequeue();
        }
        
        public void SetNextReward(RewardToTake reward)
        {
            // A reward with an empty Rewards array is never queued.
            if (reward.Rewards.Length == 0 && reward.Rewards.Length == 0) return;
            
            _rewardsToTake.Enqueue(reward);
        }
        
        /// <summary>
        /// Does not remove anything from the queue. Amounts are added straight to the dictionary
        /// with no event, and entries with zero or negative values are skipped.
        /// </summary>
        public void TakeReward(RewardToTake reward)
        {
            if (reward.Rewards == null) return;
            
            foreach (var item in reward.Rewards)
            {
                if(item.Value <= 0) continue;
                AddResources(item.ResourceType, item.Value, false);
            }
        }

        public int RewardToTakeCount => _rewardsToTake.Count;
        
        /// <summary>
        /// Turns a duration into a coin price, with a per-minute rate that falls as the duration
        /// grows. Example: 600 s gives min 10 and rate 2.4, then 600 × (2.4 / 60) × 3 ≈ 72, rounded
        /// up by CeilToInt.
        /// </summary>
        public int SecondsToCoins(int seconds, float priceMultiplier = 3f)
        {
            
            var difference = new Dictionary<int, float>
            {
                {1, 3.2f},
                {3, 3.0f},
                {5, 2.8f},
                {7, 2.6f},
                {10, 2.4f},
                {15, 2.2f},
                {20, 2.0f},
                {30, 1.8f},
                {45, 1.6f},
                {60, 1.4f},
                {90, 1.2f},
                {120, 1f},
            };

            // Rounds up to whole minutes, so 61 s counts as 2 minutes and 0 s counts as 0.
            var min = Mathf.CeilToInt(seconds / 60f);
            // A result of min ≤ 1 takes the first rate (3.2) and min ≥ 120 takes the last (1.0).
            // Otherwise it takes the rate of the largest key not above min, so min 12 uses key
            // 10's rate of 2.4.
            var moneyToSpend = min < difference.Keys.Last() ?
                            min > difference.Keys.First() ?
                                    difference.Last(x => x.Key <= min).Value : difference.Values.First() : difference.Values.Last();
    
            // The per-minute rate divided by 60 gives a per-second rate, which priceMultiplier
            // then scales.
            var proc = moneyToSpend / 60f;
            var result = Mathf.CeilToInt(seconds * proc * priceMultiplier);
            // Mathf.Clamp checks the lower bound first, so a result of 0 (for example, seconds =
            // 0) becomes 1; the price is never below 1.
            return Mathf.Clamp(result, 1, result);
        }
        #endregion

        #region Resources

        /// <summary>
        /// These setters clamp at zero and go through ChangeResourceCount, so AddResources with
        /// events on cannot push a resource below 0.
        /// </summary>
        public int Elixir {
            get => _resources[ResourceType.Elixir];
            private set => ChangeResourceCount(ResourceType.Elixir, Mathf.Max(value, 0));
        }

        public int Wood {
            get => _resources[ResourceType.Wood];
            private set => ChangeResourceCount(ResourceType.Wood, Mathf.Max(value, 0));
        }
        
        public int Crystal {
            get => _resources[ResourceType.Crystal];
            private set => ChangeResourceCount(ResourceType.Crystal, Mathf.Max(value, 0));
        }
        
        public int Coin {
            get => _resources[ResourceType.Coin];
            private set => ChangeResourceCount(ResourceType.Coin, Mathf.Max(value, 0));
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type not seeded in _resources, such as VideoAdv.
        /// </summary>
        public int GetResources(ResourceType category) {
            return _resources[category];
        }
        
        public bool EnoughResource(PriceItem priceItem) {
            // A video-ad price is always affordable and is checked before the dictionary lookup,
            // which would otherwise miss.
            if (priceItem.Resource == ResourceType.VideoAdv) return true;
            return priceItem.Count <= GetResources(priceItem.Resource);
        }

        /// <summary>
        /// An empty price array counts as affordable.
        /// </summary>
        public bool EnoughResource(PriceItem[] price) => price.All(priceItem => EnoughResource(priceItem));
        
        public bool EnoughResource(RepairPrice repairPrice)
        {
            // A consumable of None means the repair needs no consumable, only resources.
            if (repairPrice.Consumable.Consumable != InteractionObjectConsumable.None)
            {
                if (repairPrice.Consumable.Count > GetRepairConsumableCount(repairPrice.Consumable.Consumable)) return false;
            }

            return EnoughResource(repairPrice.Resources);
        }
        
        /// <summary>
        /// Checks before changing anything, so a failed call leaves balances alone.
        /// </summary>
        public bool TakeResources(PriceItem price) {
            if (!EnoughResource(price)) return false;
            if (price.Resource == ResourceType.VideoAdv) return true;
            ChangeResourceCount(price.Resource, _resources[price.Resource] - price.Count);
            return true;
        }

        /// <summary>
        /// Every item is checked before any is deducted, so a shortfall on one item deducts
        /// nothing.
        /// </summary>
        public bool TakeResources(PriceItem[] price)
        {
            if (!EnoughResource(price)) return false;

            foreach (var priceItem in price)
            {
                if (priceItem.Resource == ResourceType.VideoAdv) continue;
                ChangeResourceCount(priceItem.Resource, _resources[priceItem.Resource] - priceItem.Count);
            }
            return true;
        }
        
        public bool TakeResources(RepairPrice repairPrice)
        {
            if (!EnoughResource(repairPrice)) return false;

            if (repairPrice.Consumable.Consumable != InteractionObjectConsumable.None)
            {
                // EnoughResource has already made sure Count ≤ held, so the upper bound is held
                // minus Count, and that is the result. Example: holding 5 and needing 2 gives
                // Clamp(5, 0, 3) = 3.
                _repairConsumables[repairPrice.Consumable.Consumable] = Mathf.Clamp(_repairConsumables[repairPrice.Consumable.Consumable], 0, _repairConsumables[repairPrice.Consumable.Consumable] - repairPrice.Consumable.Count);
                
                // Posted with zero delay and carries the remaining count, not the amount spent.
                MessagingSystem.Instance.EnqueueMessage(new ConsumableCountChangedMessage(repairPrice.Consumable.Consumable, _repairConsumables[repairPrice.Consumable.Consumable]), 0f);
            }

            foreach (var item in repairPrice.Resources)
            {
                if (item.Resource == ResourceType.VideoAdv) continue;
                ChangeResourceCount(item.Resource, _resources[item.Resource] - item.Count);
            }
            
            return true;
        }

        /// <summary>
        /// Example: Wood goes from 10 to 7, the event receives -3, and a later ResourceCountChanged
        /// listener sees the new total via GetResources.
        /// </summary>
        private void ChangeResourceCount(ResourceType resourceType, int newCount)
        {
            if (resourceType == ResourceType.VideoAdv) return;
            var delta = newCount - _resources[resourceType];
            _resources[resourceType] = newCount;
            OnResourceCountChanged.Invoke(resourceType, delta);
        }
        #endregion

        #region Public Methods
        
        public int GetBallCount(BallCategory category)
        {
            // Example: Simple with a stored count of 2 and its prize flag set reports 3.
            var buff = _prizeBuffs.TryGetValue(category, out var prize) && prize ? 1 : 0;
            switch (category)
            {
                case BallCategory.None:
                    return 0;
                case BallCategory.Simple:
                case BallCategory.Fire:
                    return _ballCounts[category] + buff;
                default:
                    // An unknown category is logged and treated as zero balls rather than
                    // throwing.
                    Debug.LogError(category);
                    return 0;
            }
        }

        public int GetEnergyCount()
        {
            return EnergySave.Count;
        }
        
        public int GetSpellCount(SpellCategory spellCategory)
        {
            switch (spellCategory)
            {
                case SpellCategory.Bombing:
                case SpellCategory.Wall:
                case SpellCategory.SlowTime:
                case SpellCategory.Earthshake:
                    return _spells[spellCategory];
                default:
                    Debug.LogError(spellCategory);
                    return 0;
            }
        }
        
        /// <summary>
        /// No lower or upper bound is applied here.
        /// </summary>
        public void IncreaseSpell(SpellCategory category, int count = 1)
        {
            _spells[category] = _spells[category] + count;
        }
        
        public void DecreaseSpell(SpellCategory category, int count = 1)
        {
            // Returns without change when the count is exactly zero.
            if (_spells[category] == 0) return;
            _spells[category] = _spells[category] - count;
        }

        public void IncreaseBallCount(BallCategory category, BonusIncreaseType type, int count = 1)
        {
            // A FreePrize increase ignores count and only sets the flag, so repeated free prizes
            // never add more than one ball.
            if (type == BonusIncreaseType.FreePrize)
            {
                _prizeBuffs[category] = true;
            }
            else
            {
                _ballCounts[category] = _ballCounts[category] + count;
            }
            // The event sees the count that includes the buff; the BallProducedMessage is queued
            // after it.
            OnBonusCountIncreased.Invoke(category, type, GetBallCount(category));
            MessagingSystem.Instance.EnqueueMessage(new BallProducedMessage(category), 0f);
        }
        
        public void IncreaseEnergyCount(EnergyIncreaseType type, int count = 1)
        {
            // No upper limit is applied to energy here.
            EnergySave.Count += count;
            OnEnergyCountIncreased.Invoke(GetEnergyCount());
            if (type == EnergyIncreaseType.VideoReward || 
                type == EnergyIncreaseType.RecoverySpeedUp)
            {
                OnEnergySpeedUp.Invoke(type);
            }
        }
        
        public void DecreaseEnergyCount(int count = 1)
        {
            EnergySave.Count -= count;
            // A StartedAt of 0 means unset, and the first decrease stamps it with the current Unix
            // timestamp.
            if (EnergySave.StartedAt == 0)
            {
                EnergySave.StartedAt = Game.CurrentUnixTimestamp();
            }
            OnEnergyCountDecreased.Invoke(GetEnergyCount());
        }

        public void DecreaseBallCount(BallCategory category, int count = 1)
        {
            // A set prize flag is used up instead of the stored count, whatever count is passed,
            // and no event is raised.
            if (_prizeBuffs[category])
            {
                _prizeBuffs[category] = false;
                return;
            }

            var oldCount = _ballCounts[category];
            // A decrease that would go below zero is ignored entirely, not clamped, and raises no
            // event.
            if (oldCount - count < 0) return;
            _ballCounts[category] = _ballCounts[category] - count;
            OnBallCountDecreased.Invoke(category, GetBallCount(category));
        }

        public void AddRepairConsumable(InteractionObjectConsumable type, int count = 1)
        {
            // An absent key is created with count as its value.
            if (_repairConsumables.ContainsKey(type))
            {
                _repairConsumables[type] = _repairConsumables[type] + count;
            }
            else
            {
                _repairConsumables[type] = count;
            }
            MessagingSystem.Instance.EnqueueMessage(new ConsumableCountChangedMessage(type, _repairConsumables[type]), 0f);
        }

        public int GetRepairConsumableCount(InteractionObjectConsumable type)
        {
            return _repairConsumables.ContainsKey(type) ? _repairConsumables[type] : 0;
        }
        
        /// <summary>
        /// With triggerEvents true the change goes through the property setters (clamped at zero,
        /// raising OnResourceCountChanged). With false it writes straight to the dictionary with no
        /// clamp and no event. Types outside these four are ignored either way.
        /// </summary>
        public void AddResources(ResourceType resourceCategory, int count, bool triggerEvents = true) {
            if (triggerEvents) { 
                switch (resourceCategory) {
                    case ResourceType.Elixir:
                        Elixir += count;
                        break;
                    case ResourceType.Wood:
                        Wood += count;
                        break;
                    case ResourceType.Crystal:
                        Crystal += count;
                        break;
                    case ResourceType.Coin:
                        Coin += count;
                        break;
                }
            }
            else
            {
                switch (resourceCategory) {
                    case ResourceType.Elixir:
                    case ResourceType.Wood:
                    case ResourceType.Crystal:
                    case ResourceType.Coin:
                        _resources[resourceCategory] = _resources[resourceCategory] + count;
                        break;
                }
            }
        }

        /// <summary>
        /// Example: a cost of 5 with 3 energy returns 2; a cost at or below the current energy
        /// returns 0.
        /// </summary>
        public int EnergyCountNeededToStartLevel(int energyCost)
        {
            var currEnergyCount = GetEnergyCount();
            if (energyCost <= currEnergyCount) return 0;
            return energyCost - currEnergyCount;
        }
        
        public bool IsEnoughEnergyToStartLevel(int energyCost)
        {
            return EnergyCountNeededToStartLevel(energyCost) <= 0;
        }
        #endregion
        
        /// <summary>
        /// The order matters: local state is filled first, then the save is handed to the other
        /// controllers, and FixQuests runs last because it reads quest states and overwrites loaded
        /// consumable counts.
        /// </summary>
        protected override void Initialize()
        {
            var playerSave = PlayerSaveController.Load();
            
            if (playerSave.ShowedInfoCards != null && playerSave.ShowedInfoCards.Length > 0)
            {
                _showedInfoCards.AddRange(playerSave.ShowedInfoCards);
            }
            
            if (playerSave.BoughtOffers != null && playerSave.BoughtOffers.Length > 0)
            {
                _boughtOffers.AddRange(playerSave.BoughtOffers);
            }

            // Saved resource entries overwrite the seeded zeros; types missing from the save stay
            // at 0.
            foreach (var item in playerSave.Resources)
            {
                _resources[item.Category] = item.Count;
            }
            
            foreach (var item in playerSave.Balls)
            {
                // Saved categories not pre-seeded in _ballCounts are dropped.
                if (_ballCounts.ContainsKey(item.Category))
                {
                    _ballCounts[item.Category] = item.Count;
                }
            }

            EnergySave = playerSave.Energy;
            
            foreach (var spell in playerSave.Spells)
            {
                // Spell categories missing from the save keep their default of 3.
                _spells[spell.Category] = spell.Count;
            }
            
            if (playerSave.RepairConsumables != null) {
                foreach (var repairConsumable in playerSave.RepairConsumables)
                {
                    // Loaded counts can be overwritten again by FixQuests at the end of
                    // Initialize.
                    _repairConsumables[repairConsumable.Consumable] = repairConsumable.Count;
                }
            }

            MonoSingleton<DialogsController>.Instance.UpdateDialogs(playerSave);
            
            MonoSingleton<TutorialController>.Instance.UpdateTutorials(playerSave);
            
            // Quest progress must be restored here before FixQuests reads QuestState below.
            MonoSingleton<QuestController>.Instance.UpdateQuestsProgress(playerSave.LastRefreshDate, playerSave);

            // Saved rewards are added in array order, so the first entry is the first returned by
            // GetNextReward.
            if (playerSave.RewardsToTake != null)
            {
                foreach (var rewardToTake in playerSave.RewardsToTake)
                {
                    _rewardsToTake.Enqueue(rewardToTake);
                }
            }

            IsRatedApp = playerSave.IsRatedApp;
            IsPaying = playerSave.IsPaying;
            TotalScore = playerSave.TotalScore;
            
            FixQuests();
        }
        
        /// <summary>
        /// Called at the end of a level to drop any unused free-prize balls.
        /// </summary>
        public void OnLevelExit()
        {
            ResetAllPrizes();
        }
        
        private void ResetAllPrizes()
        {
            // Loops over a copy of the keys so the loop is not enumerating the dictionary it
            // writes to.
            var keys = new List<BallCategory>(_prizeBuffs.Keys);
            foreach (var key in keys)
            {
                _prizeBuffs[key] = false;
            }
        }

        /// <summary>
        /// Brings every UpgradeBuilding middle-time quest into line with the map: which houses
        /// carry its consumable, which levels are complete, and how many consumables the player
        /// holds.
        /// </summary>
        private void FixQuests()
        {
            var quests = MonoSingleton<QuestController>.Instance.QuestManager.MiddleTimeQuests.Where(x => x.Category == MiddleTimeQuestCategory.UpgradeBuilding).ToList();
            foreach (var item in quests)
            {
                // The cast assumes every quest in the UpgradeBuilding category is an
                // UpgradeBuildingQuest; any other type throws InvalidCastException.
                var quest = (UpgradeBuildingQuest) item;
                // A finished quest removes its consumable from every house, marks every level
                // complete and sets the held count to 0.
                if (item.QuestState == QuestState.Finished)
                {
                    Debug.Log("Fixing finished quest " + quest.Name);
                    var houses = Game.MapManager.GetHouseModelsWithConsumable(quest.InteractionObjectConsumable);
                    foreach (var house in houses)
                    {
                        house.SetConsumable(InteractionObjectConsumable.None);
                    }

                    foreach (var level in quest.LevelsList)
                    {
                        level.IsComplete = true;
                    }
                    _repairConsumables[quest.InteractionObjectConsumable] = 0;
                }
                else if (item.QuestState != QuestState.Closed && item.QuestState != QuestState.Pending)
                {
                    Debug.Log("Fixing activated quest " + quest.Name);
                    var consumable = quest.InteractionObjectConsumable;
                    var allHouses = Game.MapManager.GetHouseModelsWithConsumable(consumable);
                    foreach (var house in allHouses)
                    {
                        // A house holding this consumable but not among the quest's levels loses
                        // it.
                        if (quest.LevelsList.All(x => x.LevelId != house.Settings.Id))
                        {
                            house.SetConsumable(InteractionObjectConsumable.None);
                        }
                    }

                    var finishedLevels = quest.LevelsList.Where(level => level.IsComplete).ToArray();
                    for (int i = 0; i < finishedLevels.Length; i++)
                    {
                        // Houses of completed levels are cleared; GetHouseById may return null,
                        // and such levels are skipped.
                        var house = Game.MapManager.GetHouseById(finishedLevels[i].LevelId);
                        if (house != null)
                        {
                            house.SetConsumable(InteractionObjectConsumable.None);
                        }
                    }

                    var openLevels = quest.LevelsList.Where(level => !level.IsComplete).ToArray();
                    for (int i = 0; i < openLevels.Length; i++)
                    {
                        // Each still-open level's house gets the consumable, so after these loops
                        // only open levels' houses hold it.
                        var house = Game.MapManager.GetHouseById(openLevels[i].LevelId);
                        if (house != null)
                        {
                            house.SetConsumable(consumable);
                        }
                    }

                    // The held count is levels minus houses still needing the consumable. Example:
                    // 5 levels with 3 open houses gives 2 held.
                    _repairConsumables[consumable] = quest.LevelsList.Count - Game.MapManager.GetHouseModelsWithConsumable(consumable).Length;
                }
            }
        }

        public bool IsFireBuffOpened()
        {
            // Fire balls count as unlocked only when the ObeliskEpisode2 object exists and its
            // status is Working.
            var fireEpisodeObelisk = Game.MapManager.GetInteractionObjectByAlias(InteractionObjectAlias.ObeliskEpisode2);
            return fireEpisodeObelisk != null && fireEpisodeObelisk.Status == InteractionObjectStatus.Working;
        }
    }
}

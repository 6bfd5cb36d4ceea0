/*
 * Debug actions that change game state directly. They reset saves and reload the game, complete
 * levels or whole episodes by queueing LevelCompleteMessage, and destroy every brick in the
 * arcanoid scene. They also fill or empty resources, energy and spells, make chests ready to open,
 * and clear or max advertising watch statistics. The methods do not depend on each other, and
 * CheatPanel calls them through the MonoSingleton instance.
 */
using Welvalin.Bricks;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.CookingSlots.Controllers;
using Welvalin.Map.Houses.Models;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Services.CloudService;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.SplashScreen;
using UnityEngine;
using Welvalin.App.DebugInfo;
using static Welvalin.Shared.Scripts.Game;
using PlayerManager = Welvalin.Shared.Scripts.Managers.PlayerManager;

namespace Welvalin.App.Cheats
{
    /// <summary>
    /// Special methods for debug panel
    /// </summary>
    public class CheatManager : MonoSingleton<CheatManager>
    {
        private EnergyRecoveryController _energyRecoveryController;

        /// <summary>
        /// Searches the scene lazily. Unity's object-to-bool conversion treats a destroyed cached
        /// controller as missing and searches again. With none in the scene the result is null,
        /// which the energy methods check.
        /// </summary>
        private EnergyRecoveryController EnergyRecoveryController
        {
            get
            {
                return _energyRecoveryController
                    ? _energyRecoveryController
                    : _energyRecoveryController = FindObjectOfType<EnergyRecoveryController>();
            }
        }

        /// <summary>
        /// Reset the progress
        /// </summary>
        public void ResetSave()
        {
            // Steps run in this order: the cloud copy is removed, IsSaveAllowed is cleared, the
            // local save file is deleted, PlayerPrefs are erased and flushed to disk, and finally
            // the game is reloaded.
            CloudService.RemoveFromCloud();
            Welvalin.Shared.Scripts.Game.SaveManager.IsSaveAllowed = false;
            Welvalin.Shared.Scripts.Save.SaveManager.RemoveSaveFile();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            // FindObjectOfType returns null when there is no DebugPanel, hence the check before
            // disabling it.
            DebugPanel panel = FindObjectOfType<DebugPanel>();
            
            if (panel != null)
            {
				panel.enabled = false;
            }

            MonoSingleton<SplashScreen.SplashScreen>.Instance.ReloadGame();
        }

        /// <summary>
        /// Finish level
        /// </summary>
        /// <param name="levelId"></param>
        public void FinishLevel(int levelId)
        {
            HouseModel houseModel = MapManager.GetHouseById(levelId);

            if (houseModel != null)
            {
                // A levelId with no matching house does nothing. The message is queued with zero
                // delay.
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new LevelCompleteMessage(houseModel.Settings.Id, 102, true), 0f);
            }
        }

        /// <summary>
        /// Destroy all bricks
        /// </summary>
        public void DestroyAllBricks()
        {
            // Outside the arcanoid scene this does nothing. Inside it, each brick takes damage
            // equal to its full Health.
            if (!SceneManager.IsInArcanoid)
            {
                return;
            }

            Brick[] brick = FindObjectsOfType<Brick>();

            foreach (var b in brick)
            {
                b.CauseDamage(b.Health, true);
            }
        }

        /// <summary>
        /// Finish all levels on episode
        /// </summary>
        /// <param name="episodeId"></param>
        public void FinishAllLevelOnEpisode(int episodeId)
        {
            // Queues one completion message per house in the episode, all with zero delay.
            var houses = MapManager.GetHouseModelsByEpisode(episodeId);

            foreach (var houseModel in houses)
            {
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new LevelCompleteMessage(houseModel.Settings.Id, 9999, true), 0f);
            }
        }

        /// <summary>
        /// Set to maximum resources count
        /// </summary>
        public void SetMaximumResources()
        {
            // Adds 999999 to each of the four resource types on top of the current amounts.
            Player.AddResources(ResourceType.Elixir, 999999, true);
            Player.AddResources(ResourceType.Wood, 999999, true);
            Player.AddResources(ResourceType.Crystal, 999999, true);
            Player.AddResources(ResourceType.Coin, 999999, true);
        }

        /// <summary>
        /// Reset all the resources
        /// </summary>
        public void ResetResources()
        {
            // Each PriceItem asks for the player's current amount of that resource, so all four
            // are taken in a single call.
            PlayerManager p = Player;
            p.TakeResources(new[]
            {
                new PriceItem { Resource = ResourceType.Elixir, Count = Player.GetResources(ResourceType.Elixir) },
                new PriceItem { Resource = ResourceType.Wood, Count = Player.GetResources(ResourceType.Wood) },
                new PriceItem { Resource = ResourceType.Crystal, Count = Player.GetResources(ResourceType.Crystal) },
                new PriceItem { Resource = ResourceType.Coin, Count = Player.GetResources(ResourceType.Coin) }
            });
        }

        /// <summary>
        /// Set energy to maximum
        /// </summary>
        public void SetMaximumEnergy()
        {
            // Both energy methods do nothing when the scene has no EnergyRecoveryController.
            if (EnergyRecoveryController != null)
            {
                EnergyRecoveryController.EnergySlotModel.SetMaximumCount();
            }
        }

        /// <summary>
        /// Reset energy to zero
        /// </summary>
        public void ResetEnergy()
        {
            if (EnergyRecoveryController != null)
            {
                EnergyRecoveryController.EnergySlotModel.ResetCount();
            }
        }

        /// <summary>
        /// Reset timer for chests. Chests are ready to open
        /// </summary>
        public void ResetChestTimer()
        {
            // Each chest is made ready only if IsAvalilable is true. The early return below only
            // skips the daily chest, because the advertising chest has already been handled by
            // then.
            AdvChestObject advChestModel = MapManager.AdvChest;

            if (advChestModel.IsAvalilable())
            {
                advChestModel.MakeReadyToOpen();
            }

            DailyChestObject dailyChest = MapManager.DailyChest;

            if (!dailyChest.IsAvalilable())
            {
                return;
            }

            dailyChest.MakeReadyToOpen();
        }

        /// <summary>
        /// Reset limit advertising view count. Advertising is ready to watch
        /// </summary>
        public void ResetAdvertisingViewHistory()
        {
            AdvertisingManager.ClearWatchStatistic();
        }

        /// <summary>
        /// Set limit advertising view count. Advertising is unavaliable
        /// </summary>
        public void SetAdvertisingViewHistory()
        {
            AdvertisingManager.SetWatchStatisticToMaxLimit();
        }

        /// <summary>
        /// Adds ten of each spell to the inventory
        /// </summary>
        public void SetSpells()
        {
            // Adds 10 to each of the four listed spell categories.
            Player.IncreaseSpell(SpellCategory.Bombing, 10);
            Player.IncreaseSpell(SpellCategory.Earthshake, 10);
            Player.IncreaseSpell(SpellCategory.SlowTime, 10);
            Player.IncreaseSpell(SpellCategory.Wall, 10);
        }

        /// <summary>
        /// Removes all spells from the inventory
        /// </summary>
        public void ResetSpells()
        {
            // Subtracts each category's current count, bringing all four down to what
            // GetSpellCount reported.
            Player.DecreaseSpell(SpellCategory.Bombing, Player.GetSpellCount(SpellCategory.Bombing));
            Player.DecreaseSpell(SpellCategory.Earthshake, Player.GetSpellCount(SpellCategory.Earthshake));
            Player.DecreaseSpell(SpellCategory.SlowTime, Player.GetSpellCount(SpellCategory.SlowTime));
            Player.DecreaseSpell(SpellCategory.Wall, Player.GetSpellCount(SpellCategory.Wall));
        }
    }
}

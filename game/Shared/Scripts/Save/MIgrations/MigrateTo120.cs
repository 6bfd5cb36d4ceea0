/*
 * Tops up a player's elixir when migrating to version 1.2.0, and does nothing if the save already
 * carries that version. Otherwise it totals the elixir clean prices of houses 1 through 4 that
 * have a level above zero and are not currently cleaning. If the player holds less than
 * DefaultElixirCount minus that total, it adds the difference.
 */
using System.Linq;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;

namespace Welvalin.Shared.Scripts.Save.MIgrations
{
    public class MigrateTo120 : IMigration
    {
        public string ToVersionNumber
        {
            get { return "1.2.0"; }
        }

        public void Migrate()
        {
            if (Game.SaveManager.SaveData.SaveVersion == ToVersionNumber)
            {
                return;
            }

            CheckStartElixirCount();
        }

        private void CheckStartElixirCount()
        {
            var totalElixir = 0;
            // Only house ids 1 to 4 are counted.
            for (var i = 1; i < 5; i++)
            {
                var house = Game.MapManager.GetHouseById(i);
                var cleanPrice = house.Settings.CleanPrice;
                if (house.Level > 0 && !house.IsCleaning() && cleanPrice != null)
                {
                    var elixir = cleanPrice.FirstOrDefault(x => x.Resource == ResourceType.Elixir);
                    if (elixir != null)
                    {
                        totalElixir += elixir.Count;
                    }
                }
            }

            // Example: houses counted at 150 elixir give elixirToAdd 50. A player with 20 elixir
            // receives 30 and reaches 50, while one with 60 gets nothing.
            var elixirToAdd = PlayerData.DefaultElixirCount - totalElixir;
            if (elixirToAdd > 0 && Game.Player.Elixir < elixirToAdd)
            {
                Game.Player.AddResources(ResourceType.Elixir, elixirToAdd - Game.Player.Elixir, false);
            }
        }
    }
}

/*
 * Four resource amounts for a level, serializable so they can come from settings data, with lookup
 * by ResourceType, a list of the resources that can drop, and scaling by a multiplier.
 */
using System;
using System.Collections.Generic;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Shared.Scripts.Settings
{
    /// <summary>
    /// Доступные ресурсы для уровня
    /// </summary>
    [Serializable]
    public class LevelResources
    {
        public int Elixir;
        public int Wood;
        public int Crystal;
        public int Coin;

        public LevelResources()
        {
            Elixir = 0;
            Wood = 0;
            Crystal = 0;
            Coin = 0;
        }

        public LevelResources(int elixir, int wood, int crystal, int coin)
        {
            Elixir = elixir;
            Wood = wood;
            Crystal = crystal;
            Coin = coin;
        }

        /// <summary>
        /// Any type other than the four listed falls through to 0.
        /// </summary>
        public int GetCountByResourceType(ResourceType resourceType)
        {
            switch (resourceType)
            {
                case ResourceType.Elixir:
                    return Elixir;
                case ResourceType.Wood:
                    return Wood;
                case ResourceType.Crystal:
                    return Crystal;
                case ResourceType.Coin:
                    return Coin;
            }

            return 0;
        }

        /// <summary>
        /// Only positive Elixir, Wood and Crystal are added, in that order, and Coin is never
        /// added. A limit of -1 means no cap. Example: Elixir 0, Wood 5, Crystal 3 with limit 1
        /// gives {Wood: 5}, and limit 0 gives an empty dictionary.
        /// </summary>
        public Dictionary<ResourceType, int> GetDropableResource(int limit = -1)
        {
            Dictionary<ResourceType, int> dropableResource = new Dictionary<ResourceType, int>();

            if (Elixir > 0)
                if (limit == -1 || dropableResource.Count < limit)
                    dropableResource.Add(ResourceType.Elixir, Elixir);

            if (Wood > 0)
                if (limit == -1 || dropableResource.Count < limit)
                    dropableResource.Add(ResourceType.Wood, Wood);

            if (Crystal > 0)
                if (limit == -1 || dropableResource.Count < limit)
                    dropableResource.Add(ResourceType.Crystal, Crystal);

            return dropableResource;
        }

        /// <summary>
        /// True when any amount is non-zero, negative amounts included.
        /// </summary>
        public bool IsInitialized()
        {
            return Elixir != 0 || Wood != 0 || Crystal != 0 || Coin != 0;
        }

        /// <summary>
        /// The int cast cuts each result toward zero: Wood 5 times 1.5 gives 7, and 9 times 0.1
        /// gives 0.
        /// </summary>
        public void Modify(float multiplier)
        {
            Elixir = (int)(Elixir * multiplier);
            Wood = (int)(Wood * multiplier);
            Crystal = (int)(Crystal * multiplier);
            Coin = (int)(Coin * multiplier);
        }
    }
}

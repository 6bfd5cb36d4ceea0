/*
 * Energy costs for a first run, repeat runs and consumables, serializable so they can be filled
 * from data.
 */
using System;

namespace Welvalin.Shared.Scripts.Settings
{
    /// <summary>
    /// Настройки стоимости энергии
    /// </summary>

    [Serializable]
    public class EnergyCostSettings
    {
        /// <summary>
        /// Кол-во энергии для первого запуска
        /// </summary>
        public int First;

        /// <summary>
        /// Кол-во энергии для последующих запусков
        /// </summary>
        public int Repeat;

        /// <summary>
        /// Кол-во энергии для расходников
        /// </summary>
        public int Consumable;

        /// <summary>
        /// True only when all three costs are above zero, so any zero or negative value makes it
        /// false.
        /// </summary>
        public bool Initialized()
        {
            return (First > 0 && Repeat > 0 && Consumable > 0);
        }
    }
}

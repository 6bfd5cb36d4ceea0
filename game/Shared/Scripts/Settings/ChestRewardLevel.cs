using System;


namespace Welvalin.Shared.Scripts.Settings
{
    /// <summary>
    /// Структура настроек для уровня сложности сундука
    /// </summary>
    [Serializable]
    public class ChestRewardLevel
    {
        // Награда
        public PriceItem[] Reward;
    }
}

/*
 * A resource type with an amount, used as the element type of ChestRewardLevel.Reward.
 */
using System;


namespace Welvalin.Shared.Scripts.Settings
{
    /// <summary>
    /// Структура предмета с ценой
    /// </summary>
    [Serializable]
    public class PriceItem
    {
        public Shared.Scripts.Enums.ResourceType Resource;
        public int Count;
    }
}

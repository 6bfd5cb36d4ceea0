/*
 * Obelisk settings: a ball category and an ad reward count on top of the base data.
 */
using System;
using Welvalin.Balls.Enums;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class ObeliskObjectData : InteractionObjectBaseData
    {
        public BallCategory BallCategory;
        public int AdRewardCount;
    }
}

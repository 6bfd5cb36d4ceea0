/*
 * Farm settings: produced resource, lifetime cap, production rate per minute and storage capacity.
 */
using System;
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class FarmData : InteractionObjectBaseData
    {
        public ResourceType ResourceType;
        public int MaxResourcesCount;
        public int ResourcesPerMinute;
        public int Capacity;
    }
}

/*
 * Shared serialized settings for map interaction objects: localization keys for name and
 * per-status descriptions, type, alias, episode and repair price.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public abstract class InteractionObjectBaseData
    {
        public string NameLocalizationKey;
        public string DisabledDescriptionLocalizationKey;
        public string DamagedDescriptionLocalizationKey;
        public string WorkingDescriptionLocalizationKey;
        
        public InteractionObjectType BuildingType;
        /// <summary>
        /// Objects find their save entries by matching this alias.
        /// </summary>
        public InteractionObjectAlias Alias;
        public int EpisodeId;
        public RepairPrice RepairPrice;
    }
}

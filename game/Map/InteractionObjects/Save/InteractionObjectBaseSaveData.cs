/*
 * Base save record that holds only the alias, which loaders match against Settings.Alias.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    [System.Serializable]
    public class InteractionObjectBaseSaveData
    {
        public InteractionObjectAlias Alias;
    }
}

/*
 * Decoration settings add no fields to the shared base data.
 */
using System;

namespace Welvalin.Map.InteractionObjects.Json
{
    [Serializable]
    public class DecorationObjectData : InteractionObjectBaseData
    {
    }
}

/*
 * A serializable pair of a spell category and a count.
 */
namespace Welvalin.Shared.Scripts.Settings
{
    [System.Serializable]
    public class SpellItem
    {
        public Shared.Scripts.Enums.SpellCategory SpellCategory;
        public int Count;
    }
}

/*
 * Pack entry granting Count of one SpellCategory; Type always reports Spell.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Purchasing {
    public class SpellContentItem : PackContentItem {
        public override PackItemType Type {
            get { return PackItemType.Spell; }
        }

        public SpellCategory SpellCategory { get; set; }
    }
}

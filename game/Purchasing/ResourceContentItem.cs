/*
 * Pack entry granting Count units of one ResourceType; Type always reports Resource.
 */
using Welvalin.Shared.Scripts.Enums;

namespace Welvalin.Purchasing {
    public class ResourceContentItem : PackContentItem {
        public override PackItemType Type {
            get { return PackItemType.Resource; }
        }

        public ResourceType ResourceType { get; set; }
    }
}

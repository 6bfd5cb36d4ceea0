/*
 * Holds five serialized groups of shop item slots, one group for each reward count from 1 to 5.
 * Init hides the slots of all five groups and hands back the group matching the requested count,
 * which is still hidden. UpdateState is the public switch for showing or hiding a group.
 */
using System;
using System.Collections.Generic;
using Welvalin.UI.Shop;
using UnityEngine;

namespace Welvalin.UI
{
    [Serializable]
    public class ResourcesRewardTemplates
    {
        [SerializeField]
        private ShopItemContent[] _shopItemContents1;

        [SerializeField]
        private ShopItemContent[] _shopItemContents2;

        [SerializeField]
        private ShopItemContent[] _shopItemContents3;

        [SerializeField]
        private ShopItemContent[] _shopItemContents4;

        [SerializeField]
        private ShopItemContent[] _shopItemContents5;

        public ShopItemContent[] Init(int length)
        {
            UpdateState(false, _shopItemContents1);
            UpdateState(false, _shopItemContents2);
            UpdateState(false, _shopItemContents3);
            UpdateState(false, _shopItemContents4);
            UpdateState(false, _shopItemContents5);

            ShopItemContent[] activeContents= null;

            // A length outside 1 to 5 matches no case, so Init returns null after hiding
            // everything.
            switch (length)
            {
                case 1:
                    activeContents = _shopItemContents1;
                    break;
                case 2:
                    activeContents = _shopItemContents2;
                    break;
                case 3:
                    activeContents = _shopItemContents3;
                    break;
                case 4:
                    activeContents = _shopItemContents4;
                    break;
                case 5:
                    activeContents = _shopItemContents5;
                    break;
            }

            return activeContents;
        }

        public static void UpdateState(bool isActive, IEnumerable<ShopItemContent> itemContents)
        {
            foreach (var content in itemContents)
            {
                // Both the slot's parent and the slot itself are toggled, so a shown slot also
                // gets its container activated.
                content.transform.parent.gameObject.SetActive(isActive);
                content.gameObject.SetActive(isActive);
            }
        }
    }
}

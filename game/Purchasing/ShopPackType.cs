/*
 * Kinds of item inside a shop pack and kinds of pack, each implicitly numbered from 0.
 */
namespace Welvalin.Purchasing
{
    public enum PackItemType
    {
        Resource = 0,
        Spell
    }

    public enum ShopPackType
    {
        SingleCurrency = 0, 
        Chest, 
        Offer
    }
}

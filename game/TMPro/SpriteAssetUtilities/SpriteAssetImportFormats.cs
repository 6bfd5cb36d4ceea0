/*
 * Formats a sprite asset can be imported from, with None as zero.
 */
namespace TMPro.SpriteAssetUtilities
{
    public enum SpriteAssetImportFormats
    {
        None,
        TexturePacker,
    }
}

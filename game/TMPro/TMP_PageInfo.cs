/*
 * Describes one text page: its character index range and its ascender, baseline and descender.
 */
namespace TMPro
{
    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }
}

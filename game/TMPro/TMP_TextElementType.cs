namespace TMPro
{
    /// <summary>
    /// Determines if the Text Element is a Character or a Sprite.
    /// </summary>
    public enum TMP_TextElementType { Character, Sprite }
}

/*
 * Caret position options: None, Left or Right, with None as zero.
 */
namespace TMPro
{
    public enum CaretPosition { None, Left, Right }
}

/*
 * Two placement choices; an unset field defaults to TOP, value zero.
 */
namespace VoxelBusters.Utility
{
	public enum eInspectorButtonPosition
    {
        TOP,
        BOTTOM
    }
}

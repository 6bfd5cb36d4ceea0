/*
 * Thirteen JSON token kinds, numbered from zero in declaration order.
 */
namespace VoxelBusters.Utility
{
	public enum eJSONToken
	{
	    CURLY_OPEN,
	    CURLY_CLOSE,
	    SQUARED_OPEN,
	    SQUARED_CLOSE,
	    COLON,
	    COMMA,
	    STRING,
	    NUMBER,
	    WHITE_SPACE,
	    TRUE,
	    FALSE,
	    NULL,
	    /// <summary>
	    /// An unset value is CURLY_OPEN, not NONE, which equals 12.
	    /// </summary>
	    NONE
	}
}

/*
 * Tracks a panel's lifecycle, including the Opening and Closing transition states.
 */
namespace Welvalin.Shared.Scripts.Enums
{
	public enum PanelState
	{
		Closed,
		Opened,
		Opening,
		Closing
	}
}

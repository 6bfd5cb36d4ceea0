/*
 * Lists the size styles a dummy popup panel can take, including None.
 */
namespace Welvalin.Shared.Scripts.Enums
{
	public enum DummyPopupPanelStyle
	{
		None,
		Big,
		Small
	}
}

/*
 * Names popup panel kinds as bytes, starting at 1, so zero matches no member.
 */
namespace Welvalin.Shared.Scripts.Enums
{
	public enum PopUpPanelType : byte
	{
		DummyPopUpPanel = 1,
		ResourcesPanelInfo,
		EnergyInfo,
		UnavailableFifaEvent
	}
}

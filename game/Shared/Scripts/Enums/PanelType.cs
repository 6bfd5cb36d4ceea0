/*
 * Sorts panels into base, modal and popup kinds.
 */
namespace Welvalin.Shared.Scripts.Enums
{
	public enum PanelType
	{
		Base,
		Modal,
		PopUp
	}
}

/*
 * Adds nothing to HouseView; only the view type differs.
 */
namespace Welvalin.Map.Scripts.Views
{
	public class BrickHouseView : HouseView
	{
	}
}

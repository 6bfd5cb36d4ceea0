/*
 * Lets a destroy-end hook notify the listeners of BrickDestroyEnd.
 */
using Welvalin.Shared.Library;

namespace Welvalin.Bricks.Animations
{
	public sealed class ShieldBrickAnimator : BrickAnimator
	{
		public QAction BrickDestroyEnd = new QAction();

		public void OnBrickDestroyEnd() => BrickDestroyEnd.Invoke();
	}
}

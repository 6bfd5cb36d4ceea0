/*
 * A plain brick that only reports the Simple category and keeps all base brick behaviour.
 */
namespace Welvalin.Bricks
{
	public sealed class SimpletonBrick : Brick
	{
		protected override BrickCategory Category
		{
			get { return BrickCategory.Simple; }
		}
	}
}

/*
 * Destruction effect for shield bricks. After the base effect, it turns the object about the y
 * axis to match the shield's orientation: South 0, West 90, East -90 and North 180 degrees.
 */
namespace Welvalin.Bricks.DestroyBrick
{
    using UnityEngine;

    public class ShieldBrickDestroy : DestroyBrick
    {
        public override void Show(Brick brick)
        {
            base.Show(brick);

            // Show expects a ShieldBrick here; any other brick makes the cast throw.
            var shieldBrick = (ShieldBrick) brick;

            switch (shieldBrick.Orientation)
            {
                case ShieldOrientation.South:
                    this.transform.rotation = Quaternion.Euler(0, 0, 0);
                    break;
                case ShieldOrientation.West:
                    this.transform.rotation = Quaternion.Euler(0, 90, 0);
                    break;
                case ShieldOrientation.East:
                    this.transform.rotation = Quaternion.Euler(0, -90, 0);
                    break;
                case ShieldOrientation.North:
                    this.transform.rotation = Quaternion.Euler(0, 180, 0);
                    break;
            }
        }
    }
}

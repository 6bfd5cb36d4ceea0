/*
 * String constants for the object tags compared across the game's scripts, covering bricks, fence
 * and wall parts, the paddle, the ball, cameras and effect objects. Matching uses the string
 * value, not the constant name, so editing a value changes what every caller matches, while
 * renaming a constant does not.
 */
namespace Welvalin.Shared.Scripts
{
    public static class Tags
    {
        public const string BrickWaypoint = "BrickWaypoint";
        public const string Brick = "Brick";
        /// <summary>
        /// The value differs from the constant name: SimpleBrick1 matches the tag
        /// SimpletonBrickUnit1.
        /// </summary>
        public const string SimpleBrick1 = "SimpletonBrickUnit1";
        public const string SimpleBrick2 = "SimpletonBrickUnit2";
        public const string SimpleBrick4 = "SimpletonBrickUnit4";
        public const string SimpleBrick5 = "SimpletonBrickUnit5";
        public const string ShieldBrick = "ShieldBrick";
        public const string KingBrick = "KingBrick";
        public const string ProtectiveWall = "ProtectiveWall";

        public const string Fence = "Fence";
        public const string WallSection1 = "WallSection1";
        public const string WallSection2 = "WallSection2";
        public const string WallSection3 = "WallSection3";

        public const string BackgroundDecoration = "BackgroundDecoration";


        public const string BulletPaddle = "BulletPaddle";
        public const string Paddle = "Paddle";
        public const string Wall = "Wall";
        public const string Ball = "Ball";

        public const string ShieldBrickShield = "ShieldBrickShield";
        public const string FogSection = "FogSection";
        public const string SuperHit = "SuperHit";

        public const string EpisodeWorldSpaceCanvas = "EpisodeWorldSpaceCanvas";

        /// <summary>
        /// The constant UiCamera holds the string UICamera, and string comparison is
        /// case-sensitive.
        /// </summary>
        public const string UiCamera = "UICamera";
        public const string FlyingCameraTrigger = "FlyingCameraTrigger";

        public const string BombBrick = "BombBrick";
        public const string WagonBrick = "WagonBrick";
        public const string CannonBrick = "CannonBrick";

        public const string ComboLightingStartPoint = "ComboLightingStartPoint";
        public const string Resource = "Resource";
        public const string Bonus = "Bonus";
    }
}

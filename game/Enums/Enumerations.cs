/*
 * App-wide codes for one-off user actions, info cards, ball or paddle bonus modes and connected
 * social networks.
 */
namespace Welvalin.Enums
{
    public enum UserAction
    {
        DrawingPaddleAnimationWasSkipped = 1,
        InfoCardBonusShowed = 2,
        InfoCardFireballShowed = 3,
    }

    public enum InfoCardType
    {
        BonusExtraBall = 1,
        BallFire = 2
    }

    public enum BonusMode
    {
        /// <summary>
        /// None is 0, so an unset field reads as no bonus.
        /// </summary>
        None = 0,
        BigBall = 1,
        SlowBall = 2,
        SmallBall = 3,
        QuickBall = 4,
        SlickPaddle = 5,
        StickyPaddle = 6,
        ShootingPaddle = 7,
        ExtraBalls = 8,
    }

    public enum SocialNetworkType
    {
        None            = 0,
        Facebook        = 1,
        GooglePlay      = 2,
        GameCenter      = 3,
    }
}

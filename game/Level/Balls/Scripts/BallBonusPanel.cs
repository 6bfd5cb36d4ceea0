/*
 * How energy or a ball bonus was gained; in the energy enum VideoReward is 4, and 2 and 3 are
 * skipped.
 */
namespace Welvalin.Level.Balls.Scripts
{
    public enum EnergyIncreaseType
    {
        TimeRecovery,
        RecoverySpeedUp,
        VideoReward = 4,
    }

    public enum BonusIncreaseType
    {
        Buy,
        Tutorial,
        VideoReward,
        FreePrize       // after chest open;
    }
}

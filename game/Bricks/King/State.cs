/*
 * Boss-brick states, implicitly numbered from None = 0 to Wait = 11, plus the kinds of trigger
 * that prompt a boss reaction and the reaction types.
 */
namespace Welvalin.Bricks.King
{
    public enum State
    {
        None = 0,
        MoveLeft,
        MoveCenter,
        MoveRight,
        Jump,
        MoveBack,
        Idle,
        AntibonusSkill,
        SupperHitSkill,
        RecoveryBricksSkill,
        FogSkill,
        Wait
    }

    public enum KingTriggerType
    {
        Default = 0,
        HealthValue = 1,
        BricksDestroyedCount = 2,
        TimeFromStartInSeconds = 3,
    }

    public enum ActionType
    {
        None = 0,
        Laught = 1,
        Anger = 2
    }
}

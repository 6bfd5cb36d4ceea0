/*
 * Level phases from Intro = 1 to Win = 6; 0 names no phase.
 */
namespace Welvalin.Level.Scenes.Scripts.Enums
{
    public enum LevelPhase
    {
        Intro = 1,
        SelectBall,
        Game,
        BallDied,
        Loose,
        Win
    }
}

/*
 * Level goal kinds numbered from 1: clear all bricks or remove the king.
 */
namespace Welvalin.UI
{
    public enum GoalType
    {
        RemoveAllBricks = 1,
        RemoveKing ,
    }
}

/*
 * Kinds of game state that a local notification condition can report, numbered 0 to 3.
 */
namespace Welvalin.App.Notifications.Local.Enums
{
    public enum LocalNotificationCondition 
    {
        Level1Completed = 0,
        ResourceBuildingsWorking = 1,
        ChestAvailable = 2,
        FirstNotificationSent = 3,
    }
}

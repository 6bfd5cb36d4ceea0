/*
 * Selects how strictly an Android notification's scheduled firing time is honoured.
 */
namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationExecuteMode
    {
        Inexact,
        Exact,
        ExactAndAllowWhileIdle
    }
}

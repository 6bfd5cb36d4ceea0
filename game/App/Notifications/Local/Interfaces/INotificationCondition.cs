/*
 * A notification condition reports its kind, whether it counts as positive, and whether it holds
 * now through IsSatisfied.
 */
namespace Welvalin.App.Notifications.Local.Interfaces
{
    using Welvalin.App.Notifications.Local.Enums;

    public interface INotificationCondition
    {
        LocalNotificationCondition Condition { get; }
        bool IsPositiveCondition { get; }
        bool IsSatisfied ();
    }
}

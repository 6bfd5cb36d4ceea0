/*
 * Carries the id and data string of a notification back to the app.
 */
namespace Assets.SimpleAndroidNotifications {
    public class NotificationCallback {
        /// <summary>
        /// Notification id
        /// </summary>
        public int Id;

        /// <summary>
        /// Data that was passed to SimpleAndroidNotifications.Notify
        /// </summary>
        public string Data;
    }
}

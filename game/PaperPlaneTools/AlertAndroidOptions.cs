/*
 * Android alert options whose Cancelable copies the static default at construction, so later
 * default changes leave existing instances alone.
 */
namespace PaperPlaneTools {
    /// <summary>
    /// Options used to create the Android native alert
    /// </summary>
	public class AlertAndroidOptions
    {
        public bool Cancelable { get; set; }
        public static bool DefaultCancelable = true;

        public AlertAndroidOptions() {
            Cancelable = DefaultCancelable;
        }
    }
}

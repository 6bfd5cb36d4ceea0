// Stand-in for PaperPlaneTools' native Alert: only the type that the shipped IAlertPlatformAdapter names; the game shows no alert.
namespace PaperPlaneTools
{
    public class Alert { }
}

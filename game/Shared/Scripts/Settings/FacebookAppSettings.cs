/*
 * Holds one Facebook app's name, app id and client token together.
 */
namespace Welvalin.Shared.Scripts.Settings
{
    public struct FacebookAppSettings
    {
        public string Name;
        public string AppId;
        public string ClientToken;
    }
}

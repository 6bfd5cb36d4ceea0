/*
 * Builds the ad platform; it always returns a new AppodealPlatform instance.
 */
using Welvalin.App.Advertising.AppodealPlatform;
using Welvalin.App.Advertising.Interfaces;

namespace Welvalin.App.Advertising
{
    public static class AdvPlatformFactory
    {
        public static IAdvertisingPlatform Create()
        {
            return new AppodealPlatform.AppodealPlatform();
        }
    }
}

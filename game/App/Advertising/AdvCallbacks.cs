/*
 * Optional hooks that a caller hands to AdvertisingManager; any of them may be null.
 */
using System;

namespace Welvalin.App.Advertising
{
    public class AdvCallbacks
    {
        public Action BeforeShowAdv;
        public Action AfterShowAdv;
        public Action OnSuccessShowed;
        public Action OnFailed;
    }
}

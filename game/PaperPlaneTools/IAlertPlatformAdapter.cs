/*
 * Platform-specific alert backend: show, dismiss, a dismiss callback, and named string events.
 */
namespace PaperPlaneTools
{
    using System;

    public interface IAlertPlatformAdapter
    {
        void SetOnDismiss(Action action);

        void Show(Alert alert);

        void Dismiss();

        void HandleEvent(string name, string value);
    }
}

/*
 * Contract for an ad provider. It covers initialisation, start and finish callbacks for
 * interstitials, and rewarded ads for a level or a map placement, with the right Show overload
 * picked at compile time by the placement enum's type. Each Show call takes hooks that run before
 * and after the ad, plus separate success and failure callbacks. It also covers readiness checks,
 * reloading, cancelling and interstitial display.
 */
namespace Welvalin.App.Advertising.Interfaces
{
    using System;

    public interface IAdvertisingPlatform
    {
        void Init();

        void InitIntersticialCallbacks(Action onStart,
                                       Action onFinish);

        void Show(AdvTypeOnLevel advPlacementType, 
                  Action onBeforeShowAdv,
                  Action onAfterShowAdv,
                  Action successCallback,
                  Action failedCallback);

        void Show(EpisodeAdvPlacement advPlacementType,
                  Action onBeforeShowAdv, 
                  Action onAfterShowAdv,
                  Action successCallback,
                  Action failedCallback);

        void Cancel();

        bool IsReady ();

        void ReloadAdv();

        bool ShowIntersitial(InterstitialType interstitialType, Action onAdClosed);
        void ShowDebugAd();
        void ShowDebugInterstitial();
    }

    public enum InterstitialType
    {
        LevelCompleted, 
        GameWaked
    }
}

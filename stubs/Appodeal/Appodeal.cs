// Stand-in for the Appodeal ads SDK (AppodealAds.Unity.Api/.Common): no ad is loaded unless a test sets LoadedAdTypes;
// a shown rewarded video is watched to its end, its listener told on the next frame.
using System;
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded(bool precache);
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(double amount, string name);
        void onRewardedVideoClosed(bool finished);
    }

    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int REWARDED_VIDEO = 128;

        public enum LogLevel { None, Debug, Verbose }

        static readonly Queue<Action> Pending = new Queue<Action>();

        public static int LoadedAdTypes { get; set; }
        public static IRewardedVideoAdListener RewardedVideoListener { get; private set; }
        public static readonly List<(int adType, string placement)> Shown = new List<(int, string)>();

        static Appodeal()
        {
            Engine.Updating += () =>
            {
                var count = Pending.Count;
                for (var index = 0; index < count; index++) Engine.Guard(Pending.Dequeue());
            };
            Engine.Resetting += () =>
            {
                Pending.Clear();
                LoadedAdTypes = 0;
                RewardedVideoListener = null;
                Shown.Clear();
            };
        }

        public static void setLogLevel(LogLevel logLevel) { }
        public static void disableLocationPermissionCheck() { }
        public static void disableWriteExternalStoragePermissionCheck() { }

        /// <summary>
        /// Empty in this stub, whereas the Appodeal SDK starts caching the given ad types; here an
        /// ad counts as loaded only when LoadedAdTypes says so.
        /// </summary>
        public static void initialize(string appKey, int adTypes) { }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => RewardedVideoListener = listener;

        public static bool isLoaded(int adTypes) => adTypes != 0 && (LoadedAdTypes & adTypes) == adTypes;

        public static bool show(int adTypes, string placement)
        {
            if (!isLoaded(adTypes)) return false;
            LoadedAdTypes &= ~adTypes;
            Shown.Add((adTypes, placement));
            var listener = RewardedVideoListener;
            if (adTypes == REWARDED_VIDEO && listener != null)
            {
                Pending.Enqueue(listener.onRewardedVideoShown);
                // The reward here is always 0 with an empty name, whereas Appodeal reports the
                // reward amount and currency configured for the placement.
                Pending.Enqueue(() => listener.onRewardedVideoFinished(0, ""));
                Pending.Enqueue(() => listener.onRewardedVideoClosed(true));
            }
            return true;
        }
    }
}

// Stand-in for PaperPlaneTools' Rate Box plug-in, as on an Android device: no native dialog; remembers each time it was shown.
using System;
using UnityEngine;

namespace PaperPlaneTools
{
    /// <summary>
    /// ForceShow shows no dialog and never calls onRate; it only counts the call and keeps the text
    /// settings and callback for the caller to read.
    /// </summary>
    public class RateBox
    {
        static RateBox _instance;

        static RateBox()
        {
            Engine.Resetting += () => _instance = null;
        }

        public static RateBox Instance => _instance ?? (_instance = new RateBox());

        public RateBoxStatistics Statistics { get; } = new RateBoxStatistics();
        public RateBoxTextSettings DefaultTextSettings { get; set; } = new RateBoxTextSettings();
        public int ShownCount { get; private set; }
        public RateBoxTextSettings ShownTextSettings { get; private set; }
        public Action RateCallback { get; private set; }

        public static string GetStoreUrl(string iosAppId, string androidPackageName)
        {
            // iosAppId is ignored.
            return "market://details?id=" + androidPackageName;
        }

        public void Init(string appUrl, RateBoxConditions conditions = null, RateBoxTextSettings textSettings = null, RateBoxSettings settings = null)
        {
            if (textSettings != null) DefaultTextSettings = textSettings;
        }

        public void ForceShow(Action onRate)
        {
            ShownCount++;
            ShownTextSettings = DefaultTextSettings;
            RateCallback = onRate;
        }
    }

    public class RateBoxConditions { }

    public class RateBoxStatistics
    {
        public bool DialogIsRated { get; set; }
    }

    public class RateBoxSettings
    {
        public bool UseIOSReview { get; set; }
    }

    public class RateBoxTextSettings
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string RateButtonTitle { get; set; }
        public string PostponeButtonTitle { get; set; }
        public string RejectButtonTitle { get; set; }
    }
}

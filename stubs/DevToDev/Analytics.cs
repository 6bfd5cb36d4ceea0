// Stand-in for the DevToDev analytics SDK (DevToDev.Analytics): sends nothing; keeps the events it was given.
using System.Collections.Generic;
using UnityEngine;

namespace DevToDev
{
    public class CustomEventParams
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

        public void AddParam(string key, string value) => Values[key] = value;
        public void AddParam(string key, long value) => Values[key] = value;
    }

    public static class Analytics
    {
        public static string AppKey { get; private set; }
        public static readonly List<(string name, CustomEventParams parameters)> Events = new List<(string, CustomEventParams)>();

        static Analytics()
        {
            Engine.Resetting += () =>
            {
                AppKey = null;
                Events.Clear();
            };
        }

        public static void Initialize(string appKey, string secretKey) => AppKey = appKey;

        public static void CustomEvent(string eventName) => CustomEvent(eventName, new CustomEventParams());

        public static void CustomEvent(string eventName, CustomEventParams eventParams) => Events.Add((eventName, eventParams));

        public static void LevelUp(int level)
        {
            var parameters = new CustomEventParams();
            parameters.AddParam("level", level);
            Events.Add(("LevelUp", parameters));
        }

        public static void RealPayment(string transactionId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
        {
            var parameters = new CustomEventParams();
            parameters.AddParam("transactionId", transactionId);
            parameters.AddParam("price", inAppPrice.ToString(System.Globalization.CultureInfo.InvariantCulture));
            parameters.AddParam("name", inAppName);
            parameters.AddParam("currency", inAppCurrencyISOCode);
            Events.Add(("RealPayment", parameters));
        }

        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
        {
            var parameters = new CustomEventParams();
            parameters.AddParam("purchaseId", purchaseId);
            parameters.AddParam("purchaseType", purchaseType);
            parameters.AddParam("purchaseAmount", purchaseAmount);
            parameters.AddParam("purchasePrice", purchasePrice);
            parameters.AddParam("purchaseCurrency", purchaseCurrency);
            Events.Add(("InAppPurchase", parameters));
        }
    }
}

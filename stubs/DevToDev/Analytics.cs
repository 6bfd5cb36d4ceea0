// Stand-in for the DevToDev analytics SDK (DevToDev.Analytics): sends nothing.
namespace DevToDev
{
    public class CustomEventParams
    {
        public void AddParam(string key, string value) { }
        public void AddParam(string key, long value) { }
    }

    /// <summary>
    /// Every call here is empty, so nothing is recorded or sent, unlike DevToDev's SDK.
    /// </summary>
    public static class Analytics
    {
        public static void Initialize(string appKey, string secretKey) { }

        public static void CustomEvent(string eventName) { }

        public static void CustomEvent(string eventName, CustomEventParams eventParams) { }

        public static void LevelUp(int level) { }

        public static void RealPayment(string transactionId, float inAppPrice, string inAppName, string inAppCurrencyISOCode) { }

        public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency) { }
    }
}

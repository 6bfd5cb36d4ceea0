// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): accepts only receipts that the
// store stand-in issued for a paid purchase; anything else is an invalid receipt.
using System;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    /// <summary>
    /// CrossPlatformValidator ignores its key and bundle arguments. It accepts a receipt only when
    /// its Store is GooglePlay and its TransactionID was issued by UnityPurchasing since the last
    /// Engine reset. It takes the product and date from that record and turns a malformed receipt
    /// into an IAPSecurityException.
    /// </summary>
    public enum GooglePurchaseState { Purchased = 0, Cancelled = 1, Refunded = 2 }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; }
        public string transactionID { get; }
        public string purchaseToken { get; }
        public DateTime purchaseDate { get; }
        public GooglePurchaseState purchaseState { get; }

        public GooglePlayReceipt(string productID, string transactionID, string purchaseToken, DateTime purchaseDate, GooglePurchaseState purchaseState)
        {
            this.productID = productID;
            this.transactionID = transactionID;
            this.purchaseToken = purchaseToken;
            this.purchaseDate = purchaseDate;
            this.purchaseState = purchaseState;
        }
    }

    // The key data that Unity IAP generates into a project; the stand-in store signs nothing, so there is none.
    public static class GooglePlayTangle
    {
        /// <summary>
        /// This empty key data is never read by the validator.
        /// </summary>
        public static byte[] Data() => Array.Empty<byte>();
    }

    public static class AppleTangle
    {
        public static byte[] Data() => Array.Empty<byte>();
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            try
            {
                using var receipt = JsonDocument.Parse(unityIAPReceipt);
                var store = receipt.RootElement.GetProperty("Store").GetString();
                var transactionId = receipt.RootElement.GetProperty("TransactionID").GetString();
                if (store != UnityPurchasing.StoreName || transactionId == null ||
                    !UnityPurchasing.Transactions.TryGetValue(transactionId, out var transaction))
                    throw new IAPSecurityException("Invalid receipt: not issued by the store");
                using var payload = JsonDocument.Parse(receipt.RootElement.GetProperty("Payload").GetString());
                using var data = JsonDocument.Parse(payload.RootElement.GetProperty("json").GetString());
                var token = data.RootElement.GetProperty("purchaseToken").GetString();
                var state = (GooglePurchaseState)data.RootElement.GetProperty("purchaseState").GetInt32();
                return new IPurchaseReceipt[] { new GooglePlayReceipt(transaction.productId, transactionId, token, transaction.date, state) };
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is System.Collections.Generic.KeyNotFoundException || e is ArgumentNullException)
            {
                throw new IAPSecurityException("Invalid receipt: " + e.Message);
            }
        }
    }
}

/*
 * Checks a Google Play purchase receipt locally with Unity IAP's CrossPlatformValidator. For a
 * completed purchase it hands a server validation request to the caller's onSuccess callback.
 * GenerateTeldevelRequestStructure rebuilds a receipt from the Google receipt fields and bundles
 * it with price, currency, transaction id and the player's current balances.
 */
using System;
using System.Globalization;
using Facebook.MiniJSON;
using Facebook.Unity;
using Welvalin.App.Server.Teldevel.Structures;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Welvalin.Shared.Scripts;

namespace Welvalin.Purchasing.Validators {
    public class GooglePlayPurchaseValidator : IPurchaseValidator {
        /// <summary>
        /// Only the first receipt returned is inspected: it must be a GooglePlayReceipt in the
        /// Purchased state, or the method returns false at once. An empty receipt list, or any
        /// exception from validation, from building the request or from onSuccess itself, is logged
        /// and also gives false.
        /// </summary>
        public bool Validate(PurchaseEventArgs args, ConfigurationBuilder configurationBuilder, Action<ValidatePurchaseRequestStructure> onSuccess) {
            try {
                var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Game.Config.AndroidPackageName);
                var receipts = validator.Validate(args.purchasedProduct.receipt);
                foreach (var productReceipt in receipts) {
                    var googleReceipt = productReceipt as GooglePlayReceipt;
                    if (googleReceipt == null || googleReceipt.purchaseState != GooglePurchaseState.Purchased) {
                        return false;
                    }

                    onSuccess.Invoke(GenerateTeldevelRequestStructure(productReceipt, args));
                    return true;
                }
            } catch (IAPSecurityException exception) {
                Debug.Log(exception.Message);
                Debug.Log("Invalid receipt, not unlocking content");
            } catch (Exception exception) {
                Debug.Log(exception.Message);
                Debug.Log("Invalid receipt, not unlocking content");
            }
            return false;
        }

        private ValidatePurchaseRequestStructure GenerateTeldevelRequestStructure(IPurchaseReceipt productReceipt, PurchaseEventArgs args) {
            var receipt = (GooglePlayReceipt) productReceipt;
            // The raw receipt text is parsed only to supply TransactionID when the validated
            // receipt has no transaction id.
            var oldAndroidReceipt = new JSONObject(args.purchasedProduct.receipt, -2, false, false);
            // The receipt field is left empty; the other fields copy the token, package, state,
            // purchase time and product id.
            var fakedReceipt = new JSONObject(JSONObject.Type.OBJECT);
            fakedReceipt.AddField("receipt", string.Empty);
            fakedReceipt.AddField("purchaseToken", receipt.purchaseToken);
            fakedReceipt.AddField("packageName", Game.Config.AndroidPackageName);
            fakedReceipt.AddField("purchaseState", (int) receipt.purchaseState);
            fakedReceipt.AddField("purchaseTime", Utilities.TotalSeconds(receipt.purchaseDate));
            fakedReceipt.AddField("productId", receipt.productID);
            // PriceReal uses the device's current culture, so the decimal separator follows the
            // user's locale. The rebuilt receipt is turned into text and passed through
            // Json.Serialize, which wraps it as a quoted JSON string, so ReceiptJsonObject holds
            // the receipt as a string value rather than a nested object. StatMetrics records the
            // player's balances at the moment the request is built.
            var request = new ValidatePurchaseRequestStructure {
                BundleId = productReceipt.productID,
                ClientTime = Game.CurrentUnixTimestamp(),
                Environment = 10,
                PayCurrency = args.purchasedProduct.metadata.isoCurrencyCode,
                PriceReal = args.purchasedProduct.metadata.localizedPrice.ToString(CultureInfo.CurrentCulture),
                ReceiptJsonObject = JSONObject.Create(Json.Serialize(fakedReceipt.ToString()), -2, false, false),
                ExtraInfo = string.Empty,
                TransactionId = productReceipt.transactionID ?? oldAndroidReceipt["TransactionID"].str,
                StatMetrics = new System.Collections.Generic.Dictionary<string, int> {
                    { "Coin", Game.Player.Coin },
                    { "Crystal", Game.Player.Crystal },
                    { "Elixir", Game.Player.Elixir },
                    { "Wood", Game.Player.Wood }
                }
            };
            return request;
        }
    }
}

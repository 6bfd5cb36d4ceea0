/*
 * Request payload for purchase validation, filled by the caller through public fields. ToJson maps
 * each field to the key the server expects, nests the integer metrics under "stat_metrics", and
 * chooses between a parsed receipt object and the raw receipt string.
 */
using System.Collections.Generic;

namespace Welvalin.App.Server.Teldevel.Structures
{
    public class ValidatePurchaseRequestStructure
    {
        public int ClientTime;
        public string PriceReal;
        public int Environment;
        public string PayCurrency;
        public string BundleId;
        public string Receipt;
        public JSONObject ReceiptJsonObject;
        public string TransactionId;
        public string ExtraInfo;

        /// <summary>
        /// Starts empty so ToJson always writes a "stat_metrics" object, even when no metrics were
        /// added.
        /// </summary>
        public Dictionary<string, int> StatMetrics = new Dictionary<string, int>();


        public JSONObject ToJson()
        {
            var savedData = new JSONObject(JSONObject.Type.OBJECT);

            var statisticJson = new JSONObject(JSONObject.Type.OBJECT);

            // Each metric becomes an integer field of the nested object: for example {"a": 1}
            // gives "stat_metrics": {"a": 1}.
            foreach (var kv in StatMetrics)
            {
                statisticJson.AddField(kv.Key, kv.Value);
            }

            savedData.AddField("stat_metrics", statisticJson);
            savedData.AddField("t_cl_act", ClientTime);
            savedData.AddField("price_real", PriceReal);
            savedData.AddField("environment", Environment);
            savedData.AddField("pay_currency", PayCurrency);
            savedData.AddField("name_bundle", BundleId);

            // A parsed receipt object is preferred; otherwise the raw Receipt string is sent under
            // the same "ext_receipt" key.
            if (ReceiptJsonObject != null)
            {
                savedData.AddField("ext_receipt", ReceiptJsonObject);
            }
            else
            {
                savedData.AddField("ext_receipt", Receipt);
            }

            savedData.AddField("ext_transact", TransactionId);

            // "extra_info" is left out when ExtraInfo is null or empty; all the other keys are
            // always written.
            if (!string.IsNullOrEmpty(ExtraInfo))
            {
                savedData.AddField("extra_info", ExtraInfo);
            }


            return savedData;
        }
    }
}

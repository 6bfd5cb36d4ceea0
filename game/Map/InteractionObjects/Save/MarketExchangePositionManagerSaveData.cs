/*
 * Holds a snapshot of the marketplace exchange manager for saving: the name of the current
 * exchange position, the time it started and the names of finished positions. The parameterless
 * constructor gives empty defaults, and the manager constructor chains to it before copying the
 * three values over. ToJson writes them to a JSON object.
 */
using System.Collections.Generic;
using Welvalin.Map.InteractionObjects.Models;

namespace Welvalin.Map.InteractionObjects.Save
{
    public class MarketExchangePositionManagerSaveData
    {
        public string CurrentExchangePositionName;
        public int ExchangeStartedTime;
        public List<string> ExchangeFinishedPositions;
        
        public MarketExchangePositionManagerSaveData()
        {
            CurrentExchangePositionName = string.Empty;
            ExchangeStartedTime = 0;
            ExchangeFinishedPositions = new List<string>();
        }

        public MarketExchangePositionManagerSaveData(MarketExchangePositionManager manager) : this()
        {
            CurrentExchangePositionName = manager.CurrentExchangePositionName;
            ExchangeStartedTime = manager.ExchangeStartedTime;
            ExchangeFinishedPositions = manager.ExchangeFinishedPositions;
        }

        public JSONObject ToJson()
        {
            var jsonObj = new JSONObject(JSONObject.Type.OBJECT);

            jsonObj.AddField("CurrentExchangePositionName", CurrentExchangePositionName);
            jsonObj.AddField("ExchangeStartedTime", ExchangeStartedTime);
            
            // Finished position names become a JSON array of strings in list order; an empty list
            // still writes an empty array.
            var jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            foreach (var finishedPosition in ExchangeFinishedPositions)
            {
                jsonArray.Add(finishedPosition);
            }
            
            jsonObj.AddField("ExchangeFinishedPositions", jsonArray);
            
            return jsonObj;
        }
    }
}

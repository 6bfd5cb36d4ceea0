/*
 * Tracks the single resource exchange that can run at a time across all market places.
 * StartExchange takes the From resources and records the position name and a Unix start time.
 * Status and time left are worked out from those two fields against the current time.
 * FinishExchange pays out To, marks non-revolving positions as done and resets both fields.
 * Positions are looked up by name among the unlocked levels of Working market places, with
 * finished ones skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Json;
using Welvalin.Map.InteractionObjects.Models;
using Welvalin.Map.InteractionObjects.Save;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Utils;

namespace Welvalin.Map.InteractionObjects.Models
{
    public class MarketExchangePositionManager
    {
        /// <summary>
        /// An empty string means no exchange; IsExchanging also needs ExchangeStartedTime to be
        /// non-zero.
        /// </summary>
        public string CurrentExchangePositionName;
        public int ExchangeStartedTime;
        /// <summary>
        /// Names of completed non-revolving positions, which GetAllMarketPlacePositions leaves out.
        /// The save constructor stores the saved list reference itself.
        /// </summary>
        public List<string> ExchangeFinishedPositions;

        public Action OnExchangeStart = () => { };

        public MarketExchangePositionManager()
        {
            ExchangeStartedTime = 0;
            CurrentExchangePositionName = string.Empty;
            ExchangeFinishedPositions = new List<string>();
        }

        public MarketExchangePositionManager(MarketExchangePositionManagerSaveData saveData) : this()
        {
            ExchangeStartedTime = saveData.ExchangeStartedTime;
            CurrentExchangePositionName = saveData.CurrentExchangePositionName;
            ExchangeFinishedPositions = saveData.ExchangeFinishedPositions;
        }

        public MarketPlaceExchangeStatus GetStatus()
        {
            if (!IsExchanging())
                return MarketPlaceExchangeStatus.None;
            // Example: started at 1000 with a position Time of 300, at now 1250 there are 50
            // seconds left and the status is Exchanging; from 1300 on it is Finished.
            return GetExchangeTimeLeft() <= 0 ? MarketPlaceExchangeStatus.Finished : MarketPlaceExchangeStatus.Exchanging;
        }

        public bool IsExchanging()
        {
            // Both fields must be set; clearing either one makes the manager idle.
            return CurrentExchangePositionName != string.Empty && ExchangeStartedTime != 0;
        }
        public bool IsExchangingFinished()
        {
            return GetStatus() == MarketPlaceExchangeStatus.Finished;
        }

        public int GetExchangeTimeLeft()
        {
            if (!IsExchanging())
                return 0;
            // Goes negative once the time has passed, and GetStatus compares the result with zero.
            return ExchangeStartedTime + GetCurrentExchangePositionInfo().Time - Game.CurrentUnixTimestamp();
        }

        public MarketPlaceExchangePosition GetCurrentExchangePositionInfo()
        {
            if (!IsExchanging())
                return null;

            return GetPositionByName(CurrentExchangePositionName);
        }

        public int GetCurrentExchangePositionResourceCount()
        {
            var exchangePosition = GetCurrentExchangePositionInfo();

            if (exchangePosition == null)
                return 0;

            return exchangePosition.To.Count;
        }

        public MarketPlaceExchangePosition[] GetAllMarketPlacePositions()
        {
            var result = new List<MarketPlaceExchangePosition>();

            var marketPlaces =
                Game.MapManager.GetInteractionObjectsByBuildingType(InteractionObjectType.MarketPlace);

            foreach (InteractionBaseObject marketplaceBase in marketPlaces)
            {
                var marketPlace = (MarketPlaceObject)marketplaceBase;

                // Market places that are not Working offer no positions.
                if (marketPlace.Status != InteractionObjectStatus.Working)
                    continue;

                for (var i = 0; i < marketPlace.GetSettings().Levels.Length; i++)
                {
                    // Levels 0 up to and including the current Level give positions; with Level 1,
                    // only indices 0 and 1 are read.
                    if (i > marketPlace.Level)
                        break;

                    result.AddRange(marketPlace.GetSettings().Levels[i].Positions
                        .Where(position => !ExchangeFinishedPositions.Contains(position.Name)));
                }
            }

            return result.ToArray();
        }

        public MarketPlaceExchangePosition GetPositionByName(string name)
        {
            var positions = GetAllMarketPlacePositions();
            if (positions == null) return null;
            var marketPlaceExchangePositions = GetAllMarketPlacePositions();
            if (marketPlaceExchangePositions != null)
                return marketPlaceExchangePositions.FirstOrDefault(p => p.Name == name);

            return null;
        }


        public void StartExchange(string name)
        {
            if (IsExchanging())
                return;

            // An unknown or already finished name makes the call do nothing.
            var exchange = Game.MapManager.MarketExchangePositionManager.GetPositionByName(name);

            if (exchange == null) return;
            // If the player cannot pay the From cost, nothing is recorded and the manager stays
            // idle.
            if (!Game.Player.TakeResources(exchange.From))
                return;

            ExchangeStartedTime = Game.CurrentUnixTimestamp();
            CurrentExchangePositionName = name;

            OnExchangeStart.Invoke();
        }

        public void FinishExchange()
        {
             // Does not check the remaining time; the caller decides that the exchange is over.
             var position = GetCurrentExchangePositionInfo();
            Game.Player.AddResources(position.To.Resource, position.To.Count);

            // Revolving positions stay on offer and can be exchanged again.
            if (!position.Revolving)
                ExchangeFinishedPositions.Add(CurrentExchangePositionName);

            // Clearing both fields returns to idle, so StartExchange will accept a new exchange.
            CurrentExchangePositionName = string.Empty;
            ExchangeStartedTime = 0;

            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new MarketplaceExchangeFinished());
        }
    }
}

/*
 * Portal condition that holds when the house with the serialized level id exists on the map and
 * reports itself opened.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models.Portal.Conditions
{
    [System.Serializable]
    public class LevelCleanedCondition : AbstractPortalStateCondition
    {
        [SerializeField] 
        private int _levelId;

        public LevelCleanedCondition()
        {
            
        }

        public override PortalStateConditionType PortalStateConditionType
        {
            get
            {
                return PortalStateConditionType.LevelCleaned;
            }
        }


        public int LevelId
        {
            get
            {
                return this._levelId;
            }
            set
            {
                this._levelId = value;
            }
        }

        public override bool IsSatisfied()
        {
            // An unknown id gives null and the condition is false. The check runs again on every
            // call, so the result tracks the map's current state.
            var houseModel = Game.MapManager.GetHouseById(LevelId);
            
            return houseModel != null && houseModel.IsOpened();
        }
    }
}

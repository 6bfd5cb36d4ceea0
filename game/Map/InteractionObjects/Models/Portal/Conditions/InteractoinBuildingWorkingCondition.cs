/*
 * Portal condition that holds when a chosen interaction object on the map is Working. Unity
 * serializes the alias, so it can be set in the inspector through PortalStateItem.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models.Portal.Conditions
{
    //класс для добавления интерактивных объектов в PortalConditions
    [System.Serializable]
    public class InteractoinBuildingWorkingCondition : AbstractPortalStateCondition
    {
        [SerializeField] private InteractionObjectAlias _objectAlias;
        
        public InteractoinBuildingWorkingCondition()
        {
            
        }

        public InteractionObjectAlias ObjectAlias
        {
            get
            {
                return this._objectAlias;
            }
            set
            {
                this._objectAlias = value;
            }
        }

        public override PortalStateConditionType PortalStateConditionType
        {
            get
            {
                return PortalStateConditionType.InteractionBuildingWorking;
            }
        }

        /// <summary>
        /// An alias with no object on the map counts as not satisfied instead of failing.
        /// </summary>
        public override bool IsSatisfied()
        {
            var building = Game.MapManager.GetInteractionObjectByAlias(this.ObjectAlias);
            return building != null && building.IsWorking();
        }
    }
}

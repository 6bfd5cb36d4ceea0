/*
 * Serializable portal state entry made of an id, a dialog id and a condition chosen by
 * ConditionType. Both condition objects are kept and serialized, but Condition reads and writes
 * only the one that matches the current type. Switching the type therefore keeps the other
 * condition's settings.
 */
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.InteractionObjects.Models.Portal.Conditions;
using System;
using UnityEngine;

namespace Welvalin.Map.InteractionObjects.Models.Portal

{   //класс для хранения состояния портала
    [Serializable]
    public class PortalStateItem
    {
        /// <summary>
        /// The value that PortalModel.GetStateItemByStateId matches against.
        /// </summary>
        [SerializeField] private int _id;

        [SerializeField]
        private PortalStateConditionType _conditionType;

        [SerializeField]
        private InteractoinBuildingWorkingCondition _interactoinBuildingWorkingCondition;

        [SerializeField]
        private LevelCleanedCondition _levelCleanedCondition;

        [SerializeField]
        private int _dialogId;

        public PortalStateItem()
        {

            // New items default to a level-cleaned condition. Both condition fields are created,
            // so neither is null whichever type is picked later.
            this._conditionType = PortalStateConditionType.LevelCleaned;
            this._levelCleanedCondition = new LevelCleanedCondition();
            this._interactoinBuildingWorkingCondition = new InteractoinBuildingWorkingCondition();
        }

        public int Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }
        
        public PortalStateConditionType ConditionType
        {
            get
            {
                return _conditionType;
            }

            set
            {
                _conditionType = value;
            }
        }

        public AbstractPortalStateCondition Condition
        {
            get
            {
                // Any other condition type yields null.
                switch (ConditionType)
                {

                    case PortalStateConditionType.LevelCleaned:
                        return _levelCleanedCondition;
                    case PortalStateConditionType.InteractionBuildingWorking:
                        return _interactoinBuildingWorkingCondition;

                    default:
                        return null;
                }
            }
            set
            {
                // The value must be the class that matches the current ConditionType or the cast
                // throws, so set ConditionType first. For other types the value is dropped.
                switch (ConditionType)
                {
                    case PortalStateConditionType.LevelCleaned:
                        _levelCleanedCondition = (LevelCleanedCondition) value;
                        break;
                    case PortalStateConditionType.InteractionBuildingWorking:
                        _interactoinBuildingWorkingCondition = (InteractoinBuildingWorkingCondition) value;
                        break;
                }
            }
        }

        public int DialogId
        {
            get
            {
                return this._dialogId;
            }
            set
            {
                _dialogId = value;
              
            }
        }
    }
}

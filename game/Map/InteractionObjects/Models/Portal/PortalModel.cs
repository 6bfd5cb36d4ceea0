/*
 * Unity component that turns a configured list of state items into a portal state number. Each
 * item holds one condition, and the state is the number of conditions that currently hold. Refresh
 * stores the new count and raises OnStateChanged only when the count changes, while IsWorking
 * needs every condition to hold.
 */
using System.Linq;
using Welvalin.Shared.Library;
using UnityEngine.Serialization;
using Welvalin.Map.InteractionObjects.Models.Portal.Conditions;

namespace Welvalin.Map.InteractionObjects.Models.Portal
{
    //Класс описывающий состояния портала
    [System.Serializable]
    public class PortalModel : UnityEngine.MonoBehaviour
    {
        [UnityEngine.SerializeField] 
        private PortalStateItem[] _stateItems;

        public QAction<int> OnStateChanged = new QAction<int>();

        /// <summary>
        /// Starts at 0 and changes only through Refresh, so it is out of date until Refresh is
        /// called.
        /// </summary>
        private int _state;

        public PortalModel()
        {
        }

        public PortalStateItem[] StateItems
        {
            get
            {
                return _stateItems;
            }
            set
            {
                _stateItems = value;
            }
        }

        public int State
        {
            get
            {
                return _state;
            }

            private set
            {
                if (this.State == value)
                {
                    return;
                }

                _state = value;

                this.OnStateChanged.Invoke(_state);
            }
        }

        public void Refresh()
        {
            this.State = this.CalculateState();
        }
        
        /// <summary>
        /// подсчет состояния портала
        /// </summary>
        public int CalculateState()
        {
            // This is a count, not the index of an item: with three items where only the first and
            // third hold, the state is 2.
            return this.StateItems.Count(x => x.Condition.IsSatisfied());
        }

       
        /// <summary>
        /// получения состояния портала
        /// </summary>
        public PortalStateItem GetStateItemByStateId(int stateId)
        {
            // Matches the stored Id values and returns null when none match.
            return this.StateItems.FirstOrDefault(s => s.Id == stateId);
        }
        
        /// <summary>
        /// проверка работоспособности и состояния портала
        /// </summary>
        public bool IsWorking()
        {
            // Returns true when StateItems is empty.
            return StateItems.All(s => s.Condition.IsSatisfied());
        }
    }
}

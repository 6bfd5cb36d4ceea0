using Welvalin.Map.InteractionObjects.Enums;

namespace Welvalin.Map.InteractionObjects.Models.Portal.Conditions
{
    [System.Serializable]
    public abstract class AbstractPortalStateCondition
    {
        public abstract PortalStateConditionType PortalStateConditionType { get; }

        //Метод для проверки условия, возвращает true если условие выполнено
        public abstract bool IsSatisfied();
    }
}

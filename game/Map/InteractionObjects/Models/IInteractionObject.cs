/*
 * An interaction object can be switched to the damaged state or the working state.
 */
namespace Welvalin.Map.InteractionObjects.Models
{
    public interface IInteractionObject
    {
        void SetDamaged();
        void SetWorking();
    }
}

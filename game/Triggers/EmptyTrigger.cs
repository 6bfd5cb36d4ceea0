/*
 * A trigger that counts as fired from construction, never listens, and reports fired whatever the
 * saved state says.
 */
namespace Welvalin.Triggers
{
    public class EmptyTrigger : Trigger
    {
        public EmptyTrigger()
        {   
            _isTriggered = true;
            Type = TriggerType.None;
        }

        public override void BindListener()
        {}

        public override bool GetRealIsTiggered(bool triggerFromSave)
        {
            return true;
        }
    }
}

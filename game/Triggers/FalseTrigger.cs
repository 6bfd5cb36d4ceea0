/*
 * A trigger that never fires: it starts unfired, registers no listener, and reports unfired
 * whatever the saved state says.
 */
namespace Welvalin.Triggers
{
    public class FalseTrigger : Trigger
    {
        public FalseTrigger()
        {   
            _isTriggered = false;
            Type = TriggerType.False;
        }

        public override void BindListener()
        {}

        public override bool GetRealIsTiggered(bool triggerFromSave)
        {
            return false;
        }
    }
}

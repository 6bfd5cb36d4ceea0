/*
 * Serializable record for one king state: an id, a trigger type with its condition value, a brick
 * config, an action and an accepted flag. ToJson writes each field under its own name through
 * nameof, with both enums stored as their integer values.
 */
using System;
using Welvalin.Shared.Scripts.Save.Base;

namespace Welvalin.Bricks.King
{
    [Serializable]
    public class KingState
    {
        public int Id;
        public KingTriggerType KingTriggerType;
        public int ConditionValue;

        public KingBrickConfigData KingBrickConfigData;
        public ActionType Action;

        public bool IsAccepted;

        public JSONObject ToJson()
        {
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);

            jsonObject.AddField(nameof(Id), Id);
            jsonObject.AddField(nameof(KingTriggerType), (int) KingTriggerType);
            jsonObject.AddField(nameof(ConditionValue), ConditionValue);
            jsonObject.AddField(nameof(KingBrickConfigData), KingBrickConfigData.ToJson());
            jsonObject.AddField(nameof(Action), (int) Action);
            jsonObject.AddField(nameof(IsAccepted), IsAccepted);
            return jsonObject;
        }
    }
}

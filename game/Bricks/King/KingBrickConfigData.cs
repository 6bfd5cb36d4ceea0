/*
 * Serializable behaviour of the king for one KingState: the cycle of states it plays in order, the
 * walking speed range, the pause of Idle/Wait and the area ids its fog and recovery skills use
 * (-1 means none). Read from the level JSON by JsonUtility; ToJson writes each field by name.
 */
using System;
using Welvalin.Shared.Scripts.Save.Base;

namespace Welvalin.Bricks.King
{
    [Serializable]
    public class KingBrickConfigData
    {
        public State[] States = new State[0];
        public float SpeedMin = 4;
        public float SpeedMax = 6;
        public float WaitTime = 1;
        public int FogAreaId = -1;
        public int RecoveryAreaId = -1;

        public JSONObject ToJson()
        {
            JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
            JSONObject states = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < States.Length; i++)
            {
                states.Add((int) States[i]);
            }

            jsonObject.AddField(nameof(States), states);
            jsonObject.AddField(nameof(SpeedMin), SpeedMin);
            jsonObject.AddField(nameof(SpeedMax), SpeedMax);
            jsonObject.AddField(nameof(WaitTime), WaitTime);
            jsonObject.AddField(nameof(FogAreaId), FogAreaId);
            jsonObject.AddField(nameof(RecoveryAreaId), RecoveryAreaId);
            return jsonObject;
        }
    }

    [Serializable]
    public class KingBrickConfig
    {
        public KingState[] KingStates = new KingState[0];
    }
}

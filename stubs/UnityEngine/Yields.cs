// Stand-in for UnityEngine's coroutine yield instructions; UnityEngine.Engine's coroutine runner interprets them.

namespace UnityEngine
{
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>
    /// It has no progress value, which Unity's AsyncOperation reports.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

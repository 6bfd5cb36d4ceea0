/*
 * Base for debug panels; DebugPanel sets FontSize and calls DrawGui each OnGUI.
 */
using UnityEngine;

namespace Welvalin.App.DebugInfo {
    public abstract class DebugInfoObject : MonoBehaviour {
        public int FontSize { get; set; }

        public abstract void DrawGui(float offset);
    }
}

/*
 * Toggles a DebugPanel with a long press when Config.IsDebugInfoEnabled is set, and otherwise
 * disables itself in Awake. A pointer down starts a timer and Update adds frame time to it. Once
 * the timer passes one second, the DebugPanel found in the scene is switched on or off. Releasing
 * earlier cancels the toggle, and nothing happens if no DebugPanel exists.
 */
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Welvalin.App.DebugInfo {
    public class DebugInfoEnabler : MonoBehaviour, IPointerUpHandler, IPointerDownHandler {
        /// <summary>
        /// A value of -1 means no press is being timed. Resetting it to -1 after a toggle means one
        /// hold toggles only once.
        /// </summary>
        float _longTapTimer = -1;

        void Awake() {
            if (!Config.IsDebugInfoEnabled) {
                enabled = false;
            }
        }

        void Update() {
            if (_longTapTimer < 0) {
                return;
            }

            _longTapTimer += Time.deltaTime;

            if (_longTapTimer > 1) {
                _longTapTimer = -1;
                var debugPanel = FindObjectOfType<DebugPanel>();
                if (debugPanel == null) {
                    return;
                }
                debugPanel.enabled = !debugPanel.enabled;
            }
        }

        public void OnPointerUp(PointerEventData eventData) {
            _longTapTimer = -1;
        }

        public void OnPointerDown(PointerEventData eventData) {
            if (!Config.IsDebugInfoEnabled) {
                return;
            }

            _longTapTimer = 0;
        }
    }
}

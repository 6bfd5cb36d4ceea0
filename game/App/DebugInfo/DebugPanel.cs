/*
 * Builds and shows the debug panels only when Config.IsDebugInfoEnabled is set. Awake destroys
 * existing DebugInfoObject components, creates the log and cheat panels from their prefabs, gives
 * them a screen-scaled font size and keeps this object across scene loads. The component ends
 * Awake disabled in every case, so OnGUI runs only after DebugInfoEnabler turns it on. OnGUI draws
 * one button per panel and the selected panel below them, and switches touch input off while a
 * panel is open.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Welvalin.App.DebugInfo {
    public class DebugPanel : MonoBehaviour {
        enum PanelType {
            None,
            Log,
            Cheat
        }

        [SerializeField]
        GameObject _loggerPrefab;

        [SerializeField]
        GameObject _cheatPanelPrefab;

        const float UiBaseScreenHeight = 1024f;

        PanelType _type;
        readonly Dictionary<PanelType, DebugInfoObject> _panels = new Dictionary<PanelType, DebugInfoObject>();

        int _fontSize = 30;

        /// <summary>
        /// Scales a size designed for a 1024-pixel-high screen. For example, 25 on a 2048-high
        /// screen gives 50, and on a 768-high screen gives 18.75, which rounds to 19.
        /// </summary>
        int GetScaledFontSize(int baseFontSize) {
            var scaleFactor = Screen.height / UiBaseScreenHeight;
            var scaledFontSize = Mathf.RoundToInt(baseFontSize * scaleFactor);
            return scaledFontSize;
        }

        void Awake() {
            _fontSize = GetScaledFontSize(25);

            if (Shared.Scripts.Game.Config.IsDebugInfoEnabled) {
                Initialize();
                DontDestroyOnLoad(this);
            }

            enabled = false;
        }

        void Initialize() {
            foreach (var debugInfoObject in FindObjectsOfType<DebugInfoObject>()) {
                Destroy(debugInfoObject);
            }

            // The key checks keep Dictionary.Add from throwing on a duplicate. A missing prefab
            // leaves out both its panel and its button.
            if (_loggerPrefab != null && !_panels.ContainsKey(PanelType.Log)) {
                _panels.Add(PanelType.Log, Instantiate(_loggerPrefab).GetComponent<DebugInfoObject>());
            }

            if (_cheatPanelPrefab != null && !_panels.ContainsKey(PanelType.Cheat)) {
                _panels.Add(PanelType.Cheat, Instantiate(_cheatPanelPrefab).GetComponent<DebugInfoObject>());
            }

            foreach (var pair in _panels) {
                pair.Value.FontSize = _fontSize;
            }
        }

        void OnGUI() {
            // Each button takes a fifth of the screen width and half that in height, e.g. 216 by
            // 108 on a 1080-wide screen. The open panel is drawn from that height down.
            var buttonWidth = Screen.width * 0.2f;
            var buttonHeigth = buttonWidth / 2;
            if (_type != PanelType.None) {
                _panels[_type].DrawGui(buttonHeigth);
            }

            var style = new GUIStyle("button") { fontSize = _fontSize, wordWrap = true, normal = { textColor = Color.white } };

            var index = 0;
            foreach (var pair in _panels) {
                // The selected panel's button reads X. Clicking it selects None and gives touch
                // input back, while clicking another button switches to that panel.
                if (GUI.Button(new Rect(index * buttonWidth, 0, buttonWidth, buttonHeigth), _type != pair.Key ? pair.Key.ToString() : "X", style)) {
                    _type = (_type != pair.Key) ? pair.Key : PanelType.None;
                    if (_type == PanelType.None) {
                        TouchInputSwitcher.EnableInputForDebug();
                    } else {
                        TouchInputSwitcher.DisableInputForDebug();
                    }
                    return;
                }
                index++;
            }
        }
    }
}

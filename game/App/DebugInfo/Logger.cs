/*
 * Collects every Unity log message received while enabled into a rich-text buffer colored by log
 * type, keeps stack traces in a second buffer, and survives scene loads. DrawGui shows the newest
 * 10000 characters in a scroll view below the debug buttons. Below the scroll view it adds an
 * autoscroll toggle and two filters, where DevToDev keeps only lines containing that text.
 * Autoscroll pins the view to the bottom by setting the scroll position to float.MaxValue, and a
 * real scroll by the user switches it off.
 */
using System;
using System.Text;
using UnityEngine;

namespace Welvalin.App.DebugInfo {
    public class Logger : DebugInfoObject {
        enum LogFilter {
            None,
            DevToDev
        }

        LogFilter _logFilter;
        readonly StringBuilder _output = new StringBuilder();
        readonly StringBuilder _stack = new StringBuilder();
        Vector2 _scrollPosition = Vector2.zero;
        bool _autoscroll = true;

        void Awake() {
            DontDestroyOnLoad(this);
        }

        void OnEnable() {
            // Adding the handler in OnEnable and removing it in OnDisable keeps exactly one
            // subscription per enabled period.
            Application.logMessageReceived += HandleLog;
        }

        void OnDisable() {
            Application.logMessageReceived -= HandleLog;
        }

        /// <summary>
        /// Each message starts on a new line. Assert gets no color tag, so the second switch closes
        /// a tag only for the types that opened one. An unlisted LogType throws.
        /// </summary>
        void HandleLog(string logString, string stackTrace, LogType type) {
            _output.Append("\n");
            switch (type) {
                case LogType.Error:
                    _output.Append("<color=red>");
                    break;
                case LogType.Warning:
                    _output.Append("<color=orange>");
                    break;
                case LogType.Log:
                    _output.Append("<color=yellow>");
                    break;
                case LogType.Assert:
                    break;
                case LogType.Exception:
                    _output.Append("<color=red>");
                    break;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }

            _output.Append(logString);

            switch (type) {
                case LogType.Error:
                case LogType.Warning:
                case LogType.Log:
                case LogType.Exception:
                    _output.Append("</color>");
                    break;
                case LogType.Assert:
                    break;
            }

            _stack.Append("\n");
            _stack.Append(stackTrace);

            if (_autoscroll) {
                ScroolDown();
            }
        }

        public override void DrawGui(float offset) {
            var scrollbarWidth = Screen.width * 0.05f;
            GUI.skin.verticalScrollbar.fixedWidth = scrollbarWidth;
            GUI.skin.verticalScrollbarThumb.fixedWidth = scrollbarWidth;

            var txt = _output.ToString();
            // Keeps only the tail, e.g. 25000 characters become characters 15000 to 24999.
            if (txt.Length > 10000)
                txt = txt.Substring(txt.Length - 10000, 10000);

            // Lines are split on both \r and \n, and only those containing DevToDev are kept.
            if (_logFilter != LogFilter.None) {
                var lines = txt.Split('\r', '\n');
                var builder = new StringBuilder();
                foreach (var line in lines) {
                    if (line.Contains("DevToDev")) {
                        builder.Append(line);
                        builder.Append('\n');
                    }
                    txt = builder.ToString();
                }
            }

            var content = new GUIContent(txt);
            var style = new GUIStyle { fontSize = FontSize, wordWrap = true, normal = { textColor = Color.white } };
            var buttonStyle = new GUIStyle("button") { fontSize = FontSize, wordWrap = true };

            float boxPos = offset;

            GUI.Box(new Rect(0f, offset, Screen.width, Screen.height), string.Empty);

            GUILayout.BeginArea(new Rect(0f, boxPos, Screen.width, Screen.height - boxPos));

            var prevScrollPosition = _scrollPosition;
            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
            // If the previous position was the float.MaxValue set by ScroolDown, a jump to the
            // real bottom is expected and ignored. Otherwise a move of more than 1 means the user
            // scrolled. That turns autoscroll off and closes the scroll view and the area early,
            // so the rest of this call is skipped.
            if (Math.Abs(prevScrollPosition.y - float.MaxValue) > float.Epsilon && Vector2.Distance(prevScrollPosition, _scrollPosition) > 1f) {
                _autoscroll = false;
                GUILayout.EndScrollView();
                GUILayout.EndArea();
                return;
            }

            GUILayout.Label(content, style);

            GUILayout.EndScrollView();

            var wasAutoscroll = _autoscroll;
            if (GUILayout.Button("Autoscroll " + (_autoscroll ? "enabled" : "disabled"), buttonStyle)) {
                _autoscroll = !_autoscroll;
            }
            // Turning autoscroll back on jumps straight to the bottom instead of waiting for the
            // next log message.
            if (wasAutoscroll != _autoscroll && _autoscroll) {
                ScroolDown();
            }

            GUILayout.Label("Filters:");
            GUILayout.BeginHorizontal();

            if (GUILayout.Button("None", buttonStyle)) {
                _logFilter = LogFilter.None;
            } else if (GUILayout.Button("DevToDev", buttonStyle)) {
                _logFilter = LogFilter.DevToDev;
            }

            GUILayout.EndHorizontal();

            GUILayout.EndArea();
        }

        void ScroolDown() {
            _scrollPosition.y = float.MaxValue;
        }
    }
}

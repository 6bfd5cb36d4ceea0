/*
 * Two editor-side enums: the target build platforms, and which page an editor window shows (a
 * choice screen, analytics or notifications).
 */
namespace DTDEditor
{
    using UnityEditor;
    using UnityEngine;

    [System.Serializable]
    public enum DTDPlatform
    {
        Android,
        iOS,
        MacOS,
        Windows,
        WebGL,
        WinStore
    }

    [System.Serializable]
    public enum DTDEditorWindow
    {
        Choise,
        Analytics,
        Notifications
    }
}

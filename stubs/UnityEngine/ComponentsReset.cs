// Part of the engine stand-in: clears the static state of the component and value stand-ins when Engine.Reset runs.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class ComponentsReset
    {
        [ModuleInitializer]
        internal static void Register() => Engine.Resetting += () =>
        {
            Input.KeysDown.Clear();
            AndroidJavaObject.Calls.Clear();
            Physics.ClearIgnored();
            GUI.skin = new GUISkin();
        };
    }
}

// Stand-in for the UnityEditor namespace, which the game names in a using directive only; there is no editor.
namespace UnityEditor
{
    public static class EditorApplication { }
}

// Stand-in for the UnityEngine.Networking namespace, named in a using directive only; there is no network.
namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}

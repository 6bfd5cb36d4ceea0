// Stand-in for TextMesh Pro's text components (TMP_Text, TextMeshProUGUI, TextMeshPro), TMP_FontAsset and
// TMPro_ExtensionMethods, the names the game's own TMPro folder does not define: nothing is drawn; text, colour and
// size are held to be read back.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : Object { }

    public abstract class TMP_Text : MaskableGraphic
    {
        string _text = "";
        public string text { get => _text; set => _text = value ?? ""; }
        public float fontSize { get; set; } = 36f;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public static class TMPro_ExtensionMethods
    {
        // Equal when the components agree after scaling by accuracy and truncating.
        public static bool Compare(this Vector3 v1, Vector3 v2, int accuracy) =>
            (int)(v1.x * accuracy) == (int)(v2.x * accuracy) && (int)(v1.y * accuracy) == (int)(v2.y * accuracy) &&
            (int)(v1.z * accuracy) == (int)(v2.z * accuracy);

        public static bool Compare(this Quaternion q1, Quaternion q2, int accuracy) =>
            (int)(q1.x * accuracy) == (int)(q2.x * accuracy) && (int)(q1.y * accuracy) == (int)(q2.y * accuracy) &&
            (int)(q1.z * accuracy) == (int)(q2.z * accuracy) && (int)(q1.w * accuracy) == (int)(q2.w * accuracy);
    }
}

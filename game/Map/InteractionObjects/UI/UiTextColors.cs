/*
 * Builds a colored "current/needed" count string in TextMeshPro rich text from three fixed hex
 * colors.
 */
using Welvalin.Shared.Utils;

namespace Welvalin.Map.InteractionObjects.UI
{
    public class UiTextColors
    {
        public const string DefaultText = "756E69";
        public const string EnoughResources = "00C024";
        public const string NotEnoughResources = "C4161C";
        
        /// <summary>
        /// For needed 5 and current 3, the result is a red "3" followed by "/5" in the default
        /// color; when current is at least needed, both parts are green.
        /// </summary>
        public static string CreateFormatedString(int needed, int current)
        {
            return string.Format(
                "<color=#{0}>{1}</color><color=#{2}>/{3}</color>", 
                needed <= current ? EnoughResources : NotEnoughResources,
                current,
                needed <= current ? EnoughResources : DefaultText,
                needed
                );
        }
    }
}

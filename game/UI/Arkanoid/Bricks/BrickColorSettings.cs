/*
 * Brick colours by colour name: the normal skin colour and the colour of the destroy particles.
 * The digit in a name is its group; healing moves a brick to the next group (Yellow0 to Orange1
 * and so on, up to Gray7). Unlit has no colour and stays Unlit.
 */
using System;
using Welvalin.Bricks.Enums;
using UnityEngine;

namespace Welvalin.UI.Arkanoid.Bricks
{
    public class BrickColorSettings : ScriptableObject
    {
        private static readonly BrickColorName[] ColorsByGroup =
        {
            BrickColorName.Yellow0, BrickColorName.Orange1, BrickColorName.GrayOrange2, BrickColorName.Green3,
            BrickColorName.GrayGreen4, BrickColorName.Red5, BrickColorName.Blue6, BrickColorName.Gray7
        };

        [Serializable]
        private class BrickColor
        {
            public BrickColorName Name;
            public Color NormalColor = Color.white;
            public Color DestroyColor = Color.white;
        }

        [SerializeField] private BrickColor[] _colors = new BrickColor[0];

        public static BrickColorName GetNextColor(BrickColorName color)
        {
            int group = Array.IndexOf(ColorsByGroup, color);
            if (group < 0 || group == ColorsByGroup.Length - 1)
            {
                return color;
            }

            return ColorsByGroup[group + 1];
        }

        public Color GetNormalColorByName(BrickColorName colorName)
        {
            var color = Array.Find(_colors, c => c.Name == colorName);
            return color != null ? color.NormalColor : Color.white;
        }

        public Color GetDestroyColorByName(BrickColorName colorName)
        {
            var color = Array.Find(_colors, c => c.Name == colorName);
            return color != null ? color.DestroyColor : Color.white;
        }
    }
}

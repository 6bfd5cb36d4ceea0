/*
 * Holds two inspector lists of UI rects and a routine that moves them down by a fixed 64 units.
 * Rects in _panels shift as a whole by lowering anchoredPosition. Rects in _panelsResizeFromTop
 * keep their bottom edge and lose 64 from their top.
 */
using UnityEngine;

namespace Welvalin.Shared.Scripts.Panels
{
    public class TopScreenPanels : MonoBehaviour
    {
        #region UNITY_INSPECTOR
        [SerializeField] private RectTransform[] _panels;
        [SerializeField] private RectTransform[] _panelsResizeFromTop;
        #endregion
        
        #region UNITY_METHODS
        private void Awake()
        {
        }
        #endregion

        #region PRIVATE_METHODS
        private bool IsIPhoneX()
        {
            // True only for an exact 1125 by 2436 pixel screen.
            return Screen.width == 1125 && Screen.height == 2436;
        }

        private void MovePanels()
        {
            float pos = 64f;
            
            if (pos > 0)
            {
                foreach (var panel in _panels)
                {
                    panel.anchoredPosition = new Vector2(panel.anchoredPosition.x, panel.anchoredPosition.y - pos);
                }

                foreach (var panel in _panelsResizeFromTop)
                {
                    // offsetMax is the top-right corner relative to the anchors, so lowering its y
                    // shrinks the rect from the top while its bottom stays put.
                    panel.offsetMax = new Vector2(panel.offsetMax.x, panel.offsetMax.y - pos);
                }
            }
        }
        #endregion
    }
}

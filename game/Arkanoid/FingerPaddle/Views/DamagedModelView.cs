/*
 * Shows or hides the damaged paddle view by switching its GameObject on or off.
 */
using UnityEngine;
using Welvalin.Shared;

namespace Welvalin.Arkanoid.FingerPaddle.Views
{
    public class DamagedModelView : MonoBehaviour, IFingerPaddleView
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}

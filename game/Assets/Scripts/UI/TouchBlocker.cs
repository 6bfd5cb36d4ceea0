/*
 * Full-screen overlay that swallows touches while shown; its image's alpha sets how dark it is.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Assets.Scripts.UI
{
    public class TouchBlocker : MonoBehaviour
    {
        [SerializeField] private Image _image;

        public void Show(bool isEnabled, float alpha)
        {
            var color = _image.color;
            color.a = alpha;
            _image.color = color;
            gameObject.SetActive(isEnabled);
        }
    }
}

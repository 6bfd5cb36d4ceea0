/*
 * Singleton tutorial-style overlay that places a circular cut-out over a point in the 3D world.
 * Only the button inside it runs the caller's action and then hides the overlay. The backdrop
 * starts fully transparent and switches to its inspector colour the first time it is tapped.
 */
using JetBrains.Annotations;
using Welvalin.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Welvalin.UI
{
    public class MaskPanel : MonoSingleton<MaskPanel>
    {
        [SerializeField] private RectTransform _root;
        [SerializeField] private RectTransform _circle;
        [SerializeField] private Button _targetButton;
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private Button _backgroundButton;

        private Color _defaultColor;
        private Color _hiddenColor;

        protected override void Init()
        {
            base.Init();
            // The inspector colour is cached as the dark state; the hidden state is the same
            // colour with zero alpha.
            _defaultColor = _backgroundImage.color;
            _hiddenColor = new Color(_defaultColor.r, _defaultColor.g, _defaultColor.b, 0);
            _backgroundButton.onClick.RemoveAllListeners();
            _backgroundButton.onClick.AddListener(() =>{ MakeDark(); });
            _root.gameObject.SetActive(false);
        }

        /// <summary>
        /// yOffset shifts the world point up before conversion. A width above 0 makes the circle a
        /// width-by-width square; 0 keeps its current size.
        /// </summary>
        public void Show(Vector3 worlPosition, UnityAction onClick, float yOffset = 0, int width = 0)
        {
            _root.gameObject.SetActive(true);
            _backgroundImage.color = _hiddenColor;
            _targetButton.onClick.RemoveAllListeners();
            // The caller's action is added before Close, so it runs first on each tap; earlier
            // listeners are cleared so a previous Show's action cannot fire.
            _targetButton.onClick.AddListener(onClick);
            _targetButton.onClick.AddListener(Close);

           
            //Конвертация из мирового пространства в экранное
            worlPosition.y += yOffset;
            var screenPos = Camera.main.WorldToScreenPoint(worlPosition);

           
            
            //Конвертация из экранного в мировое(UI)
            screenPos = GameObject.Find("UICamera").GetComponent<Camera>().ScreenToWorldPoint(screenPos);
            _circle.transform.position = screenPos;
            // A two-argument Vector3 has z = 0, so this keeps the converted x and y and drops the
            // depth.
            _circle.anchoredPosition3D = new Vector3(_circle.anchoredPosition3D.x, _circle.anchoredPosition3D.y);
            if (width > 0)
            {
                _circle.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
                _circle.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, width);
            }
        }

        private void MakeDark()
        {
            _backgroundImage.color = _defaultColor;
        }

        public void Close()
        {
            // Hiding is pushed back 0.01 s through CoroutineManager rather than done inside the
            // click call.
            CoroutineManager.RunWithDelay(()=> _root.gameObject.SetActive(false), 0.01f);
        }
    }
}

// Stand-in for DOTween's UI module (DG.Tweening.DOTweenModuleUI): tweens on Image, ScrollRect and RectTransform.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            var start = 0f;
            return DOTween.Create<Color, Color, ColorOptions>(target, duration, () => start = target.color.a, p =>
            {
                var color = target.color;
                color.a = Mathf.LerpUnclamped(start, endValue, p);
                target.color = color;
            });
        }

        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            var start = 0f;
            return DOTween.Create<float, float, FloatOptions>(target, duration, () => start = target.verticalNormalizedPosition, p =>
            {
                var value = Mathf.LerpUnclamped(start, endValue, p);
                target.verticalNormalizedPosition = snapping ? Mathf.Round(value) : value;
            });
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            var start = 0f;
            return DOTween.Create<Vector2, Vector2, VectorOptions>(target, duration, () => start = target.anchoredPosition.x, p =>
            {
                var position = target.anchoredPosition;
                var x = Mathf.LerpUnclamped(start, endValue, p);
                position.x = snapping ? Mathf.Round(x) : x;
                target.anchoredPosition = position;
            });
        }
    }
}

/*
 * Shakes the attached camera's position with DOTween. Each one-off shake first rewinds the stored
 * continuous shake and then starts a tween that is not kept. StartPlayShake keeps one long shake
 * in a field so it can be restarted or rewound.
 */
using DG.Tweening;
using UnityEngine;

namespace Welvalin.Arkanoid.UI
{
    [RequireComponent(typeof(UnityEngine.Camera))]
    public class ShakeController : MonoBehaviour
    {
        private Tween _shakeTween;


        private UnityEngine.Camera _camera;

        /// <summary>
        /// The camera is looked up on first use and cached.
        /// </summary>
        private UnityEngine.Camera Camera => _camera ?? (_camera = GetComponent<UnityEngine.Camera>());

        public void PlayEarthshakeSpellShake(float duration)
        {
            StopPlayShake();
            Camera.DOShakePosition(duration, 1f, 12, 90, true).SetEase(Ease.OutElastic);
        }

        public void PlayFireBallHitShake()
        {
            StopPlayShake();
            Camera.DOShakePosition(0.6f, 0.4f, 12, 90, true).SetEase(Ease.OutElastic);
        }

        public void PlayBombingSpellShake()
        {
            StopPlayShake();
            Camera.DOShakePosition(0.6f, 0.4f, 12, 90, true).SetEase(Ease.OutElastic);
        }

        public void PlayBossShake()
        {
            StopPlayShake();
            Camera.DOShakePosition(0.6f, 0.4f, 12, 90, true).SetEase(Ease.OutElastic);
        }

        public void StartPlayShake()
        {
            // A tween that is still active is restarted from the beginning instead of stacking a
            // second shake on the camera.
            if (_shakeTween != null && _shakeTween.IsActive())
            {
                _shakeTween.Restart(true);
                return;
            }

            _shakeTween = Camera.DOShakePosition(10, 0.7f, 20, 0, true).SetEase(Ease.OutElastic);
        }

        public void StopPlayShake()
        {
            if (_shakeTween != null)
            {
                // Rewinding returns the camera to the position the tween started from and keeps
                // the tween for a later restart.
                _shakeTween.Rewind(true);
            }
        }
    }
}

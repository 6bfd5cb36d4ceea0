/*
 * Switches the slick-paddle bonus on and off, with IsEnabled tracking the state and the ice object
 * shown or hidden to match. Awake deactivates it, so the bonus starts off.
 */
using UnityEngine;

namespace Welvalin.Arkanoid.FingerPaddle.Bonuses.SlickPaddle
{
    public class SlickPaddleBehaviour : MonoBehaviour, IPaddleBonus
    {
        public bool IsEnabled { get; private set; }

        [SerializeField] private Transform _iceTransform;

        public void Activate()
        {
            IsEnabled = true;
            _iceTransform.gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            IsEnabled = false;
            _iceTransform.gameObject.SetActive(false);
        }

        void Awake()
        {
            Deactivate();
        }
    }
}

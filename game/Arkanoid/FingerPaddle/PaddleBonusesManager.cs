/*
 * Holds the shooting and slick paddle behaviours and gives callers one place to query, switch on
 * and switch off those two bonuses.
 */
using Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle;
using Welvalin.Arkanoid.FingerPaddle.Bonuses.SlickPaddle;
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.Arkanoid.FingerPaddle
{
    public class PaddleBonusesManager : MonoBehaviour
    {
        [SerializeField] private ShootingPaddleBehaviour _shootingPaddleBehaviour;
        [SerializeField] private SlickPaddleBehaviour _slickPaddleBehaviour;

        /// <summary>
        /// Returns true only for the two paddle modes and only while the matching behaviour is
        /// enabled. Any other mode falls through to false.
        /// </summary>
        public bool IsBonusActivated(BonusMode bonusMode)
        {
            switch (bonusMode)
            {
                case BonusMode.SlickPaddle when _slickPaddleBehaviour.IsEnabled:
                case BonusMode.ShootingPaddle when _shootingPaddleBehaviour.IsEnabled:
                    return true;
            }

            return false;
        }

        public bool IsSlickPaddleActivated => _slickPaddleBehaviour.IsEnabled;

        /// <summary>
        /// Shooting is activated only while it is off, so a repeat pickup does not call Activate
        /// again. ActivateSlickPaddle calls it every time.
        /// </summary>
        public void ActivateShootingPaddle()
        {
            if (!_shootingPaddleBehaviour.IsEnabled)
                _shootingPaddleBehaviour.Activate();
        }

        public void ActivateSlickPaddle()
        {
            _slickPaddleBehaviour.Activate();
        }

        public void DeactivateBonuses()
        {
            if (_shootingPaddleBehaviour.IsEnabled)
                _shootingPaddleBehaviour.Deactivate();

            if (_slickPaddleBehaviour.IsEnabled)
                _slickPaddleBehaviour.Deactivate();
        }
    }
}

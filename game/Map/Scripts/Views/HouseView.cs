/*
 * Plays a house's tap animation and, when the bound house model says playing is not allowed, also
 * plays a one-shot FMOD "not available" sound. Init must supply the model before any tap.
 */
using Welvalin.Map.Houses.Models;
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Map.Scripts.Views
{
    public class HouseView : MonoBehaviour
    {
        [SerializeField] private Animator _tapAnimator;
        protected Animator Animator => _tapAnimator;

        private static readonly int TapTrigger = Animator.StringToHash("Tap");
        private HouseModel _houseModel;

        [SerializeField, FMODUnity.EventRef]
        private string _brickActionNotAvailableSound = "event:/UI/button_not_available";

        public void Init(HouseModel houseModel)
        {
            _houseModel = houseModel;
        }

        public void PlayTapAnimation()
        {
            _tapAnimator.SetTrigger(TapTrigger);
            if (!_houseModel.IsAllowedToPlay())
            {
                PlayNotAvailableActionSoud();
            }
        }

        /// <summary>
        /// Virtual so a subclass can replace the refusal sound; the base plays the serialized event
        /// once.
        /// </summary>
        protected virtual void PlayNotAvailableActionSoud()
        {
            FMODUnity.RuntimeManager.PlayOneShot(_brickActionNotAvailableSound);
        }
    }
}

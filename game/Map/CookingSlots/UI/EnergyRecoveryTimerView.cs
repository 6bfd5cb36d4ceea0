/*
 * Shows the countdown until an energy recovery slot finishes, or the energy-full text when it is
 * idle. Init subscribes to the model's start and finish events and sets the view from the model's
 * current state. While cooking, Update redraws the time every frame as minutes and seconds. The
 * view fires the animator's "Start" trigger each time the remaining second changes, and "Stop"
 * when recovery finishes.
 */
using I2.Loc;
using Welvalin.Map.CookingSlots.Models;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.CookingSlots.UI
{
    public class EnergyRecoveryTimerView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _timerText;
        [SerializeField]
        private Animator _timerAnimator;

        private EnergyRecoverySlotModel _model;
        /// <summary>
        /// Set by the start event and cleared by the finish event; UpdateTimerText draws nothing
        /// while it is false.
        /// </summary>
        private bool _isInProcess;
        /// <summary>
        /// The last displayed second count, so that "Start" fires once per second rather than every
        /// frame.
        /// </summary>
        private int _prevTime;

        public void Init(EnergyRecoverySlotModel cookingSlotModel)
        {
            _model = cookingSlotModel;
            _model.OnStartCooking += ModelOnOnStartCooking;
            _model.OnFinishCooking += ModelOnOnFinishCooking;

            if (_model.IsCooking())
            {
                ModelOnOnStartCooking();
                UpdateTimerText();
            }
            else
            {
                ModelOnOnFinishCooking();
            }
        }

        private void Update()
        {
            if (_model == null || !_model.IsCooking())
                return;

            UpdateTimerText();
        }

        /// <summary>
        /// The handlers are removed here, so a re-enabled view needs Init again to follow the
        /// model.
        /// </summary>
        private void OnDisable()
        {
            if (_model != null)
            {
                _model.OnStartCooking -= ModelOnOnStartCooking;
                _model.OnFinishCooking -= ModelOnOnFinishCooking;
            }
        }

        private void ModelOnOnFinishCooking()
        {
            _timerText.text = ScriptLocalization.Main.energy_full;
            _isInProcess = false;
            // The pending "Start" trigger is cleared so it cannot fire after the "Stop".
            _timerAnimator.ResetTrigger("Start");
            _timerAnimator.SetTrigger("Stop");
        }

        private void ModelOnOnStartCooking()
        {
            _timerText.text = _model.SecondsToFinishCooking().ToString();
            _isInProcess = true;
        }

        /// <summary>
        /// The seconds are split into minutes and a two-digit remainder: 125 gives "2:05".
        /// </summary>
        private void UpdateTimerText()
        {
            if (!_isInProcess)
                return;

            int totalSeconds = _model.SecondsToFinishCooking();
            int minutes = totalSeconds / 60;
            int seconds = totalSeconds - minutes * 60;
            _timerText.text = $"{minutes:0}:{seconds:00}";

            if (_prevTime != totalSeconds)
                _timerAnimator.SetTrigger("Start");

            _prevTime = totalSeconds;
        }
    }
}

/*
 * Modal that shows the level goal and closes itself after _duration seconds. Init sets the goal
 * text and indicator; for the brick goal it also shows the brick count. Show opens it and starts
 * the timer. Every close path reports back through the onClose callback.
 */
using System;
using System.Collections;
using I2.Loc;
using Welvalin.Shared.Scripts.Panels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI
{
    public class GoalsPanel : ModalPanel
    {
        [SerializeField]
        private float _duration = 3f;

        [SerializeField]
        private TextMeshProUGUI _goalText;
        [SerializeField]
        private TextMeshProUGUI _goalBrickCount;
        [SerializeField]
        private Transform _brickIndicator;
        [SerializeField]
        private Transform _kingIndicator;

        [SerializeField] private Image _backgroundImage;

        private Action _onClose;
        private GoalType _goalType;

        public void Init(GoalType goalType, int brickCount, Action onClose)
        {
            _goalType = goalType;
            _onClose = onClose;

            // Both indicators are hidden first, so a goal type other than the two handled below
            // shows neither and leaves the previous goal text in place.
            _brickIndicator.gameObject.SetActive(false);
            _kingIndicator.gameObject.SetActive(false);

            switch (_goalType)
            {
                case GoalType.RemoveAllBricks:
                    _brickIndicator.gameObject.SetActive(true);
                    _goalText.text = ScriptLocalization.Main.level_goaltype_desc;
                    _goalBrickCount.text = brickCount.ToString();
                    break;
                case GoalType.RemoveKing:
                    _kingIndicator.gameObject.SetActive(true);
                    _goalText.text = ScriptLocalization.Main.level_goaltype_desc_2;
                    break;
            }
        }

        public void Show()
        {
            // Opens with a no-op result callback; completion is reported through _onClose instead.
            Show(a => {});
            StartCoroutine(WaitAndClose());
        }

        private IEnumerator WaitAndClose()
        {
            yield return new WaitForSeconds(_duration);
            Close();
        }

        public override void OnClose()
        {
           // A close that does not come from the timer is passed on as unsuccessful.
           Close(false);
        }

        public override void Close(bool isSuccessClose = true)
        {
            // Returns unless the panel is still open or opening, so a timer firing after a manual
            // close does not invoke _onClose a second time.
            if (!IsOpened && !IsOpening)
                return;
            
            // The backdrop stops catching taps while the panel animates out.
            _backgroundImage.raycastTarget = false;

            base.Close(isSuccessClose);

            _onClose?.Invoke();
        }
    }
}

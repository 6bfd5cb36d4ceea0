/*
 * Animates a TextMeshPro counter from one integer to another over a fixed duration. Changed adds a
 * delta and restarts the timer from the value currently shown. UpdatePoints must be called each
 * frame to advance the count, while SetCurrentValue jumps straight to a value with no animation.
 */
using TMPro;
using UnityEngine;

namespace Welvalin.UI.ResourcePanel
{
    public class ResourcePointsController
    {
        private readonly float _duration;
        private readonly TextMeshProUGUI _text;

        private int _currentValue;
        private int _beginValue;
        private int _endValue;
        private float _time;

        public ResourcePointsController(int beginValue, int endValue, float time, float duration, TextMeshProUGUI text)
        {
            _beginValue = beginValue;
            _endValue = endValue;
            _time = time;
            _duration = duration;
            _text = text;
        }

        public void SetCurrentValue(int value)
        {
            _endValue = value;
            _currentValue = value;

            _text.text = value.ToString();
        }

        public void UpdatePoints()
        {
            // Nothing is animated once the shown value equals the target. _currentValue starts at
            // 0, so a nonzero end value passed to the constructor animates from beginValue on the
            // first updates.
            if (_currentValue == _endValue)
                return;

            _time += Time.deltaTime;

            if (_time >= _duration)
            {
                _beginValue = _endValue;
                _currentValue = _endValue;
            }
            else
                Lerp();

            SetText(_currentValue);
        }

        public void Changed(int count)
        {
            _beginValue = _currentValue;
            _endValue += count;

            _time = 0;
        }

        private void Lerp()
        {
            // E.g. begin 100, end 150, halfway through the duration: Lerp gives 125. The cast
            // truncates toward zero, and the exact end value is set only when the time runs out.
            _currentValue = (int) Mathf.Lerp( _beginValue, _endValue, _time / _duration);
        }

        private void SetText(int value)
        {
            // Negative totals are displayed as 0.
            _text.text = value >= 0 ? value.ToString() : "0";
        }
    }
}

/*
 * The house's star bar: one fill image per star, each filled from 0 to 1. SetCurrentValue shows
 * the fills at once; SetCollectedValue moves them to the new fills and shows the level's points;
 * PlayComboPointsAnimation adds the combo's points to that number.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.StartsProgressBar
{
    public class StarsProgressBar : MonoBehaviour
    {
        [SerializeField] private Image[] _starFills = new Image[0];
        [SerializeField] private TextMeshProUGUI _pointsText;
        [SerializeField] private float _fillSpeed = 1f;

        private float[] _targetValues = new float[0];

        public void SetCurrentValue(float[] values)
        {
            _targetValues = values;
            for (int i = 0; i < _starFills.Length && i < values.Length; i++)
            {
                _starFills[i].fillAmount = values[i];
            }
        }

        public void SetCollectedValue(float[] values, int points)
        {
            _targetValues = values;
            _pointsText.text = points.ToString();
        }

        public void PlayComboPointsAnimation(int points, int comboPoints)
        {
            _pointsText.text = (points + comboPoints).ToString();
        }

        private void Update()
        {
            for (int i = 0; i < _starFills.Length && i < _targetValues.Length; i++)
            {
                _starFills[i].fillAmount = Mathf.MoveTowards(_starFills[i].fillAmount, _targetValues[i], _fillSpeed * Time.deltaTime);
            }
        }
    }
}

/*
 * One content entry of a chest pack, showing a resource or spell icon with a count that can
 * animate. Init shows the item's count directly, and SetCurrentValue snaps the display to a value.
 * Changed starts a count from the shown value to the target plus the change over _duration, which
 * Init sets to one second, and Update steps that count each frame.
 */
using Welvalin.Purchasing;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using Welvalin.UI.Shop.Enums;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Shop
{
    public class ShopItemContent : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _resourceImage;
        [SerializeField] private Image _spellImage;
        [SerializeField] private GameObject _spellGameObject;
        

        private int _currentValue;
        private int _beginValue;
        private int _endValue;
        private float _time;
        private float _duration;

        private RectTransform _rectTransform;

        public RectTransform RectTransform
        {
            get { return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>()); }
        }

        public void Init(PackContentItem item)
        {
            _beginValue = item.Count;
            _endValue = item.Count;
            _time = 1;
            _duration = 1;

            // Any type other than Resource is cast to SpellContentItem.
            if (item.Type == PackItemType.Resource)
            {
                _resourceImage.gameObject.SetActive(true);
                _spellGameObject.SetActive(false);
                _resourceImage.sprite =
                    MonoSingleton<SpriteManager>.Instance.LoadSprite(((ResourceContentItem) item).ResourceType);
            }
            else
            {
                _resourceImage.gameObject.SetActive(false);
                _spellGameObject.SetActive(true);
                _spellImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(((SpellContentItem) item).SpellCategory);
            }

            _text.text = $"{item.Count}";
        }

        public void SetCurrentValue(int value)
        {
            _endValue = value;
            _currentValue = value;
            _text.text = value.ToString();
        }

        public void Changed(int count)
        {
            // The count starts from the value on screen and adds to the target, so calls made
            // during a running count add up. For example, while counting 10 to 20, a Changed(5)
            // made at 14 runs from 14 to 25.
            _beginValue = _currentValue;
            _endValue += count;
            _time = 0;
        }

        private void Update()
        {
            if (_currentValue == _endValue) return;

            _time += Time.deltaTime;

            if (_time >= _duration)
            {
                _beginValue = _endValue;
                _currentValue = _endValue;
            }
            else
            {
                // The value is truncated to int: begin 10 and end 20 at a quarter of the duration
                // give 12.5, shown as 12. Updating stops once the shown value equals the target.
                _currentValue = (int) Mathf.Lerp(_beginValue, _endValue, _time / _duration);
            }

            _text.text = _currentValue.ToString();
        }
    }
}

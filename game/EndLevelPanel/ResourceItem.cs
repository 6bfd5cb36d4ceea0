/*
 * Counts one resource amount up from zero on screen. Init sets the type, icon and target and shows
 * 0. Play sets the animator's Play flag. Update then moves the shown value toward the target at
 * _speed units per second and clears the flag once it is reached.
 */
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Welvalin.EndLevelPanel
{
    internal sealed class ResourceItem: MonoBehaviour
    {
        private const string PlayKey = "Play";

        /// <summary>
        /// Units per second; for example, 100 with a target of 50 reaches it in half a second.
        /// </summary>
        [SerializeField] private float _speed;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Animator _animator;
        [SerializeField] private Image _resourceImage;

        private bool _isPlay;
        private int _value;
        private float _currentValue;
        private int _targetValue;
        private ResourceType _resourceType;

        public void Init(ResourceType resType, int value)
        {
            _resourceType = resType;
            _value = 0;
            _currentValue = 0f;
            _targetValue = value;

            _text.text = "0";
            _resourceImage.sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(_resourceType);
        }

        public void Play()
        {
            _isPlay = true;
            _animator.SetBool(PlayKey, _isPlay);
        }

        private void Update()
        {
            if(!_isPlay)
                return;

            _currentValue = Mathf.MoveTowards(_currentValue, _targetValue, _speed * Time.deltaTime);
            // MoveTowards never overshoots and lands exactly on the target, so the truncated value
            // does reach it and the loop ends. A target of 0 stops on the first frame.
            _value = (int)_currentValue;
            _text.text = _value.ToString();
            
            if (_value == _targetValue)
            {
                _text.text = _value.ToString();
                _isPlay = false;
                _animator.SetBool(PlayKey, _isPlay);
            }
        }
    }
}

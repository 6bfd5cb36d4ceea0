/*
 * Sets the Animator's integer "State" parameter to a random value, first in Start and then every
 * _stateRefreshPeriod seconds, with the countdown driven by Update.
 */
using UnityEngine;

namespace Welvalin.Map.Houses.Components
{
    [RequireComponent(typeof(Animator))]
    public class AnimatorStateRandomizer : MonoBehaviour
    {
        [SerializeField] private int _stateCount;
        [SerializeField] private float _stateRefreshPeriod;

        private const string AnimatorStateParamName = "State";
        
        private Animator _animator;
        private float _currentRefreshPeriod;
        private int _currentState;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        private void Start()
        {
            UpdateState();
        }

        private void Update()
        {
            // The countdown starts at 0, but Start runs UpdateState before the first Update.
            _currentRefreshPeriod -= Time.deltaTime;

            if (_currentRefreshPeriod <= 0)
            {
                UpdateState();
            }
        }

        private void UpdateState()
        {
            // Random.Range with int arguments excludes the upper bound, so _stateCount 3 yields 1,
            // 2 or 3.
            _currentState = Random.Range(1, _stateCount + 1);
            _currentRefreshPeriod = _stateRefreshPeriod;
            
            _animator.SetInteger(AnimatorStateParamName, _currentState);
        }
    }
}

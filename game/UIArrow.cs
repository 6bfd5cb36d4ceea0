/*
 * Shows a pointer arrow, can hide it after a set time, and can swing it back and forth between
 * where it stood when shown and a point offset along one axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIArrow : MonoBehaviour
{
    [SerializeField] private bool _isVertical = default;
    [SerializeField] private bool _isHideAfterTimeOut = default;
    [SerializeField] private bool _isAnimatedArrow = default;

    [SerializeField] private float _timeToShow = 3f;
    [SerializeField] private float _offset = 5f;
    [SerializeField] private float _speed = 5f;

    private float _timeToStop;
    private RectTransform _rectTransform;
    private Vector3 _startPosition;
    private Vector3 _targetPosition;

    public void ShowArrow()
    {
        gameObject.SetActive(true);
        _rectTransform = GetComponent<RectTransform>();
        _timeToStop = Time.time + _timeToShow;
        // Uses world position, so _offset is in world units, and a second call restarts the swing
        // from wherever the arrow is at that moment.
        _startPosition = _rectTransform.position;

        if (_isVertical)
        {
            _targetPosition = new Vector3(_startPosition.x, _startPosition.y + _offset, _startPosition.z);
        }
        else
        {
            _targetPosition = new Vector3(_startPosition.x + _offset, _startPosition.y, _startPosition.z);
        }
    }

    private void Update()
    {
        if (_isHideAfterTimeOut && _timeToStop <= Time.time)
        {
            gameObject.SetActive(false);
            return;
        }

        if (_isAnimatedArrow == false)
            return;

        _rectTransform.position = Vector3.MoveTowards(_rectTransform.position, _targetPosition, _speed * Time.deltaTime);

        // MoveTowards lands exactly on the target once it is within one step, so this equality
        // holds, and swapping the two ends reverses the direction. With offset 5 and speed 5, each
        // leg takes one second.
        if (_rectTransform.position == _targetPosition)
        {
            Vector3 temp = _startPosition;
            _startPosition = _targetPosition;
            _targetPosition = temp;
        }
    }
}

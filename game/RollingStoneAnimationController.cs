/*
 * Plays the Rolling_way clip once, then disables the Animator for a random pause and restarts the
 * clip from its first frame. Update starts a new cycle whenever the previous coroutine has
 * finished.
 */
using System.Collections;
using Welvalin.Shared.Scripts;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class RollingStoneAnimationController : MonoBehaviour
{
    [SerializeField] private int _timeToAppearMin = 3;
    [SerializeField] private int _timeToAppearMax = 5;

    private Animator _animator;
    private Coroutine _coroutine;
    private const string _clipName = "Rolling_way";

    private Animator Animator
    {
        // Lazily caches the Animator the first time it is needed.
        get { return _animator ?? (_animator = GetComponent<Animator>()); }
    }

    private void Update()
    {
        if (_coroutine == null)
        {
            _coroutine = StartCoroutine(PauseAnimation());
        }
    }

    IEnumerator PauseAnimation()
    {
        // Waits for the clip's length.
        yield return new WaitForSeconds(Animator.ClipLength(_clipName));

        Animator.enabled = false;

        // Random.Range with int arguments excludes the maximum, so the defaults give a pause of 3
        // or 4 seconds.
        yield return new WaitForSeconds(Random.Range(_timeToAppearMin, _timeToAppearMax));

        Animator.enabled = true;
        Animator.Play(_clipName, -1, 0);

        // Clearing the handle lets Update start the next cycle.
        _coroutine = null;
    }
}

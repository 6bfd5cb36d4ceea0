/*
 * Fires the animator's "Blink" trigger at random intervals, counting each delay down with frame
 * time.
 */
using UnityEngine;

namespace Effects
{
	[RequireComponent(typeof(Animator))]
	public class Blink : MonoBehaviour
	{
		private const string BlinkTrigger = "Blink";

		private Animator _animator;
		
		private Animator Animator { get { return _animator ?? (_animator = GetComponent<Animator>()); } }

		private float _delay;
		
		private void Start()
		{
			_delay = GetNextDelay();
		}

		private void Update()
		{
			_delay -= Time.deltaTime;
			
			// The time that overshoots zero is not carried into the next delay.
			if (_delay > 0f)
				return;
			
			Animator.SetTrigger(BlinkTrigger);
			_delay = GetNextDelay();
		}

		private float GetNextDelay()
		{
			var next = Random.value * 10f;

			// Draws at or below 1 are redrawn, so delays fall between 1 and 10 seconds, above 1.
			return next <= 1f ? GetNextDelay() : next;
		}
	}
}

/*
 * Shows a brick's remaining health as a bar scaled along x that opens on each change and closes
 * after a quiet period. SetValue raises the start count if health exceeds it, rescales the bar and
 * restarts a 1.5-second timer. Update counts that timer down only once Opened has been called,
 * then fires Close.
 */
using UnityEngine;

namespace Welvalin.Bricks
{
	[RequireComponent(typeof(Animator))]
	public class BrickHealthBar: MonoBehaviour
	{
		[SerializeField]
		private Transform _brickHealthBarTransform;
		[SerializeField]
		private float _speed = 5;

		private const float MaxTimeToClose = 1.5f;

		private static readonly int OpenTrigger = Animator.StringToHash("Open");
		private static readonly int CloseTrigger = Animator.StringToHash("Close");

		protected bool IsMove;
		private bool _isOpen;
		private Animator _animator;
		private float _timeToClose;

		private Animator Animator => _animator ?? (_animator = GetComponent<Animator>());
		
		protected int StartHealthCount { get; private set; }
		protected float Speed => _speed;

		public void SetStartHealthCount(int count) => StartHealthCount = count;

		protected virtual void Update()
		{
			if (!IsMove && !_isOpen)
				return;
			
			IsMove = true;
			
			if (!_isOpen)
				return;
			
            _timeToClose -= Time.deltaTime;
            if (_timeToClose <= 0)
            {
	            _isOpen = false;
	            Animator.SetTrigger(CloseTrigger);
            }
		}
		
		protected virtual void UpdateFill(int currentHp)
		{
			var fillAmount = 1f;
			// The bar stays full unless health is below the start count; 3 of 5 gives a scale of
			// 0.6, and a start count of zero gives 0.
			if (currentHp < StartHealthCount)
				fillAmount = StartHealthCount == 0 ? 0 : (float)currentHp / StartHealthCount;
            
			_brickHealthBarTransform.localScale = new Vector3(Mathf.Min(fillAmount, 1), 1, 1);
		}
		
		private void UpdateStartHealthCount(int prevHealth, int currentHealth)
		{
			// The recorded maximum only grows: on a drop it takes the previous value if that is
			// higher, and on a rise it takes the new value if that is higher.
			if (prevHealth > currentHealth)
			{
				if (prevHealth > StartHealthCount)
					StartHealthCount = prevHealth;
				
				return;
			}
			
			if (currentHealth > prevHealth && currentHealth > StartHealthCount)
				StartHealthCount = currentHealth;
		}
		
		internal virtual void SetValue(int prevHealth, int currentHealth)
		{
			UpdateStartHealthCount(prevHealth, currentHealth);
			UpdateFill(currentHealth);
			
			// At zero health the bar closes at once without restarting the timer.
			if (currentHealth <= 0)
			{
				Animator.SetTrigger(CloseTrigger);
				return;
			}

			// Open fires only after the timer has run out, so hits in quick succession only extend
			// it.
			if (_timeToClose <= 0)
				Animator.SetTrigger(OpenTrigger);
			
			_timeToClose = MaxTimeToClose;
			IsMove = true;
		}

		internal void Opened() => _isOpen = true;
	}
}

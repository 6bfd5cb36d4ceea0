/*
 * Short-lived hit effect: SetLocation places it at a fixed height, OnEnable restarts its
 * countdown, and Update raises OnDestroyed once the lifetime has run out.
 */
using Welvalin.Balls.Enums;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Level.Balls.Scripts
{
	public class ClashBall : MonoBehaviour
	{
		[SerializeField] 
		private float _lifeTime = 2;

		[SerializeField]
		private BallCategory _ballCategory;

		public QAction<ClashBall> OnDestroyed = new QAction<ClashBall>();
		
		private float _currentLifetTime;

		public BallCategory BallCategory { get { return _ballCategory; } }

		public void SetLocation(Vector3 position)
		{
			transform.position = new Vector3(position.x,0.74f,position.z);
		}
		
		private void OnEnable()
		{
			_currentLifetTime = _lifeTime;
		}

		private void Update()
		{
			_currentLifetTime -= Time.deltaTime;

			// Fires again on every frame past expiry while the object stays enabled, because the
			// countdown is not reset here.
			if (_currentLifetTime <= 0)
			{
				OnDestroyed.Invoke(this);
			}
		}
	}
}

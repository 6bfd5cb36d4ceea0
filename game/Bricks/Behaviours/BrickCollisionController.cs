/*
 * Turns hits into brick damage. Bullets arrive through CauseDamageByBullet and go straight to
 * Brick.CauseDamage. Physics collisions count only during the Game level phase and only from
 * objects tagged Ball, which reveal the brick and deal that ball's Damage.
 */
using Welvalin.Arkanoid.FingerPaddle.Bonuses.ShootingPaddle;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Level.Scenes.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Bricks.Behaviours
{
	public class BrickCollisionController : MonoBehaviour, IDamagableByBullet
	{
		[SerializeField] protected Brick _brick;

		public void CauseDamageByBullet(int damage) => _brick.CauseDamage(damage);
		protected virtual void OnCollisionEnter(Collision collision)
		{
			if (_brick.Level.LevelPhase != LevelPhase.Game)
				return;
			
			var collisionObject = collision.gameObject;
			if (!collisionObject.CompareTag("Ball"))
				return;

			var ball = collisionObject.GetComponent<Ball>();

			if (!_brick.Visible)
				_brick.Visible = true;
			
			_brick.CauseDamage(ball.Damage);
		}
	}
}

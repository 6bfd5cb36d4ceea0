/*
 * One section of a protective wall that reflects a ball striking it. On a ball collision it
 * sphere-casts along the ball's previous velocity. If the cast hits a protective wall and the ball
 * has no wall recorded, it sets the ball's velocity to the reflection about the hit normal and
 * records this section on the ball. The exit callbacks clear the collided and triggered flags.
 */
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.Bricks
{
	public class WallSection : MonoBehaviour
	{
		private bool Collided { get; set; }
		private bool Triggered { get; set; }
		public BoxCollider[] BoxColliders { get; private set; }

		public void DisableColliders()
		{
			foreach (var c in BoxColliders)
			{
				c.enabled = false;
			}
		}
		
		private void Awake()
		{
			// Filled in Awake, so DisableColliders needs Awake to have run first.
			BoxColliders = this.GetComponents<BoxCollider>();
		}
		
		private void OnTriggerEnter(Collider other)
		{
			if (Triggered) return;
			
			if (!other.gameObject.CompareTag("Ball"))
				return;

			Triggered = true;
		}

		private void OnCollisionEnter(Collision collision)
		{
			if (!collision.gameObject.CompareTag("Ball"))
				return;
			
			if (Collided) return;
			
			var ball = collision.gameObject.GetComponent<Ball>();
			if (ball == null) return; 
			
			// The cast uses the ball's radius and reaches 10 units along its previous velocity.
			var canReflect = Physics.SphereCast(ball.Position, ball.Radius, ball.OldVelocity, out var hit, 10);
			
			if (!canReflect) return;
			
			if (!hit.collider.CompareTag("ProtectiveWall")) return;
			
			if (Collided) return;

			if (ball.WallHited == gameObject) return;

			// While the ball has any wall recorded, this section does not reflect it.
			if (ball.WallHited != null) return;
			
			Collided = true;
			
			// E.g. an old velocity of (0,0,-5) against a normal of (0,0,1) reflects to (0,0,5).
			ball.Velocity = Vector3.Reflect(ball.OldVelocity, hit.normal);
			
			ball.WallHited = gameObject;
		}

		private void OnTriggerExit(Collider other)
		{
			Triggered = false;
		}

		private void OnCollisionExit(Collision collision)
		{
			Collided = false;
		}
	}
}

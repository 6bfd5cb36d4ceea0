/*
 * Handles collisions for the parts of a shield brick. A collider flagged as shield only plays a
 * kick sound. On the body, a ball runs the base damage path and then rotates the brick if it still
 * has health, and a bullet only rotates it. _brick must be a ShieldBrick, or the cast throws.
 */
using FMODUnity;
using UnityEngine;

namespace Welvalin.Bricks.Behaviours
{
	public class ShieldBrickCollisionController : BrickCollisionController
	{
		[SerializeField]
		private bool _isShield;

		[SerializeField, EventRef]
		private string _shieldEventKick;

		public void ShieldCollided(Collision collision)
		{
			RuntimeManager.PlayOneShot(_shieldEventKick);
		}
		
		protected override void OnCollisionEnter(Collision collision)
		{
			if(!collision.collider.CompareTag("Ball") && !collision.collider.CompareTag("BulletPaddle"))
				return;

			if (_isShield)
			{
				ShieldCollided(collision);
				return;
			}
				
			var shieldBrick = (ShieldBrick) _brick;
			
			if (collision.gameObject.CompareTag("Ball"))
			{
				base.OnCollisionEnter(collision);
					
				if (shieldBrick.Health <= 0)
					return;
					
				shieldBrick.Rotate();
			}
			else if (collision.gameObject.CompareTag("BulletPaddle"))
			{
				shieldBrick.Rotate();
			}
						
		}
	}
}

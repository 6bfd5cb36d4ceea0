/*
 * A brick that lends armor to others. While it is alive and ready and its config has a positive
 * armor value, it gives armor every half second to each other brick within the config's shield
 * radius.
 */
using UnityEngine;

namespace Welvalin.Bricks
{
	public class SimpleBrick5 : Brick
	{
		private const float OverlapSphereInterval = 0.5f;
		private float _currentOverlapSphereTimer;

		protected override BrickCategory Category
		{
			get { return BrickCategory.Simple5; }
		}

		private void Awake()
		{
			// Starting at zero makes the first broadcast happen on the first eligible frame.
			_currentOverlapSphereTimer = 0;
		}

		private void Update()
		{
			if (Health <= 0 ||
				!IsReady ||
				BrickConfig.ArmorValue <= 0)
				return;

			_currentOverlapSphereTimer -= Time.deltaTime;

			if (_currentOverlapSphereTimer <= 0)
			{
				BroadcastShield();
				_currentOverlapSphereTimer = OverlapSphereInterval;
			}
		}

		private void BroadcastShield()
		{
			var bricks = Level.GetBricks();

			for (int i = 0; i < bricks.Length; i++)
			{
				// This brick itself and bricks without an armor component are skipped.
				if (bricks[i].gameObject != gameObject &&
					bricks[i].BrickArmor != null &&
					bricks[i].GetDistanceTo(Transform.position) <= BrickConfig.ArmorShieldRadius)
				{
					bricks[i].BrickArmor.SetArmor(0.525f, BrickConfig.ArmorValue);
				}
			}
		}
	}
}

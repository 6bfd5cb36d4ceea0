/*
 * A brick that heals others after it is destroyed. Its deferred destroy hides the view and waits
 * one frame. Then, if the level still has bricks and the configured heal amount is positive, it
 * lets its healer heal.
 */
using System.Collections;
using UnityEngine;

namespace Welvalin.Bricks
{
	public class SimpleBrick2 : Brick
	{
		[SerializeField]
		private BrickHealer _brickHealer;

		protected override BrickCategory Category
		{
			get { return BrickCategory.Simple2; }
		}

		protected override void Reset()
		{
			base.Reset();
			// Reset also binds the healer to this brick.
			_brickHealer.Init(this);
		}

		protected override IEnumerator DefferedBrickDestroy()
		{
			DisableBrickView();

			// Yielding a plain value waits one frame before the heal check.
			yield return true;

			if (CanHeal())
			{
				_brickHealer.Heal();
			}
		}

		private bool CanHeal()
		{
			return Level.GetBricks().Length > 0 && BrickConfig.HealAmount > 0;
		}

		public override bool IsHealer()
		{
			return true;
		}
	}
}

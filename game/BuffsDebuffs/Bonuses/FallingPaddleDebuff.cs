/*
 * A bonus that reports the SlickPaddle mode and has a public, inspector-set Speed field.
 */
using Welvalin.Arkanoid;
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class FallingPaddleDebuff : BaseBonus
	{
		public float Speed;
		private float _currentSpeed;

		private float _time;

		public override BonusMode BonusMode
		{
			get { return BonusMode.SlickPaddle; }
		}
	}
}

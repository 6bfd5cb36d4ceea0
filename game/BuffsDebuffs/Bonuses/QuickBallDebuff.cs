/*
 * A bonus of mode QuickBall, with a speed multiplier that defaults to 2.
 */
using Welvalin.Arkanoid;
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class QuickBallDebuff : BaseBonus
	{
		public float speedMultiplier = 2f;

		public override BonusMode BonusMode
		{
			get { return BonusMode.QuickBall; }
		}
	}
}

/*
 * A bonus of mode SlowBall, with a speed multiplier that defaults to 0.5.
 */
using Welvalin.Arkanoid;
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class SlowBallBuff : BaseBonus
	{
		public float speedMultiplier = 0.5f;

		public override BonusMode BonusMode
		{
			get { return BonusMode.SlowBall; }
		}
	}
}

/*
 * A bonus of mode SmallBall, with radius and damage multipliers that both default to 0.5.
 */
using Welvalin.Arkanoid;
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class SmallBallDebuff : BaseBonus
	{
		public float radiusMultiplier = 0.5f;
		public float damageMultiplier = 0.5f;

		public override BonusMode BonusMode
		{
			get { return BonusMode.SmallBall; }
		}
	}
}

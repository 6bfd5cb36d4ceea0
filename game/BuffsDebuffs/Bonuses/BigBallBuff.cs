/*
 * A bonus of mode BigBall, with radius and damage multipliers that both default to 2.
 */
using Welvalin.Arkanoid;
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class BigBallBuff : BaseBonus
	{
		public float radiusMultiplier = 2f;
		public float damageMultiplier = 2f;

		public override BonusMode BonusMode
		{
			get { return BonusMode.BigBall; }
		}
	}
}

/*
 * A bonus of mode ExtraBalls, with a ball count that defaults to 2.
 */
using Welvalin.Arkanoid;
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class ExtraBallsBuff : BaseBonus
	{
		public int numberOfBalls = 2;

		public override BonusMode BonusMode
		{
			get { return BonusMode.ExtraBalls; }
		}
	}
}

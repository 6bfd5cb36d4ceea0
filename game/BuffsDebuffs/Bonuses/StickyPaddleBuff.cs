/*
 * A bonus that adds nothing to the base except the StickyPaddle mode.
 */
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class StickyPaddleBuff : BaseBonus
	{
		public override BonusMode BonusMode
		{
			get { return BonusMode.StickyPaddle; }
		}
	}
}

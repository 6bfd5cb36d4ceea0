/*
 * A bonus that adds nothing to the base except the ShootingPaddle mode.
 */
using Welvalin.Enums;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public class ShootingPaddleBuff : BaseBonus
	{
		public override BonusMode BonusMode
		{
			get { return BonusMode.ShootingPaddle; }
		}
	}
}

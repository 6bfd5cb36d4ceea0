/*
 * Sets the IsMove Animator bool through a hash that is cached once for the class.
 */
using UnityEngine;

namespace Welvalin.Bricks.Animations
{
	public class MovableBrickAnimator : BrickAnimator
	{
		private static readonly int IsMove = Animator.StringToHash("IsMove");

		public void SetMovingState(bool isMove) => Animator.SetBool(IsMove, isMove);
	}
}

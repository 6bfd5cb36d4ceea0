/*
 * Heals the bricks around its own brick, which Init must supply before Heal. Heal gathers every
 * other level brick within HealRadius and schedules a heal for each non-healer with a delay based
 * on distance. It shows the start effect for HealDelay seconds and plays the sound. With no brick
 * in range, nothing is shown or played.
 */
using System.Collections.Generic;
using FMODUnity;
using Welvalin.Managers;
using UnityEngine;

namespace Welvalin.Bricks
{
	public class BrickHealer : MonoBehaviour
	{
		[SerializeField] private Transform _startHealEffectTransform;

		private const string SoundEffect = "event:/Bricks/brick2_healing";
		private Brick _brick;

		public void Init(Brick brick) { _brick = brick; }
		
		public void Heal()
		{
			var bricksInRadius = BricksInRadius();

			if (bricksInRadius.Length == 0)
				return;

			_startHealEffectTransform.gameObject.SetActive(true);

			for (var i = 0; i < bricksInRadius.Length; i++)
			{
				if (bricksInRadius[i].IsHealer())
					continue;
				
				var distanceToBrick = bricksInRadius[i].GetDistanceTo(_brick.Transform.position);
				// This reduces to HealDelay times distance over radius, so bricks farther away
				// heal later: a delay of 1, radius 4 and distance 2 gives 0.5.
				var delay = _brick.BrickConfig.HealDelay * (1 - (_brick.BrickConfig.HealRadius - distanceToBrick) / (_brick.BrickConfig.HealRadius));
				bricksInRadius[i].Heal(_brick.BrickConfig.HealAmount, delay);
			}
			
			CoroutineManager.RunWithDelay(() =>
			{
				_startHealEffectTransform.gameObject.SetActive(false);
			}, _brick.BrickConfig.HealDelay);

			RuntimeManager.PlayOneShot(SoundEffect);
		}

		private void Start() { _startHealEffectTransform.gameObject.SetActive(false); }

		private Brick[] BricksInRadius()
		{
			var bricksInRadius = new List<Brick>();
			
			foreach (var brick in _brick.Level.GetBricks())
			{
				if (brick.gameObject == _brick.gameObject
					|| !(brick.GetDistanceTo(_brick.Transform.position) <= _brick.BrickConfig.HealRadius))
					continue;
				
				bricksInRadius.Add(brick);
			}

			return bricksInRadius.ToArray();
		}
	}
}

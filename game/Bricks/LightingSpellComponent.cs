/*
 * Plays one brick's part in a chained lightning spell. Init stores the spell, the delay, the chain
 * position, the group id and the brick. Run then takes a path list and starts a coroutine. The
 * coroutine waits out the delay and any pause or non-game phase, then shows the particles, plays
 * the sound and the spell animation, and appends this object to the list. For the last element of
 * a chain it also raises an event with the group id.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Bricks
{
	public class LightingSpellComponent : MonoBehaviour
	{
		#region PublicEvents
		
		/// <summary>
		/// Raised only by the element that Init marked as last in its chain, and it carries that
		/// chain's group id.
		/// </summary>
		public QAction<int> OnLastChainElementActivated = new QAction<int>();

		#endregion
		
		private List<GameObject> _pathList = new List<GameObject>();
		
		private LightingSpell _lightingSpell;

		[SerializeField]
		private Transform _particleEffects;

		[SerializeField , EventRef] 
		private string _lightingEffect  = "event:/Spells/combo_lighting";
		
		private float _delay;
		private bool _isLastInChain;
		private int _groupId;

		public Brick Brick { get; private set; }

		public void Init(LightingSpell lightingSpell, float delay, bool isLastInChain, int groupId, Brick brick)
		{
			_lightingSpell = lightingSpell;
			_delay = delay;
			_isLastInChain = isLastInChain;
			_groupId = groupId;
			Brick = brick;
		}
		
		public void Run(List<GameObject> pathList)
		{
			// The caller's list is stored by reference, so the append in PlayEffect lands in that
			// same list.
			_pathList = pathList;
			StartCoroutine(PlayEffect());
		}

		private IEnumerator PlayEffect()
		{
			// Hidden first so the effect shows only after the delay and the wait below.
			_particleEffects.gameObject.SetActive(false);
			yield return new WaitForSeconds(_delay);

			// Polled once per frame: a paused level, or any phase other than Game, holds the
			// activation back, so the delay is a minimum.
			while (_lightingSpell.Level.Paused || _lightingSpell.Level.LevelPhase != LevelPhase.Game)
				yield return null;

			_particleEffects.gameObject.SetActive(true);
			RuntimeManager.PlayOneShot(_lightingEffect);
			Brick.BrickAnimator.SetAnimation(Animations.BrickAnimator.BrickAnimationType.SpellBombing);
			_pathList.Add(gameObject);
			if (_isLastInChain)
			{
				OnLastChainElementActivated.Invoke(_groupId);
			}
		}
	}
}

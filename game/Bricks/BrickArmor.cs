/*
 * Caps incoming damage for its parent brick for a limited time. SetArmor starts or extends the
 * armored state, LateUpdate counts its duration down while the level is not paused, and the
 * brick's OnDestroing event ends it early. The UnderArmor bool on the effects animator follows the
 * state.
 */
using System;
using UnityEngine;

namespace Welvalin.Bricks
{
	public class BrickArmor : MonoBehaviour
	{
		private const string UnderArmorTrigger = "UnderArmor";
		
		[SerializeField] private Animator _effectsAnimator;

		private Brick _brick;

		private bool _isArmored;
		private float _armorDuration;
		private int _armorValue;
		
		private Brick Brick => _brick ? _brick : ( _brick = GetComponentInParent<Brick>());

		/// <summary>
		/// While armored, a hit deals at most the armor value, so a value of 1 turns a 3-damage hit
		/// into 1; otherwise damage passes through.
		/// </summary>
		public int AbsorbDamage(int damage) => (_isArmored) ? Math.Min(_armorValue, damage) : damage;

		public bool IsUnderArmor() => _isArmored;

		public void SetArmor(float armorDuration, int armorValue)
		{
			// A repeat call replaces the duration and value but leaves the animator as it is,
			// since it already shows armor.
			_armorDuration = armorDuration;
			_armorValue = armorValue;

			if (_isArmored)
				return;
			
			_isArmored = true;
			if(_effectsAnimator.isInitialized)
				_effectsAnimator.SetBool(UnderArmorTrigger, _isArmored);
		}

		private void OnEnable()
		{
			Brick.OnDestroing += OnBrickDestroying;
		}

		private void LateUpdate()
		{
			if(!_isArmored || Brick.Level.Paused)
				return;
			
			_armorDuration -= Time.deltaTime;
			if (_armorDuration <= 0)
			{
				_isArmored = false;
				_effectsAnimator.SetBool(UnderArmorTrigger, _isArmored);
			}
		}
		
		private void OnDisable()
		{
			Brick.OnDestroing -= OnBrickDestroying;
		}

		private void OnBrickDestroying()
		{
			_isArmored = false;
			_effectsAnimator.SetBool(UnderArmorTrigger, false);
		}
	}
}

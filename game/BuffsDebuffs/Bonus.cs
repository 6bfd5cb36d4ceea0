/*
 * Drives a falling bonus pickup. On each unpaused frame it destroys the bonus once the bonus
 * leaves the field. Half a second after it starts moving, it sends a bonus-appeared message. It
 * moves the bonus, its blick and its shadow toward negative z, with the speed divided when the
 * slow-time spell is on and covers it. Collect sends a caught message, updates statistics, shows
 * floating text, activates the bonus effect and starts a coroutine. That coroutine hides the
 * pickup, plays a splash and destroys the parent bonus two seconds later. Destruction raises
 * OnBonusDestroyed.
 */
using Welvalin.Arkanoid;
using Welvalin.BuffsDebuffs.Bonuses;
using Welvalin.BuffsDebuffs.Spells;
using Welvalin.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.BuffsDebuffs
{
	public class Bonus : BaseSceneObject
	{
		[SerializeField]
		protected ParticleSystem _splash;

		[SerializeField]
		protected GameObject _blick;

		[SerializeField]
		private GameObject _shadow;
		
		[SerializeField]
		private float _speed = 15f;

		[SerializeField]
		private float _rotateSpeed = 200f;

		/// <summary>
		/// The floating text appears at this point, 20 units toward negative z.
		/// </summary>
		private readonly Vector3 _floatingTextStartPoint = new Vector3
		{
			x = 0f
			, y = 0f
			, z = -20f
		};

		public BonusMode Mode
		{
			// The mode comes from the BaseBonus found by GetComponentInParent, which checks this
			// object first and then its parents.
			get { return BaseBonus.BonusMode; }
		}

		private Arkanoid.Level _level;

		/// <summary>
		/// Starts with an empty handler, so the Invoke in OnDestroy needs no null check.
		/// </summary>
		public System.Action<Bonus> OnBonusDestroyed = a => {  };

		private Vector3 _velocity;

		private BaseBonus BaseBonus
		{
			get
			{
				return _baseBonus ? _baseBonus : _baseBonus = Transform.GetComponentInParent<BaseBonus>();
			}
		}

		private Arkanoid.Level Level
		{
			get
			{
				return _level ? _level : _level = FindObjectOfType<Arkanoid.Level>();
			}
		}

		private Transform _transform;

		private BaseBonus _baseBonus;
		private SlowTimeBuff _slowTimeBuff;

		private Transform _blickTransform;
		private Transform _shadowTransform;

		
		private float _timeToShowInfoCard;

		private bool _bonusAppearEventTriggered;

		private Transform Transform
		{
			get { return _transform ? _transform : _transform = transform; }
		}
		private Transform BlickTransform
		{
			get { return _blickTransform ? _blickTransform : _blickTransform = _blick.transform; }
		}
		
		private Transform ShadowTransform
		{
			get { return _shadowTransform ? _shadowTransform : _shadowTransform = _shadow.transform; }
		}
		public void ImmediateBonusDestroy()
		{
			if (BaseBonus != null)
				Destroy(BaseBonus.gameObject);
		}

		private void Reset()
		{
			_timeToShowInfoCard = 0.5f;
		}

		private void Awake()
		{
			// Awake calls Reset so the card timer also starts at 0.5 seconds at runtime, not only
			// when reset in the editor.
			Reset();
		}

		private void Start()
		{
			// E.g. the default speed of 15 gives a velocity of (0,0,-15) units per second.
			_velocity = Vector3.back * _speed;
		}
		
		private void Update()
		{
			if (Paused)
				return;

			// Leaving the field destroys the whole bonus through its BaseBonus object.
			if (!Level.IsObjectInField(Transform.position))
			{
				ImmediateBonusDestroy();
				return;
			}
			
			if (!_bonusAppearEventTriggered)
			{
				_timeToShowInfoCard -= Time.deltaTime;
				if (_timeToShowInfoCard < 0)
				{
					MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new BonusAppearedMessage(BaseBonus.BonusMode), 0f);
					_bonusAppearEventTriggered = true;
				}
			}
			
			var velocity = _velocity;
			
			// The SlowTime controller's spell must be a SlowTimeBuff, or this cast throws.
			var spell = (SlowTimeBuff)Level.GetSpellController(SpellCategory.SlowTime).Spell;

			if (spell.IsSpellEnabled && spell.IsObjectInBuffZone(Transform))
			{
				// E.g. a divider of 3 slows 15 units per second to 5.
				velocity /= spell.BonusSpeedDivider;
			}
			
			Transform.position += velocity * Time.deltaTime;
			Transform.Rotate(Vector3.up, _rotateSpeed * Time.deltaTime);
			
			// The blick and shadow get the same move so they stay in step with the body; the
			// shadow does not rotate.
			BlickTransform.position += velocity * Time.deltaTime;
			BlickTransform.Rotate(Vector3.up, _rotateSpeed * Time.deltaTime);
			
			ShadowTransform.position += velocity * Time.deltaTime;
		}

		private void OnDestroy()
		{
			OnBonusDestroyed.Invoke(this);
		}

		public void Collect()
		{
			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new BonusCaughtMessage(BaseBonus.BonusMode), 0f);
			_level.LevelStatistic.OnBonusCaught();
			_level.SpawnFloatingText(I2.Loc.ScriptLocalization.Get(BaseBonus.GetLocalizationKey()), _floatingTextStartPoint, false);
			StartCoroutine(DefferedBonusDestroy());
			Level.BonusManager.ActivateBonus(BaseBonus.BonusMode);
		}

		private System.Collections.IEnumerator DefferedBonusDestroy()
		{
			// The pickup is hidden and its collider disabled first, so nothing can touch it while
			// the splash plays.
			gameObject.GetComponent<Renderer>().enabled = false;
			gameObject.GetComponent<Collider>().enabled = false;
			gameObject.GetComponent<Rigidbody>().isKinematic = true;
			_blick.SetActive(false);
			_shadow.SetActive(false);

			foreach (Transform child in Transform)
			{
				child.gameObject.SetActive(false);
			}

			// The splash is placed 2.5 units toward negative z from the body.
			_splash.transform.position = new Vector3(Transform.position.x,
				Transform.position.y,
				Transform.position.z - 2.5f);
			_splash.gameObject.SetActive(true);
			_splash.Play();

			yield return new WaitForSeconds(2);

			// Destroys the BaseBonus object, and with it this object if it is a child.
			ImmediateBonusDestroy();
		}
	}
}

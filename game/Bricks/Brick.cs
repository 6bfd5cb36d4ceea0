/*
 * Base class for a breakable brick that keeps health, visibility and armor, and routes damage,
 * healing, appearance and destruction to its view, animator and level. Damage enters through
 * CauseDamage. The Health setter detects a drop and calls DamageHandle, which at zero removes the
 * brick from the level and starts PlayDestroy. OnEnable and Recovery both go through Reset, which
 * registers the brick with the level and restores its configured health.
 */
using System.Collections;
using Welvalin.Arkanoid;
using Welvalin.Bricks.Animations;
using Welvalin.Bricks.BrickView;
using Welvalin.Bricks.DestroyBrick;
using Welvalin.Bricks.Enums;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Level.Scenes.Scripts.Base;
using Welvalin.Level.Scenes.Scripts.Enums;
using Welvalin.Managers;
using Welvalin.Shared.Library;
using Welvalin.Shared.Scripts.Save.Configs;
using Welvalin.UI.Arkanoid.Bricks;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Bricks
{
	public abstract class Brick : BaseSceneObject
	{
		/// <summary>
		/// Played on destruction, with the combo parameter set to the level's current combo
		/// progress.
		/// </summary>
		protected const string BrickAction6Destroy = "event:/Bricks/brick_action6_destroy";
		private const string BrickDestroyParamKey = "combo_brick_destroy";
		
		[SerializeField]
		private BrickName _brickName;
		[SerializeField]
		protected DestroyBrick.DestroyBrick _destroyBrick;
		[SerializeField]
		private BrickView.BrickView _view;
		[SerializeField]
		protected BrickAnimator _brickAnimator;
		[SerializeField]
		protected Collider _collider;
		[SerializeField]
		private int _health;
		[SerializeField]
		private BrickArmor _brickArmor;
		[SerializeField]
		private BrickConfig _brickConfig;
		
		private Welvalin.Arkanoid.Level _level;
		private bool _visible;
		private Transform _transform;

		/// <summary>
		/// Negative values are stored as zero, and DamageHandle runs only on a drop, with the old
		/// value: setting 5 to 3 calls DamageHandle(5), while a heal never calls it.
		/// </summary>
		public virtual int Health { get => _health; protected set {
			var prevHealth = _health;
			var heathChangedToLess = value < _health;
			_health = value < 0 ? 0 : value;
			View.UpdateView(this);
            
			if(heathChangedToLess)
				DamageHandle(prevHealth);
		}}
		
		public BrickName BrickName => _brickName;
		public Collider Collider => _collider;
		/// <summary>
		/// Cached lookups; Level is found by a scene search on its first use.
		/// </summary>
		public Transform Transform => _transform ? _transform : (_transform = transform);
		public Vector3 Position => Transform.localPosition;
		public BrickAnimator BrickAnimator => _brickAnimator ? _brickAnimator : (_brickAnimator = GetComponent<BrickAnimator>());
		/// <summary>
		/// Each set walks all child renderers and switches them together.
		/// </summary>
		public bool Visible {
			get => _visible;
			set {
				_visible = value;
				foreach (var element in GetComponentsInChildren<Renderer>())
				{
					element.enabled = Visible;
				}
			}
		}
		public BrickConfig BrickConfig => _brickConfig;
		public Welvalin.Arkanoid.Level Level => _level ? _level : (_level = FindObjectOfType<Welvalin.Arkanoid.Level>());
		public BrickArmor BrickArmor => _brickArmor;
		protected BrickView.BrickView View => _view;
		
		public QAction OnAppearance = new QAction();
		public QAction<Brick> OnDamaged = new QAction<Brick>();
		public QAction OnPause = new QAction();
		public QAction OnUnpause = new QAction();
		public QAction OnDestroing = new QAction();
		
		/// <summary>
		/// DamageHandle clears this, so a later Appearance call plays again.
		/// </summary>
		private bool IsAppeared { get; set; }
		protected bool IsReady { get; private set; }

		public void SetReady() => IsReady = true;

		public float GetDistanceTo(Vector3 pos) => Vector3.Distance(Transform.position, pos);

		public override void Pause()
		{
			base.Pause();
			OnPause.Invoke();
		}

		public override void Unpause()
		{
			base.Unpause();
			OnUnpause.Invoke();
		}

		public virtual void CauseDamage(int damage, bool isPureDamage = false)
		{
			// Zero or negative damage is ignored before the brick is revealed.
			if (damage <= 0)
				return;
			
			if (!Visible)
				Visible = true;
			
			// Armor caps damage unless isPureDamage is set; the clamp then keeps health at zero or
			// above, so 2 health and 5 damage takes away 2.
			if (!isPureDamage && BrickArmor != null)
				damage = BrickArmor.AbsorbDamage(damage);
			
			Health -= Mathf.Clamp(damage, 0, Health);
		}

		public virtual void Heal(int healAmount, float delay)
		{
			// Runs after the delay through CoroutineManager; a brick destroyed in the meantime
			// gets no heal, otherwise it gains health, plays Healing and moves to the next color.
			void HealBrick()
			{
				if (Health <= 0)
					return;
				
				Health += healAmount;
				
				BrickAnimator.SetAnimation(BrickAnimator.BrickAnimationType.Healing);
				
				_brickConfig.ChangeColor(BrickColorSettings.GetNextColor(_brickConfig.BrickColor));
			}
			
			CoroutineManager.RunWithDelay(HealBrick, delay);
		}

		public void Appearance()
		{
			// Hidden bricks never appear this way, and a brick that has already appeared is
			// skipped until damage clears IsAppeared.
			if (BrickConfig.IsHiddenBrick || IsAppeared)
				return;
			
			IsAppeared = true;

			if(BrickAnimator != null)
				BrickAnimator.PlayAppearanceAnimation();
			
			OnAppearance.Invoke();
		}

		/// <summary>
		/// Turns back on what DisableBrickView switched off, after Reset restores health and level
		/// registration.
		/// </summary>
		public virtual void Recovery()
		{
			Reset();
			IsAppeared = true;
			_collider.enabled = true;
			View.gameObject.SetActive(true);
			View.HealthBar.gameObject.SetActive(true);
			BrickAnimator.PlayAppearanceAnimation();
			
			if (BrickArmor != null)
				BrickArmor.gameObject.SetActive(true);
			
			OnAppearance.Invoke();
		}

		protected virtual void Reset()
		{
			Level.AddBrick(this);
			_collider.enabled = true;
			// The bar's start count is set before Health so the fill is measured against the
			// configured maximum.
			View.HealthBar.SetStartHealthCount(BrickConfig.Health);
			Health = BrickConfig.Health;
			Visible = true;
		}
		
		protected virtual void DamageHandle(int prevHealth)
		{
			IsAppeared = false;
			// While armor is active, the under-armor variant of the damage animation plays; a dead
			// brick gets no damage animation here.
			if (BrickAnimator != null && Health > 0) 
				BrickAnimator.SetAnimation(BrickArmor != null && BrickArmor.IsUnderArmor() ? BrickAnimator.BrickAnimationType.BrickDamagedUnderArmor : BrickAnimator.BrickAnimationType.BrickDamaged);
			
			View.HealthBar.SetValue(prevHealth, Health);
			OnDamaged.Invoke(this);
			
			// At zero health the brick leaves the level's list before the destroy sequence starts.
			if (Health > 0)
				return;
            
            Level.RemoveBrick(this);
            PlayDestroy();
		}

		protected virtual void OnEnable()
		{
			Level.OnLevelPhaseChanged += LevelPhaseChanged;
			
			// Hidden bricks are reset like the rest, then their collider, view and health bar are
			// switched off.
			Reset();
			View.HideMarker();

			if (!BrickConfig.IsHiddenBrick)
				return;
			
			View.HealthBar.gameObject.SetActive(false);
			_collider.enabled = false;
			View.gameObject.SetActive(false);
		}

		protected virtual void OnDisable()
		{
			Level.OnLevelPhaseChanged -= LevelPhaseChanged;
		}

		private void LevelPhaseChanged(LevelPhase phase)
		{
			// Shows the marker on any phase change except into Intro, and only for a living brick
			// with a protective wall.
			if (phase == LevelPhase.Intro || !BrickConfig.HasProtectiveWall() || Health <= 0)
				return;
			
			View.ShowMarker();
		}

		public virtual void PlayDestroy()
		{
			// OnDestroing listeners, BrickArmor among them, run before the effect, the sound and
			// the view teardown.
			OnDestroing.Invoke();
			if(_destroyBrick != null)
				_destroyBrick.Show(this);
			
			FMODUnity.RuntimeManager.PlayOneShot(BrickAction6Destroy, BrickDestroyParamKey, Level.ComboManager.CurrentProgress);

			StartCoroutine(DefferedBrickDestroy());
		}
		
		protected virtual IEnumerator DefferedBrickDestroy()
		{
			DisableBrickView();
			// In this base version the view is disabled at once, and nothing follows the
			// half-second wait.
			yield return new WaitForSeconds(0.5f);
		}
		
		protected virtual void DisableBrickView()
		{
			// Reports this brick's Category to the messaging system and clears the protective wall
			// category in the config.
			MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new BrickDestroyedMessage(Category));
			BrickConfig.ProtectiveWallCategory = ProtectiveWallCategory.None;
			
			_collider.enabled = false;
			BrickAnimator.SetAnimation(BrickAnimator.BrickAnimationType.Die);
			View.gameObject.SetActive(false);
			View.HideMarker();
			View.HealthBar.gameObject.SetActive(false);
			if (BrickArmor != null)
				BrickArmor.gameObject.SetActive(false);
		}

		protected abstract BrickCategory Category { get; }

		/// <summary>
		/// BrickHealer skips bricks that return true here, so healers do not heal each other.
		/// </summary>
		public virtual bool IsHealer() => false;
	}
}

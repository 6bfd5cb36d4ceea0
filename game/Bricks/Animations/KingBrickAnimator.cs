/*
 * Drives the king brick's Animator and sounds. Public methods start skills and anger by setting
 * triggers. The Events hooks forward to QAction listeners and set or clear the skill flags.
 * SetAnimation maps generic brick states onto this animator. The flags are shared state: the
 * movement setters fire any skill whose flag is still set again when a move starts, and the jump,
 * fog, anger and recovery flags block the laugh and damage reactions.
 */
using FMODUnity;
using Welvalin.Level.Balls.Scripts;
using Welvalin.Shared.Library;
using UnityEngine;

namespace Welvalin.Bricks.Animations
{
	public class KingBrickAnimator : BrickAnimator
	{
		/// <summary>
		/// Animator parameter names: Damage is an int, MoveLeft, MoveRight and Jump are bools, and
		/// the rest are triggers.
		/// </summary>
		private const string Damage = "Damage";
		private const string MoveLeft = "MoveLeft";
		private const string MoveRight = "MoveRight";
		private const string Jump = "Jump";
		private const string AntibonusesSkill = "AntibonusesSkill";
		private const string SuperHitSkill = "SuperHitSkill";
		private const string RecoverySkill = "RecoverySkill";
		private const string FogSkill = "FogSkill";
		private const string Angry = "Angry";
		
		/// <summary>
		/// FMOD event paths chosen in the inspector, each played once by the matching sound hook at
		/// the end of the class.
		/// </summary>
		[SerializeField, EventRef]
		private string _kingbrickAntibonus;
		[SerializeField, EventRef]
		private string _kingbrickFog;
		[SerializeField, EventRef]
		private string _kingbrickJump;
		[SerializeField, EventRef]
		private string _kingbrickRage;
		[SerializeField, EventRef]
		private string _kingbrickResurection;
		[SerializeField, EventRef]
		private string _kingbrickSuperhit;
		[SerializeField, EventRef]
		private string _kingbrickDeath;
		
		/// <summary>
		/// Each QAction is invoked only by its matching hook in the Events region below.
		/// </summary>
		public QAction OnStartShakeCamera = new QAction();
		public QAction OnEndShakeCamera = new QAction();
		public QAction OnDamageAnimationEnd = new QAction();
		public QAction OnAngerAnimationEnd = new QAction();
		public QAction OnLaughtAnimationEnd = new QAction();
		
		public QAction OnDefaultSkillAnimation = new QAction();
		public QAction OnDefaultSkillAnimationEnd = new QAction();
		
		public QAction OnSupperSkillAnimation = new QAction();
		public QAction OnSupperSkillAnimationEnd = new QAction();

		public QAction OnRecoverySkillAnimation = new QAction();
		public QAction OnRecoverySkillAnimationEnd = new QAction();
		
		public QAction OnFogSkillAnimation = new QAction();
		public QAction OnFogSkillAnimationEnd = new QAction();

		public QAction OnsupperJumpAnimation = new QAction();
		
		public QAction OnDeathAnimationEnd = new QAction();

		private bool _isMoveLeft;
		private bool _isMoveRight;
		private bool _isJump;
		/// <summary>
		/// Skill flags set when a skill starts and cleared by its end hook; while one is set, the
		/// movement setters fire that skill's trigger again.
		/// </summary>
		private bool _isAntibonusUse;
		private bool _isSupperSkillUse;
		private bool _isRecoverySkillUse;
		
		/// <summary>
		/// Turning movement on fires the antibonus and super hit triggers again if their flags are
		/// still set; turning it off only updates the Animator bool.
		/// </summary>
		public bool IsMoveLeft {
			get => _isMoveLeft;
			set {
				_isMoveLeft = value;
				Animator.SetBool(MoveLeft, IsMoveLeft);
				if (!value)
					return;
				
				if (_isAntibonusUse)
					ActivateAntibonusesSkill();
				
				if (_isSupperSkillUse)
					ActivateSupperHitSkill();
			}
		}

		/// <summary>
		/// Same as IsMoveLeft, for the right-hand move bool.
		/// </summary>
		public bool IsMoveRight {
			get => _isMoveRight;
			set {
				_isMoveRight = value;
				Animator.SetBool(MoveRight, IsMoveRight);
				if (!value)
					return;
				
				if (_isAntibonusUse)
					ActivateAntibonusesSkill();
				
				if (_isSupperSkillUse)
					ActivateSupperHitSkill();
			}
		}

		/// <summary>
		/// Besides the Jump bool, this restores normal playback speed; while true, Update skips the
		/// base work and the antibonus skill cannot start.
		/// </summary>
		public bool IsJump {
			get => _isJump;
			set {
				_isJump = value;
				Animator.speed = 1;
				Animator.SetBool(Jump, _isJump);
			}
		}
		
		public bool IsFogSkillUse { get; private set; }
		
		public bool IsSupperHitSkill => _isSupperSkillUse;

		public bool IsAntibonusSkill => _isAntibonusUse;

		private bool IsAnger { get; set; }

		public void ActivateAntibonusesSkill()
		{
			// During a jump no antibonus starts and the flag stays as it was.
			if (IsJump)
				return;
				
			_isAntibonusUse = true;
			Animator.speed = 1;
			Animator.SetTrigger(AntibonusesSkill);
		}

		public void ActivateSupperHitSkill()
		{
			_isSupperSkillUse = true;
			Animator.speed = 1;
			Animator.SetTrigger(SuperHitSkill);
		}

		public void ActiveRecoverySkill()
		{
			_isRecoverySkillUse = true;
			Animator.speed = 1;
			Animator.SetTrigger( RecoverySkill);
		}

		public void ActiveFogSkill()
		{
			IsFogSkillUse = true;
			Animator.speed = 1;
			Animator.SetTrigger(FogSkill);
		}

		/// <summary>
		/// IsAnger stays true until AngerAnimationEnd and blocks the laugh and damage reactions in
		/// SetAnimation.
		/// </summary>
		public void Anger()
		{
			Animator.speed = 1;
			Animator.SetTrigger(Angry);
			IsAnger = true;
		}

#region Events
		/// <summary>
		/// Parameterless hooks that only forward to their QAction.
		/// </summary>
		public void StartShakeCamera() => OnStartShakeCamera.Invoke();
		public void EndShakeCamera() => OnEndShakeCamera.Invoke();

		/// <summary>
		/// The skill hooks keep the flags in step: a start hook sets a flag and its end hook clears
		/// it, except the super hit flag, which both super hit hooks clear.
		/// </summary>
		public void OnDefaultSkill()
		{
			_isAntibonusUse = true;
			OnDefaultSkillAnimation.Invoke();
		}

		public void OnDefaultSkillEnd()
		{
			_isAntibonusUse = false;
			OnDefaultSkillAnimationEnd.Invoke();
		}

		public void OnSupperSkill()
		{
			OnSupperSkillAnimation.Invoke();
			_isSupperSkillUse = false;
		}

		public void OnSupperSkillEnd()
		{
			OnSupperSkillAnimationEnd.Invoke();
			_isSupperSkillUse = false;
		}

		public void OnRecoverySkill()
		{
			OnRecoverySkillAnimation.Invoke();
			_isRecoverySkillUse = true;
		}

		public void OnRecoverySkillEnd()
		{
			OnRecoverySkillAnimationEnd.Invoke();
			_isRecoverySkillUse = false;
		}

		public void OnFogSkill()
		{
			OnFogSkillAnimation.Invoke();
			IsFogSkillUse = true;
		}
		public void OnFogSkillEnd()
		{
			OnFogSkillAnimationEnd.Invoke();
			IsFogSkillUse = false;
		}

		public void OnJumpStart()
		{
			OnsupperJumpAnimation.Invoke();
		}

		public void OnDamageEnd() => OnDamageAnimationEnd.Invoke();
		public void OnLaughtEnd() => OnLaughtAnimationEnd.Invoke();
		public void AngerAnimationEnd()
		{
			IsAnger = false;
			OnAngerAnimationEnd.Invoke();
		}
		public void DeathAnimationEnd() => OnDeathAnimationEnd.Invoke();
#endregion
		public override void SetAnimation(BrickAnimationType brickAnimationType)
		{
			switch (brickAnimationType)
			{
				case BrickAnimationType.DefaultIdle:
				{
					// Repeated default idle requests do not fire Idle again; unlike Idle below,
					// this case also clears the freeze bool.
					if (_currentAnimation == BrickAnimationType.DefaultIdle)
						return;

					_currentAnimation = BrickAnimationType.DefaultIdle;
					Animator.speed = 1;
					Animator.SetBool(IsFreeze, false);
					Animator.SetTrigger(Idle);
					break;
				}

				case BrickAnimationType.Idle:
				{
					Animator.speed = 1;
					Animator.SetTrigger(Idle);
					_currentAnimation = BrickAnimationType.Idle;
					break;
				}

				case BrickAnimationType.BrickFreezed:
				{
					Animator.speed = 1;
					Animator.SetBool(IsFreeze, true);
					_currentAnimation = BrickAnimationType.BrickFreezed;
					break;
				}

				case BrickAnimationType.BallLoose:
				{
					// No laugh for a dead brick or while jumping, using fog, angry or recovering;
					// Action1 then Idle plays the reaction and returns to idle.
					if (Brick.Health <= 0 || IsJump || IsFogSkillUse || IsAnger || _isRecoverySkillUse)
						return;

					Animator.speed = 1;
					Animator.SetTrigger(Action1);
					Animator.SetTrigger(Idle);
					_currentAnimation = BrickAnimationType.BallLoose;
					RuntimeManager.PlayOneShot(BrickAction1Laugh);
					break;
				}

				case BrickAnimationType.BrickDamaged:
				{
					if (IsJump || IsFogSkillUse || IsAnger || _isRecoverySkillUse)
						return;
					
					Animator.speed = 1;
					// Unity's integer Random.Range excludes the upper bound, so rand is 1, 2 or 3;
					// a roll of 2, for example, sets Damage to 3 before Action3 fires.
					var rand = Random.Range(0, 3) + 1;
					Animator.SetInteger(Damage, rand);
					Animator.SetTrigger(Action3);
					_currentAnimation = BrickAnimationType.BrickDamaged;
					RuntimeManager.PlayOneShot(BrickEventKick);
					break;
				}

				// These two cases, and any type not listed, such as Healing or Die requested by
				// Brick, change nothing on this animator.
				case BrickAnimationType.SpellBombing:
					break;

				case BrickAnimationType.BrickAppearance:
					break;
			}
		}

		protected override void BallDied(Ball ball)
		{
			// The laugh can still be suppressed by the checks in SetAnimation.
			Animator.speed = 1;
			SetAnimation(BrickAnimationType.BallLoose);
		}

		protected override void Update()
		{
			// While the brick is moving or jumping, the base per-frame logic does not run.
			if (IsMoveLeft || IsMoveRight || IsJump)
				return;
			
			base.Update();
		}

		/// <summary>
		/// Sound hooks: each plays its inspector-chosen FMOD event once.
		/// </summary>
		public void OnAntibonus() => RuntimeManager.PlayOneShot(_kingbrickAntibonus);
		public void OnFog() => RuntimeManager.PlayOneShot(_kingbrickFog);
		public void OnJumpEnd() => RuntimeManager.PlayOneShot(_kingbrickJump);
		public void OnRage() => RuntimeManager.PlayOneShot(_kingbrickRage);
		public void OnResurection() => RuntimeManager.PlayOneShot(_kingbrickResurection);
		public void OnSuperhit() => RuntimeManager.PlayOneShot(_kingbrickSuperhit);
		public void OnDeath() => RuntimeManager.PlayOneShot(_kingbrickDeath);
	}
}

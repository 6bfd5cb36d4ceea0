/*
 * A brick with a directional shield. The orientation setter turns the body and the shield to a yaw
 * for one of four compass directions. OnEnable and Recovery reset the orientation from the brick
 * config. The shield collider turns off when the destroy plays and back on at recovery. When the
 * animator reports that the destroy animation has ended, the deferred destroy coroutine starts.
 * Rotate steps the orientation a quarter turn.
 */
using System;
using Welvalin.Bricks.Animations;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Welvalin.Bricks
{
	/// <summary>
	/// OnEnable runs in the editor as well, so the configured orientation also shows in the scene
	/// view.
	/// </summary>
	[ExecuteInEditMode]
	public sealed class ShieldBrick : Brick
	{
		[SerializeField]
		private Transform _bodyTransform;

		[SerializeField]
		private Transform _shieldTransform;

		[SerializeField]
		private Collider _shieldCollider;

		private ShieldOrientation _orientation;

		protected override BrickCategory Category
		{
			get { return BrickCategory.Shield; }
		}

		public ShieldOrientation Orientation
		{
			get { return _orientation; }
			set
			{
				_orientation = value;

				// The North yaw of 180 degrees is set first and stays for any value that no case
				// matches.
				_bodyTransform.rotation = Quaternion.Euler(0, 180, 0); 
				_shieldTransform.rotation = Quaternion.Euler(0, 180, 0);
				
				switch (_orientation)
				{
					case ShieldOrientation.South:
						_bodyTransform.rotation = Quaternion.Euler(0, 0, 0); 
						_shieldTransform.rotation = Quaternion.Euler(0, 0, 0);
						break;
					case ShieldOrientation.West:
						_bodyTransform.rotation = Quaternion.Euler(0, 90, 0); 
						_shieldTransform.rotation = Quaternion.Euler(0, 90, 0);
						break;
					case ShieldOrientation.East:
						_bodyTransform.rotation = Quaternion.Euler(0, -90, 0); 
						_shieldTransform.rotation = Quaternion.Euler(0, -90, 0);
						break;
					case ShieldOrientation.North:
						_bodyTransform.rotation = Quaternion.Euler(0, 180, 0); 
						_shieldTransform.rotation = Quaternion.Euler(0, 180, 0);
						break;
				}
			}
		}

		public override void PlayDestroy()
		{
			base.PlayDestroy();
			
			// Turned off after the base destroy, so the shield stops colliding while the brick is
			// destroyed.
			_shieldCollider.enabled = false;
		}

		public override void Recovery()
		{
			base.Recovery();

			Orientation = BrickConfig.ShieldOrientation;

			_shieldCollider.enabled = true;
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// BrickAnimator must be a ShieldBrickAnimator, or this cast throws.
			var shieldBrickAnimator = (ShieldBrickAnimator)BrickAnimator;

			shieldBrickAnimator.BrickDestroyEnd += StartDefferedDestroy;
			Orientation = BrickConfig.ShieldOrientation;
		}

		protected override void OnDisable()
		{
			base.OnDisable();

			var shieldBrickAnimator = (ShieldBrickAnimator)BrickAnimator;

			shieldBrickAnimator.BrickDestroyEnd -= StartDefferedDestroy;
		}

		private void StartDefferedDestroy()
		{
			StartCoroutine(DefferedBrickDestroy());
		}

		public void Rotate()
		{
			// Cycles South, West, North, East and back to South, with yaws 0, 90, 180 and -90. Any
			// other value is left unchanged.
			switch (Orientation)
			{
				case ShieldOrientation.South:
					Orientation = ShieldOrientation.West;
					break;
				case ShieldOrientation.West:
					Orientation = ShieldOrientation.North;
					break;
				case ShieldOrientation.North:
					Orientation = ShieldOrientation.East;
					break;
				case ShieldOrientation.East:
					Orientation = ShieldOrientation.South;
					break;
			}
		}
	}
}

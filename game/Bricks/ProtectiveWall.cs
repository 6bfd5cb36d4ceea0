/*
 * Removes a protective wall once the bricks of its category are gone. The wall listens to the
 * level's brick-destroyed event. When a destroyed brick has a wall category and the level holds no
 * brick of this wall's category, it disables the colliders of every child wall section, plays the
 * hide animation and destroys the wall one second later. It also maps colour names to wall
 * categories.
 */
using System.Collections;
using Welvalin.Arkanoid;
using Welvalin.Shared.Scripts.Save.Configs;
using UnityEngine;

namespace Welvalin.Bricks
{
	public class ProtectiveWall : MonoBehaviour
	{
		private static readonly int AppearanceTrigger = Animator.StringToHash("Appearance");
		private static readonly int HideTrigger = Animator.StringToHash("Hide");

		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private WallConfig _wallConfig;

		private Arkanoid.Level _level;

		private Arkanoid.Level Level
		{
			get
			{
				// Found once with FindObjectOfType and then cached. Unity's null check makes it
				// search again if the cached level has been destroyed.
				return _level ? _level : _level = FindObjectOfType<Arkanoid.Level>();
			}
		}

		public static ProtectiveWallCategory StringToCategory(string name)
		{
			switch (name)
			{
				// Green and Orange each have two names mapped to them, and any unknown name gives
				// None.
				case "Blue": return ProtectiveWallCategory.Blue;
				case "Green":
				case "DarkBlue": return ProtectiveWallCategory.Green;
				case "Orange":
				case "DarkPurple": return ProtectiveWallCategory.Orange;
				case "Purple": return ProtectiveWallCategory.Purple;
				default: return ProtectiveWallCategory.None;
			}
		}

		public void PlayAppearanceAnimation()
		{
			 _animator.SetTrigger(AppearanceTrigger);
		}

		private void Start()
		{
			Level.OnBrickDestroyed += CurrentLevel_OnBrickDestroyed;
		}

		private void OnDisable()
		{
			Level.OnBrickDestroyed -= CurrentLevel_OnBrickDestroyed;
		}

		private void CurrentLevel_OnBrickDestroyed(Brick brick)
		{
			// Returns for destroyed bricks with no wall category, and while the level still has a
			// brick of this wall's own category.
			if (brick.BrickConfig.ProtectiveWallCategory == ProtectiveWallCategory.None ||
			    Level.HasProtectiveWallBrick(_wallConfig.ProtectiveWallCategory))
				return;

			var wallSections = transform.GetComponentsInChildren<WallSection>();

			foreach (var section in wallSections)
			{
				section.DisableColliders();
			}

			// The appearance trigger is reset so that a pending appearance cannot play after the
			// hide.
			_animator.ResetTrigger(AppearanceTrigger);
			_animator.SetTrigger(HideTrigger);

			StartCoroutine(DefferedDestroy(1, gameObject));

			// Unsubscribes at once, so later destroyed bricks cannot start the hide again.
			Level.OnBrickDestroyed -= CurrentLevel_OnBrickDestroyed;
		}

		private static IEnumerator DefferedDestroy(float time, Object go)
		{
			yield return new WaitForSeconds(time);

			Destroy(go);
		}
	}
}

/*
 * Base for bonus pickups. Each subclass names its bonus mode, and the mode also builds the
 * localization key. Every bonus destroys itself when the level reports that a ball died.
 */
using Welvalin.Arkanoid;
using Welvalin.Enums;
using Welvalin.Level.Balls.Scripts;
using UnityEngine;

namespace Welvalin.BuffsDebuffs.Bonuses
{
	public abstract class BaseBonus : MonoBehaviour
	{
		[SerializeField]
		private GameObject _body;

		[SerializeField]
		private Bonus _bonus;

		public abstract BonusMode BonusMode { get; }

		public GameObject Body
		{
			get { return _body; }
		}

		public Bonus Bonus
		{
			get { return _bonus; }
		}

		public string GetLocalizationKey()
		{
			// E.g. the mode BigBall gives "Main/bonus_name_BigBall".
			return "Main/bonus_name_" + BonusMode;
		}
		
		private Arkanoid.Level _level;

		private Arkanoid.Level Level
		{
			get
			{
				return _level ? _level : _level = FindObjectOfType<Arkanoid.Level>();
			}
		}

		private void Start()
		{
			Level.OnBallDied += OnBallDied;
		}

		private void OnDestroy()
		{
			// The Level getter may find no level, so the unsubscribe is guarded.
			if (Level != null)
				Level.OnBallDied -= OnBallDied;
		}

		private void OnBallDied(Ball ball)
		{
			Destroy(gameObject);
		}
	}
}

/*
 * Collects gameplay counters for a single level through the On* calls and end-of-level details
 * through OnLevelEnd. GetStatistic turns them into ten string pairs, and ToString joins those
 * pairs as "key=value; ". Keys mix snake_case and camelCase spellings.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Welvalin.Arkanoid
{
	public class LevelStatistic
	{
		private int _ballHitsPaddleCount;
		private int _ballLaunchesCount;
		private int _brickDestroyedCount;
		private int _bonusesCaughtCount;
		private int _resourcesCaughtCount;
		private bool _isWin;
		private float _playTime;
		private int _houseId;
		private int _timesCompleted;
		private int _houseLevel;

		/// <summary>
		/// _isWin and _playTime keep their defaults of false and 0 until OnLevelEnd runs.
		/// </summary>
		public LevelStatistic()
		{
			_ballHitsPaddleCount = 0;
			_ballLaunchesCount = 0;
			_brickDestroyedCount = 0;
			_bonusesCaughtCount = 0;
			_resourcesCaughtCount = 0;
			_houseId = 0;
			_timesCompleted = 0;
			_houseLevel = 0;
		}

		public void OnBallHitsPaddle()
		{
			_ballHitsPaddleCount++;
		}

		public void OnBallLaunches()
		{
			_ballLaunchesCount++;
		}

		public void OnBrickDestroyed()
		{
			_brickDestroyedCount++;
		}

		public void OnBonusCaught()
		{
			_bonusesCaughtCount++;
		}

		public void OnResourceCaught()
		{
			_resourcesCaughtCount++;
		}

		/// <summary>
		/// Overwrites only the end-of-level fields and leaves the counters untouched, so calling it
		/// again replaces these details while the counts keep growing.
		/// </summary>
		public void OnLevelEnd(bool isWin, float playTime, int houseId, int timesCompleted, int houseLevel)
		{
			_isWin = isWin;
			_playTime = playTime;
			_houseId = houseId;
			_timesCompleted = timesCompleted;
			_houseLevel = houseLevel;
		}

		public override string ToString()
		{
			StringBuilder result = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in GetStatistic())
			{
				result.Append(pair.Key);
				result.Append("=");
				result.Append(pair.Value);
				// The separator follows every pair, including the last, e.g. "ball_hits_paddle=3;
				// ...; houseLevel=2; ".
				result.Append("; ");
			}

			return result.ToString();
		}

		public Dictionary<string, string> GetStatistic()
		{
			Dictionary<string, string> result = new Dictionary<string, string>();
			result.Add("ball_hits_paddle", _ballHitsPaddleCount.ToString());
			result.Add("ball_launches", _ballLaunchesCount.ToString());
			result.Add("brick_destroyed", _brickDestroyedCount.ToString());
			result.Add("bonuses_caught", _bonusesCaughtCount.ToString());
			result.Add("resources_caught", _resourcesCaughtCount.ToString());
			// bool.ToString yields "True" or "False".
			result.Add("is_win", _isWin.ToString());
			// Formatted with the current culture, so 12.5 seconds becomes "12,5" where the decimal
			// separator is a comma.
			result.Add("play_time", _playTime.ToString(NumberFormatInfo.CurrentInfo));
			result.Add("houseId", _houseId.ToString());
			result.Add("timesCompleted", _timesCompleted.ToString());
			result.Add("houseLevel", _houseLevel.ToString());
			return result;
		}
	}
}

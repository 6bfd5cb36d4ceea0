/*
 * Counts balls lost in a row per house id in memory; a win or a spell use on that house resets the
 * count to zero. Per-spell use totals are kept in PlayerPrefs under the spell category's name. A
 * hint is due once a house reaches four losses in a row.
 */
using System.Collections.Generic;
using Welvalin.Shared.Scripts.Enums;
using UnityEngine;

namespace Welvalin.Map.Scripts.Controllers
{
	public class SpellHintCounter
	{
		private const int BallsDiesCountForHint = 4;
		
		private readonly Dictionary<int, int> _ballLossedInRawByLevel = new Dictionary<int, int>();
		
		public void OnBallDied(int houseId)
		{
			if (_ballLossedInRawByLevel.ContainsKey(houseId))
			{
				_ballLossedInRawByLevel[houseId]++;
			}
			else
			{
				_ballLossedInRawByLevel[houseId] = 1;
			}
		}

		public void OnSpellUsedOnLevel(int houseId, SpellCategory spellCategory)
		{
			_ballLossedInRawByLevel[houseId] = 0;
			string spellCategoryName = spellCategory.ToString();
			
			if (PlayerPrefs.HasKey(spellCategoryName))
			{
				PlayerPrefs.SetInt(spellCategoryName, PlayerPrefs.GetInt(spellCategoryName) + 1);
			}
			else
			{
				PlayerPrefs.SetInt(spellCategoryName, 1);
			}
			
		}
		
		public int SpellUseCount(SpellCategory spellCategory)
		{
			string spellCategoryName = spellCategory.ToString();
			if (!PlayerPrefs.HasKey(spellCategoryName))
			{
				return 0;
			}
			
			return PlayerPrefs.GetInt(spellCategoryName);
		}

		public void OnLevelWin(int houseId)
		{
			_ballLossedInRawByLevel[houseId] = 0;
		}

		public int BallsLostonLevel(int houseId)
		{
			// Unknown house ids give 0, the default TryGetValue leaves in value.
			_ballLossedInRawByLevel.TryGetValue(houseId, out int value);
			return value;
		}

		/// <summary>
		/// Example: four OnBallDied calls for a house give 4, which meets BallsDiesCountForHint and
		/// returns true.
		/// </summary>
		public bool NeedShowSpellHintForLevel(int houseId)
		{
			if (!_ballLossedInRawByLevel.ContainsKey(houseId))
			{
				return false;
			}

			return _ballLossedInRawByLevel[houseId] >= BallsDiesCountForHint;
		}
	}
}

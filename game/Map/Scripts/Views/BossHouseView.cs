/*
 * Replaces the base not-available sound with a one-shot of the configured FMOD boss event.
 */
using UnityEngine;

namespace Welvalin.Map.Scripts.Views
{
	public class BossHouseView : HouseView
	{
		[SerializeField, FMODUnity.EventRef] private string _bossActionNotAvailableSound = "event:/Bricks/king/king_laugh_tap";

		protected override void PlayNotAvailableActionSoud()
		{
			FMODUnity.RuntimeManager.PlayOneShot(_bossActionNotAvailableSound);
		}
	}
}

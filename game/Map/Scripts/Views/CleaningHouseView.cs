/*
 * Adds to HouseView a hide animation for the cleaning place and an FMOD hammer one-shot at the
 * view's position.
 */
using Welvalin.Shared.Scripts;
using UnityEngine;

namespace Welvalin.Map.Scripts.Views
{
	public class CleaningHouseView : HouseView
	{
		[SerializeField, FMODUnity.EventRef] private string _hammerSound = "event:/Buildings/FXS/house_building_hammer";
		
		private static readonly int HideTrigger = Animator.StringToHash("Hide");
		
		public float HideCleaningAnimation()
		{
			Animator.SetTrigger(HideTrigger);
			
			// Returns the HideCleaningPlace clip length so callers can wait for the hide to
			// finish.
			return Animator.ClipLength("HideCleaningPlace");
		}

		public void PlayHammerSound()
		{
			FMODUnity.RuntimeManager.PlayOneShot(_hammerSound, transform.position);
		}
	}
}

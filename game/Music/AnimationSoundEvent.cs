/*
 * Plays or stops one of several FMOD event emitters by index, so that animation events can trigger
 * sounds.
 */
using UnityEngine;

namespace Welvalin.Music
{
	public class AnimationSoundEvent : MonoBehaviour
	{
		[SerializeField] private FMODUnity.StudioEventEmitter[] _emitters;

		public void Play(int index)
		{
			// An index outside the array is ignored instead of throwing.
			if (index >= 0 && index < _emitters.Length)
			{
				_emitters[index].Play();
			}
		}

		public void StopSound(int index)
		{
			if (index >= 0 && index < _emitters.Length)
			{
				_emitters[index].Stop();
			}
		}
	}
}

/*
 * Sets a named parameter on one FMOD emitter, so that animation events can drive a sound
 * parameter.
 */
using UnityEngine;

namespace Welvalin.Music
{
	public class AnimationSoundEventParameters : MonoBehaviour
	{
		[SerializeField] private FMODUnity.StudioEventEmitter _emitter;
		[SerializeField] private string _parameterName;

		public void SetValue(float value)
		{
			_emitter.SetParameter(_parameterName, value);
		}
	}
}

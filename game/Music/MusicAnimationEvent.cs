/*
 * Plays up to two configured FMOD one-shot events at this object's position, for use by animation
 * events.
 */
using UnityEngine;

namespace Welvalin.Music
{
    public class MusicAnimationEvent : MonoBehaviour
    {
        [SerializeField] [FMODUnity.EventRef] private string _event1;
        [SerializeField] [FMODUnity.EventRef] private string _event2;
        
        private Transform _transform;
        private bool _isInit;
        private Vector3 _position;

        private Transform Transform
        {
            get
            {
                return _transform ?? (_transform = transform);
            }
        }
        
        /// <summary>
        /// The position is cached on the first call, so sounds stay at the point where the object
        /// was when one first played.
        /// </summary>
        private Vector3 Position
        {
            get
            {
                if (!_isInit)
                {
                    _isInit = true;
                    _position = Transform.position;
                }
                
                return _position;
            }
        }
        
        public void PlaySound()
        {
            // An event left empty in the inspector is skipped instead of being passed to FMOD.
            if (!string.IsNullOrEmpty(_event1))
            {
                FMODUnity.RuntimeManager.PlayOneShot(_event1, Position);
            }
        }
        
        public void PlaySound2()
        {
            if (!string.IsNullOrEmpty(_event2))
            {
                FMODUnity.RuntimeManager.PlayOneShot(_event2, Position);
            }
        }
    }
}

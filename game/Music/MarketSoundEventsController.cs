/*
 * Plays four fixed FMOD one-shot sounds at this object's position, one method per sound, for use
 * by animation events.
 */
using UnityEngine;

namespace Welvalin.Music
{
    public class MarketSoundEventsController : MonoBehaviour
    {
        [SerializeField] [FMODUnity.EventRef] private string _boxes;
        [SerializeField] [FMODUnity.EventRef] private string _tube;
        [SerializeField] [FMODUnity.EventRef] private string _wood;
        [SerializeField] [FMODUnity.EventRef] private string _squeak;

        private bool _isInit;
        private Vector3 _position; 

        /// <summary>
        /// The position is read once, at the first sound, and reused afterwards, so any later
        /// movement of the object does not move the sounds.
        /// </summary>
        private Vector3 Position
        {
            get
            {
                if (!_isInit)
                {
                    _isInit = true;
                    _position = transform.position;
                }
                
                return _position;
            }
        }
        
        public void PlayBoxesSound()
        {
            FMODUnity.RuntimeManager.PlayOneShot(_boxes, Position);
        }

        public void PlayTubeSound()
        {
            FMODUnity.RuntimeManager.PlayOneShot(_tube, Position);
        }

        public void PlayWoodSound()
        {
            FMODUnity.RuntimeManager.PlayOneShot(_wood, Position);
        }
		
		public void PlaySqueakSound()
        {
            FMODUnity.RuntimeManager.PlayOneShot(_squeak, Position);
        }
    }
}

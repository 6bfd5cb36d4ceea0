/*
 * Places a marker over a level's view, and for a newly reached level plays a sound and shows a
 * particle effect that turns itself off after 2.5 seconds.
 */
using System.Collections;
using Welvalin.Map.Scripts.Views;
using UnityEngine;

namespace Welvalin.Map
{
    public class LevelCursor : MonoBehaviour
    {
        [SerializeField] private Transform _container;
        
        [SerializeField] private Transform _newLevelParticlesContainer;
        
        [SerializeField] [FMODUnity.EventRef] private string _eventNewLevelParticles = "event:/Buildings/FXS/level_complete_sign";

        public void Show(LevelView levelView, bool isNewLevel = false)
        {
            // The cursor takes the world position of the level's Level0Container, with its
            // rotation and scale reset.
            _container.transform.position = levelView.Level0Container.position;
            _container.transform.localEulerAngles = Vector3.zero;
            _container.transform.localScale = Vector3.one;
            
            _container.gameObject.SetActive(true);

            if (isNewLevel)
            {
                FMODUnity.RuntimeManager.PlayOneShot(_eventNewLevelParticles);

                _newLevelParticlesContainer.gameObject.SetActive(true);
                // The particles are turned off by a coroutine rather than by Hide, so the cursor
                // itself stays visible.
                StartCoroutine(CloseNewLevelParticles(2.5f));
            }
        }

        public void Hide()
        {
            _container.gameObject.SetActive(false);
            _newLevelParticlesContainer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Both containers start hidden until Show is called.
        /// </summary>
        private void Awake()
        {
            Hide();
        }

        private IEnumerator CloseNewLevelParticles(float delay)
        {
            yield return new WaitForSeconds(delay);
            
            _newLevelParticlesContainer.gameObject.SetActive(false);
        }
    }
}

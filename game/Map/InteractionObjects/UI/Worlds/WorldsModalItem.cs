/*
 * Shows one world entry in the worlds modal, with a lock or coming-soon marker, and loads that
 * episode when the entry is clicked.
 */
using static Welvalin.Shared.Scripts.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI.Worlds
{
    public class WorldsModalItem : MonoBehaviour
    {
        [SerializeField] private WorldsModal _modal;
        [SerializeField] private int _episodeId;
        [SerializeField] private Transform _lock;
        [SerializeField] private Transform _soon;
        [SerializeField] private Button _button;
        
        public void Init()
        {
            bool enabled = MapManager.IsPlayableEpisode(_episodeId);
            bool isComingSoon = MapManager.IsComingSoonEpisode(_episodeId);

            // A coming-soon episode never shows the lock, even when it is not playable.
            if (isComingSoon)
            {
                _lock.gameObject.SetActive(false);
                _soon.gameObject.SetActive(true);
            }
            else
            {
                _lock.gameObject.SetActive(!enabled);
                _soon.gameObject.SetActive(false);
            }

            // Only a playable episode can be clicked; a coming-soon episode stays inactive unless
            // it is also playable.
            _button.interactable = enabled;
            
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
				FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
                // Removing the listeners on the first click stops repeated clicks from loading the
                // episode more than once.
                _button.onClick.RemoveAllListeners();
                // Choosing the episode that is already loaded just closes the modal.
                if (_episodeId == Shared.Scripts.Game.SceneManager.CurrentEpisodeId)
                {
                    _modal.Close(true);
                }
                else
                {
                    Shared.Scripts.Game.SceneManager.LoadEpisode(_episodeId);
                }
            });
        }
    }
}

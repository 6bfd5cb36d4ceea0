/*
 * Shows or hides the worlds button once each scene has loaded, and opens the worlds modal when the
 * button is clicked. The button is available from episode 2 onward, or in an earlier episode once
 * the scene's portal is working. While it is hidden, the component listens for portal state
 * changes so that it can show the button as soon as the portal starts working. Its listener on the
 * messaging system is added in OnEnable and removed in OnDisable.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Map.InteractionObjects.Models.Portal;
using Welvalin.Map.Scripts.Controllers;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI.Worlds
{
    public class WorldsButton : MonoBehaviour
    {
        [SerializeField] private Button _button;

        private EpisodeSceneController _episodeSceneController;
        private PortalModel _portalModel;
        private bool _isEnabled;

        /// <summary>
        /// Found once with FindObjectOfType and cached. A destroyed object tests false, so the
        /// search runs again.
        /// </summary>
        private EpisodeSceneController EpisodeSceneController
        {
            get
            {
                return _episodeSceneController ? _episodeSceneController : (_episodeSceneController = FindObjectOfType<EpisodeSceneController>());
            }
        }
        
        private PortalModel PortalModel
        {
            get
            {
                return _portalModel ? _portalModel : (_portalModel = FindObjectOfType<PortalModel>());
            }
        }
        
        private bool OnSceneLoaded(IMessage message)
        {
            // Because && binds tighter than ||, the portal only matters when the episode id is 1
            // or lower.
            _isEnabled = EpisodeSceneController.EpisodeId > 1 || PortalModel != null && PortalModel.IsWorking();

            // The subscription is made only while the button is hidden, since a working portal
            // needs no further watching.
            if (!_isEnabled && PortalModel != null)
            {
                PortalModel.OnStateChanged += PortalModelOnOnStateChanged;
            }
            
            if (_isEnabled)
            {
                ShowButton();
            }
            else
            {
                HideButton();
            }
            
            return false;
        }

        private void OnEnable()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.SceneLoaded, OnSceneLoaded, ListenerPriority.MiddleLevel);
        }

        private void OnDisable()
        {
            if (MonoSingleton<MessagingSystem>.Instance != null)
            {
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.SceneLoaded, OnSceneLoaded, ListenerPriority.MiddleLevel);
            }
            
            // Uses the same condition as the subscription, so only a handler that was added is
            // removed.
            if (!_isEnabled && PortalModel != null)
            {
                PortalModel.OnStateChanged -= PortalModelOnOnStateChanged;
            }
        }

        /// <summary>
        /// This handler can only show the button; it never hides it.
        /// </summary>
        private void PortalModelOnOnStateChanged(int i)
        {
            if (PortalModel.IsWorking())
            {
                ShowButton();
            }
        }

        private void ShowButton()
        {
            _button.gameObject.SetActive(true);
            // Listeners are replaced so that repeated scene loads do not stack click handlers.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(() =>
            {
				FMODUnity.RuntimeManager.PlayOneShot("event:/UI/button_press");
                WorldsModal modal = (WorldsModal) MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(Shared.Scripts.Enums.ModalPanelType.Worlds);
                modal.Init();
                MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(modal);
            });
        }

        private void HideButton()
        {
            _button.gameObject.SetActive(false);
        }
    }
}

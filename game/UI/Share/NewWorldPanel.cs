/*
 * Shows a modal announcing a new episode, with share and close buttons. Open exits while the start
 * scene is loaded or when PanelsManager returns no panel. Otherwise Init stores the episode id and
 * the share action, shows the matching episode image and rebinds the buttons before the panel is
 * shown.
 */
using System;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using Shared.Scripts.Panels;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Share
{
    public class NewWorldPanel : ModalPanel
    {
        [SerializeField]
        private Button _shareButton;

        [SerializeField]
        private Button _closeButton;
        
        [SerializeField]
        private EpisodeImage[] _episodeImages;

        private int _episodeId;
        private Action _shareAction;

        public static void Open(int episodeId, Action shareAction)
        {
            if (SceneManager.IsStartSceneLoaded())
                return;

            var panel = PanelsManager.Instance.GetPanel(ModalPanelType.ShareNewWorldPanel);

            if (panel == null)
                return;

            var newWorldPanel = (NewWorldPanel)panel;

            newWorldPanel.Init(episodeId, shareAction);
            PanelsManager.Instance.ShowPanel(newWorldPanel, null, false);
        }

        private void Init(int episodeId, Action shareAction)
        {
            _episodeId = episodeId;
            _shareAction = shareAction;


            for (int i = 0; i < _episodeImages.Length; i++)
            {
                // Only images whose Id equals the episode id stay active. If none matches, every
                // image is hidden, and images sharing that id are all shown.
                _episodeImages[i].GameObject.SetActive(_episodeImages[i].Id == _episodeId);
            }
            
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);
            
            _shareButton.onClick.RemoveAllListeners();
            _shareButton.onClick.AddListener(() => { _shareAction.Invoke(); });
        }
    }
}

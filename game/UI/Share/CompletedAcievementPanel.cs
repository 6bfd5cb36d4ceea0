/*
 * Shows a modal for a completed achievement, with a share button and a close button. Open does
 * nothing while the start scene is loaded or when PanelsManager has no such panel. Otherwise it
 * binds the buttons and shows the panel, with share calling the action from the latest Init and
 * close going to the base OnClose.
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
    public class CompletedAcievementPanel : ModalPanel
    {
        [SerializeField]
        private Button _shareButton;

        [SerializeField]
        private Button _closeButton;

        private Action _shareAction;

        public static void Open(Action shareAction)
        {
            if (SceneManager.IsStartSceneLoaded())
                return;

            var panel = PanelsManager.Instance.GetPanel(ModalPanelType.ShareCompletedAchievementPanel);

            if (panel == null)
                return;
            
            // The cast throws if the panel registered under this type is a different class.
            var completedAchievementPanel = (CompletedAcievementPanel)panel;
            
            completedAchievementPanel.Init(shareAction);
            PanelsManager.Instance.ShowPanel(completedAchievementPanel, null, false);
        }

        private void Init(Action shareAction)
        {
            _shareAction = shareAction;
            
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);
            
            _shareButton.onClick.RemoveAllListeners();
            _shareButton.onClick.AddListener(() => { _shareAction.Invoke(); });
        }
    }
}

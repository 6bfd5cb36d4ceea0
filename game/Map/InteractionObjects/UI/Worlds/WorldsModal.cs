/*
 * Opens the worlds list modal, which wires the close button and refreshes every world entry each
 * time it is shown.
 */
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Map.InteractionObjects.UI.Worlds
{
    public class WorldsModal : ModalPanel
    {
        [SerializeField] private Button _closeButton;
        [SerializeField] private WorldsModalItem[] _items;
        
        public static WorldsModal Show()
        {
            WorldsModal modal = (WorldsModal)MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.Worlds);
            modal.Init();
            MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(modal);
            return modal;
        }

        /// <summary>
        /// Init must run before showing, because each item works out its lock state from the
        /// current map data here.
        /// </summary>
        public void Init()
        {
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(OnClose);
            
            foreach (WorldsModalItem item in _items)
            {
                item.Init();
            }
        }
    }
}

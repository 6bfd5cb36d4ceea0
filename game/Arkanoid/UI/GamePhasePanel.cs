/*
 * Opens and closes a group of child items as one panel. Awake collects the IGamePhasePanelItem
 * components found on the serialized transforms, and Start closes them. Open and Close forward to
 * every collected item only when the panel's state actually changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Welvalin.Arkanoid.UI
{
    public class GamePhasePanel : MonoBehaviour
    {
        [SerializeField] private Transform[] _panelItemsTransforms;

        /// <summary>
        /// Starts as None, so the Close in Start is not skipped and the items are closed on the
        /// first frame.
        /// </summary>
        private PanelState _panelState;

        private readonly List<IGamePhasePanelItem> _panelItems = new List<IGamePhasePanelItem>();

        public void Open()
        {
            if (_panelState == PanelState.Opened)
            {
                return;
            }

            _panelState = PanelState.Opened;

            OpenItems();
        }

        public void Close()
        {
            if (_panelState == PanelState.Closed)
            {
                return;
            }

            _panelState = PanelState.Closed;

            CloseItems();
        }

        private void Awake()
        {
            InitPanelItems();
        }

        private void Start()
        {
            Close();
        }

        private void OpenItems()
        {
            for (int i = 0; i < _panelItems.Count; i++)
            {
                _panelItems[i].Open();
            }
        }

        private void CloseItems()
        {
            for (int i = 0; i < _panelItems.Count; i++)
            {
                _panelItems[i].Close();
            }
        }

        private void InitPanelItems()
        {
            // Cleared first so that running the init again does not add items twice.
            _panelItems.Clear();

            for (int i = 0; i < _panelItemsTransforms.Length; i++)
            {
                var item = _panelItemsTransforms[i].GetComponent<IGamePhasePanelItem>();
                // Transforms without an IGamePhasePanelItem component are skipped rather than
                // stored as null.
                if (item != null)
                {
                    _panelItems.Add(item);
                }
            }
        }

        private enum PanelState
        {
            None,
            Opened,
            Closed
        }
    }
}

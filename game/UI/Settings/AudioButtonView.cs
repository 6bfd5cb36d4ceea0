/*
 * Holds a toggle button and switches its image between the on and off sprites to show the current
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI.Settings
{
    public class AudioButtonView: MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private Sprite _statusOn;

        [SerializeField]
        private Sprite _statusOff;

        [SerializeField]
        private Button _button;

        public Button Button => _button;
        
        public void UpdateView(bool isOn)
        {
            _image.sprite = isOn ? _statusOn : _statusOff;
        }
    }
}

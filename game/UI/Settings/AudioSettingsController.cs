/*
 * Wires the music and sound-effects toggle buttons to MusicController and keeps their icons in
 * step with its settings. Each time the object is enabled, the click listeners are replaced rather
 * than added, so repeated enables leave one handler per button. The icons and the audio snapshot
 * are refreshed at the same time.
 */
using Welvalin.Music;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.UI.Settings
{
    public class AudioSettingsController : MonoBehaviour
    {
        [SerializeField]
        private AudioButtonView _musicToggleButton;

        [SerializeField]
        private AudioButtonView _effectsToggleButton;
        
        private void OnEnable()
        {
            _musicToggleButton.Button.onClick.RemoveAllListeners();
            _musicToggleButton.Button.onClick.AddListener(MusicButtonClickHandler);
            
            _effectsToggleButton.Button.onClick.RemoveAllListeners();
            _effectsToggleButton.Button.onClick.AddListener(EffectsButtonClickHandler);

            _musicToggleButton.UpdateView(MusicController.IsMusicOn());
            _effectsToggleButton.UpdateView(MusicController.IsEffectsOn());
            
            UpdateMusicSettings();
        }
        
        private void UpdateMusicSettings()
        {
            MusicController.Instance.UpdateSnapshot();
        }

#region Events handlers        

        private void MusicButtonClickHandler()
        {
            MusicController.PlayButtonClickedSound();
            MusicController.ToggleMusic();
            // The icon is read back from MusicController after the toggle instead of being flipped
            // locally, so it follows the stored setting.
            _musicToggleButton.UpdateView(MusicController.IsMusicOn());
            UpdateMusicSettings();
        }

        private void EffectsButtonClickHandler()
        {
            MusicController.PlayButtonClickedSound();
            MusicController.ToggleEffects();
            _effectsToggleButton.UpdateView(MusicController.IsEffectsOn());
            UpdateMusicSettings();
        }
#endregion
    }
}

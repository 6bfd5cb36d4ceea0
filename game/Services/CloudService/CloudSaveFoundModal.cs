/*
 * Shows the first dialog when a cloud save is found, naming the last opened level from that save,
 * and pauses game loading while it is open. Either button hands off to ConfirmSaveLoadModal.
 * Confirming there runs the success or cancel callback that matches the first choice, and backing
 * out reopens this dialog with the same data.
 */
using Welvalin.Shared.Scripts.Save.JsonStructures;
using Welvalin.Shared.Scripts.Save.JsonStructures.Map;
using Welvalin.Shared.Utils;
using Welvalin.SplashScreen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Services.CloudService
{
    public class CloudSaveFoundModal : MonoBehaviour
    {
        [SerializeField] private Canvas _canvas;
        [SerializeField] private Button _closeButton;
        [SerializeField] private TextMeshProUGUI _descriptionText;
        [SerializeField] private Button _loadSaveButton;

        private int _saveLevelId;
        private SaveData _saveData;
        private System.Action _onSuccess;
        private System.Action _onCancel;
        private bool _isClicked;
        private ConfirmSaveLoadModal _confirmSaveLoadModal;

        public void Show(SaveData saveData, System.Action onSuccess, System.Action onCancel,
            ConfirmSaveLoadModal confirmSaveLoadModal)
        {
            _canvas.gameObject.SetActive(true);
            // Resets the double-click guard so a reopened dialog accepts a click again.
            _isClicked = false;
            _saveData = saveData;
            _onSuccess = onSuccess;
            _onCancel = onCancel;
            _confirmSaveLoadModal = confirmSaveLoadModal;

            MonoSingleton<SplashScreen.SplashScreen>.Instance.PauseGameLoading();

            MapData mapData;
            // An absent, null or empty map falls back to a default MapData, so the level shown
            // then comes from that default.
            if (_saveData.Map != null && !_saveData.Map.IsNull && _saveData.Map.Count > 0)
            {
                mapData = new MapData(_saveData.Map);
            }
            else
            {
                mapData = new MapData();
            }

            _saveLevelId = mapData.GetLastOpenedHouseId();

            // Listeners are cleared before adding so repeated Show calls do not stack handlers.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() => HandleButtonClick(false));

            _loadSaveButton.onClick.RemoveAllListeners();
            _loadSaveButton.onClick.AddListener(() => HandleButtonClick(true));
            gameObject.SetActive(true);

            _descriptionText.text = string.Format(I2.Loc.ScriptLocalization.Main.cloud_save_found_panel_description, _saveLevelId.ToString());
        }

        private void HandleButtonClick(bool loadSaveFromCloud)
        {
            if (_isClicked)
            {
                return;
            }

            // Set before hiding, so a second tap on either button is ignored until Show runs
            // again.
            _isClicked = true;

            gameObject.SetActive(false);
            _canvas.gameObject.SetActive(false);
            _confirmSaveLoadModal.Show(loadSaveFromCloud, _saveLevelId, () =>
            {
                if (loadSaveFromCloud)
                {
                    _onSuccess.Invoke();
                }
                else
                {
                    _onCancel.Invoke();
                }
            }, () => { Show(_saveData, _onSuccess, _onCancel, _confirmSaveLoadModal); });
        }
    }
}

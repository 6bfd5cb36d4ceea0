/*
 * Second dialog, asking the player to confirm the choice made in CloudSaveFoundModal. Its text
 * covers either loading the cloud save at a given level or continuing without it. Close runs
 * onCancel and confirm runs onConfirm, each at most once per Show.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Services.CloudService
{
    public class ConfirmSaveLoadModal : MonoBehaviour
    {
        [SerializeField] private Canvas _canvas;
        [SerializeField] private Button _closeButton;
        [SerializeField] private Button _confirmButton;
        [SerializeField] private TextMeshProUGUI _descriptionText;

        private bool _isClicked;

        private System.Action _onConfirm;
        private System.Action _onCancel;

        public void Show(bool loadSaveFromCloud, int saveFromCloudLevelId, System.Action onConfirm, System.Action onCancel)
        {
            _canvas.gameObject.SetActive(true);
            _isClicked = false;

            _onConfirm = onConfirm;
            _onCancel = onCancel;

            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() => HandleButtonClick(false));

            _confirmButton.onClick.RemoveAllListeners();
            _confirmButton.onClick.AddListener(() => HandleButtonClick(true));

            gameObject.SetActive(true);

            // The load text takes the level id as {0}; the continue text is used as is.
            _descriptionText.text = loadSaveFromCloud ? string.Format(I2.Loc.ScriptLocalization.Main.confirm_save_load_panel_description_load, saveFromCloudLevelId) : I2.Loc.ScriptLocalization.Main.confirm_save_load_panel_description_continue;
        }

        private void HandleButtonClick(bool isConfirmClick)
        {
            if (_isClicked)
            {
                return;
            }

            // The guard is set before hiding and invoking, so a double tap cannot run a callback
            // twice.
            _isClicked = true;

            _canvas.gameObject.SetActive(false);
            gameObject.SetActive(false);

            if (isConfirmClick)
            {
                _onConfirm.Invoke();
            }
            else
            {
                _onCancel.Invoke();
            }
        }
    }
}

/*
 * Base for info card popups. Open fills the image and the localized name and description from a
 * BaseInfo, wires the close button and pauses the level through OnOpen. Close records the card as
 * shown for the player, hides the panel, unpauses and invokes the callback passed to Open.
 * Subclasses pick the cards to open in Show.
 */
using System;
using Welvalin.ArkanoidLevel.InfoCard;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.Arkanoid.InfoCard
{
    public abstract class BaseInfoController : MonoBehaviour
    {
        [SerializeField] protected Image Image;
        [SerializeField] protected TextMeshProUGUI Name;
        [SerializeField] protected TextMeshProUGUI Description;
        [SerializeField] protected Button _closeButton;
        
        private BaseInfo _info;
        private Level _level;
        private Action _onClose;
        
        
        public Level Level => _level ?? (_level = FindObjectOfType<Level>());

        public abstract bool Show();

        protected virtual void OnOpen()
        {
            Level.Pause();
        }

        protected void Open(BaseInfo info, Action onClose = null)
        {
            _info = info;
            _onClose = onClose;
            
            gameObject.SetActive(true);

           
            Image.sprite = _info.Image;
            Name.text = ScriptLocalization.Get(_info.NameLocalizationKey);
            Description.text = ScriptLocalization.Get(_info.DescriptionLocalizationKey);
            // Listeners are cleared before adding, so repeated opens leave a single Close handler
            // on the button.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(Close);
            
            OnOpen();
        }

        protected virtual void OnClose()
        {
            if(Level.Paused)
                Level.Unpause();

            _onClose?.Invoke();
        }

        public virtual void Close()
        {
            // Calling Close before any Open does nothing.
            if(_info == null)
                return;

            Player.AddShowedInfoCard(_info);
            
            gameObject.SetActive(false);
            OnClose();
        }
    }
}

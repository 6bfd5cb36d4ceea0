/*
 * Drives a dialog speech bubble through animator triggers. ShowText opens the bubble up or down,
 * or shakes it if it is already open, and clears the text. OnOpen or OnShake then puts the stored
 * text in place and raises OnTextShowed. Close fires the close trigger, and OnClose marks the
 * bubble closed and runs the stored callback.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;
using Welvalin.Shared.Library;

namespace Welvalin.Dialogs
{
    public class Character : MonoBehaviour
    {
        private const string OpenTrigger = "Open";
        private const string OpenDownTrigger = "Open_down";
        private const string ShakeTrigger = "Shake";
		private const string CloseTrigger = "Close";
        
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Animator _animator;
        
        private Action _closeCallback;
        private string _targetText;

		public bool IsOpen { get; private set; }

        public QAction OnTextShowed = new QAction();
        public QAction OnStartEvent = new QAction();

		public void ShowText(string text, bool downPosition)
        {
            // Example: with downPosition true and IsOpen false, the Open_down trigger fires;
            // whenever IsOpen is true, Shake fires regardless of position.
            var trigger = !downPosition ? OpenTrigger : OpenDownTrigger;
			_animator.SetTrigger(IsOpen ? ShakeTrigger : trigger);
			_targetText = text;
            _text.text = string.Empty;
        }

        public void Close(Action closeCallback)
        {
            _closeCallback = closeCallback;
            _animator.SetTrigger(CloseTrigger);
        }

        public void OnOpen()
        {
			IsOpen = true;
            _text.text = _targetText;
            OnTextShowed.Invoke();
        }

        public void OnShake()
        {
            _text.text = _targetText;
            OnTextShowed.Invoke();
        }
        
        public void OnStart()
        {
            OnStartEvent.Invoke();
        }
  
        public void OnClose()
        {
			IsOpen = false;
			// The callback is cleared after it runs, so a later OnClose without a new Close does
			// nothing.
			if (_closeCallback != null)
            {
                _closeCallback();
                _closeCallback = null;
            }
        }
    }
}

/*
 * Base for tutorial overlays. It holds a close callback, an Id that TutorialController uses to
 * pick a prefab, and a flag for closing on any touch. Init stores the callback and subscribes to
 * LeanTouch finger-down and to ModalPanelOpened messages, and OnDestroy removes both. The callback
 * fires on OnClick, OnClose, a pause modal opening, or any finger-down while TriggerOnTouchDown is
 * set. Subclasses that override Init without calling base get none of these subscriptions.
 */
using System;
using Lean.Touch;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Utils;
using UnityEngine;
using Messages = Welvalin.EventSystem.Messages;

namespace Welvalin.Tutorial.Interactable
{
    public class InterpretableObjectBase : MonoBehaviour
    {
        /// <summary>
        /// The empty default lets Invoke run safely before Init has been called.
        /// </summary>
        protected Action CloseCallback = delegate {};
        public int Id;
        public bool TriggerOnTouchDown;
        
        public virtual void Init(Action closeCallback)
        {
            CloseCallback = closeCallback;
            Subscribe();
        }
        
        public virtual void OnClick()
        {
            CloseCallback.Invoke();
        }
        
        public virtual void OnClose()
        {
            CloseCallback.Invoke();
        }

        private void Subscribe()
        {
            LeanTouch.OnFingerDown += OnTouch;
            MessagingSystem.Instance.AddListener(Messages.MessageType.ModalPanelOpened, OnModalPanelOpened, ListenerPriority.MiddleLevel);
        }

        private void Unsubscribe()
        {
            LeanTouch.OnFingerDown -= OnTouch;
            // The messaging instance is checked first, since it may already be gone when this
            // object is destroyed.
            if(MessagingSystem.Instance)
                MessagingSystem.Instance.RemoveListener(Messages.MessageType.ModalPanelOpened, OnModalPanelOpened, ListenerPriority.MiddleLevel);
        }

        private void OnDestroy()
        {
            Unsubscribe();
        }

        private bool OnModalPanelOpened(IMessage message)
        {
            var msg = (ModalPanelOpenedMessage) message;
            // Only the pause modal closes the overlay; the handler returns false in both branches.
            if (msg.ModalPanelType != ModalPanelType.PauseModal) return false;
            CloseCallback.Invoke();
            return false;
        }
        
        private void OnTouch(LeanFinger finger)
        {
            if (TriggerOnTouchDown)
            {
                CloseCallback.Invoke();
            }
        }
    }
}

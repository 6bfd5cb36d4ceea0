/*
 * Presents one Dialog slide by slide on a clickable UI object, using two Character views that take
 * turns. SetDialog resets to the first item and shows it. Each accepted click shows the next item;
 * after the last one, the speaking character closes, then the callback runs and a
 * DialogCompleteMessage is posted. Clicks are accepted only after a character reports its text as
 * shown.
 */
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages.Dialogs;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using FMODUnity;
using I2.Loc;

namespace Welvalin.Dialogs
{
	[RequireComponent(typeof(EventTrigger))]
	public class DialogBehaviour : MonoBehaviour
	{
		[SerializeField] private Dialog _dialog;
		[SerializeField] private Character _ballCharacter;
		[SerializeField] private Character _kingCharacter;
		
		[SerializeField, EventRef]
		private string _dialogEvent;

		private Action _callback;
		
		private EventTrigger _event;

		private int _currentSlideIndex;
		private DialogItem _currentDialogItem;
		
		/// <summary>
		/// Starts false and is false while a character switches or reveals text; the OnTextShowed
		/// handlers set it true.
		/// </summary>
		private bool _isCanClick;

		private void Start()
		{
			_event = GetComponent<EventTrigger>();

			var pointClickEvent = new EventTrigger.Entry {eventID = EventTriggerType.PointerClick};
			pointClickEvent.callback.AddListener(delegate(BaseEventData eventData)
			{
				var ped = (PointerEventData) eventData;
				// Only clicks whose raycast lands on this object itself proceed; hits on child
				// objects are ignored.
				if (ped.pointerCurrentRaycast.gameObject == gameObject)
					OnClick();
			});
			
			_event.triggers.Add(pointClickEvent);
			
			_ballCharacter.OnTextShowed += () => _isCanClick = true;
			_ballCharacter.OnStartEvent += () => RuntimeManager.PlayOneShot(_dialogEvent);
			
			_kingCharacter.OnTextShowed += () => _isCanClick = true;
			_kingCharacter.OnStartEvent += () => RuntimeManager.PlayOneShot(_dialogEvent);
			
			// The controller calls SetDialog right after Instantiate and Start runs later, so this
			// Id belongs to the assigned dialog.
			MessagingSystem.Instance.EnqueueMessage(new DialogOpenMessage(_dialog.Id));
		}

		public void SetDialog(Dialog dialog, Action callback)
		{
			_dialog = dialog;
			_callback = callback;
			_currentSlideIndex = 0;
			NextText();
		}

		private void NextText()
		{
			// Requires at least one item; an empty DialogItems list throws here.
			_currentDialogItem = _dialog.DialogItems[_currentSlideIndex];
			
			MessagingSystem.Instance.EnqueueMessage(new DialogItemOpenedMessage(_currentDialogItem.Text));
			
			var text = ScriptLocalization.Get("Dialogs/" + _currentDialogItem.Text);

			if (_currentDialogItem.CharacterType == DialogCharacterType.Ball)
			{
				// If the other character is open, it closes first and this one shows its text in
				// the close callback.
				if (_kingCharacter.IsOpen)
				{
					_isCanClick = false;
					_kingCharacter.Close(() =>
					{
						_ballCharacter.ShowText(text, _currentDialogItem.DownPosition);
						_isCanClick = false;
					});
				}
				else
				{
					_ballCharacter.ShowText(text, _currentDialogItem.DownPosition);
					_isCanClick = false;
				}
			}
			
			if (_currentDialogItem.CharacterType == DialogCharacterType.King)
			{
				if (_ballCharacter.IsOpen)
				{
					_isCanClick = false;
					_ballCharacter.Close(() =>
					{
						_kingCharacter.ShowText(text, _currentDialogItem.DownPosition);
						_isCanClick = false;
					});
				}
				else
				{
					_kingCharacter.ShowText(text, _currentDialogItem.DownPosition);
					_isCanClick = false;
				}
			}

			// The index now points at the next item to show; with 3 items, it is 3 after the third
			// is shown, so the next click ends the dialog.
			_currentSlideIndex++;
		}
		
		private void OnClick()
		{
			if (!_isCanClick)
				return;
			
			if (_currentSlideIndex >= _dialog.DialogItems.Count)
			{
				// The character to close is chosen by who spoke the last item.
				if (_currentDialogItem.CharacterType == DialogCharacterType.Ball)
				{
					_ballCharacter.Close(FinishDialogCallback);
				}
				else
				{
					_kingCharacter.Close(FinishDialogCallback);
				}
			}
			else
			{
				NextText();
			}
		}

		private void FinishDialogCallback()
		{
			// The callback runs before the message is posted; the controller's callback destroys
			// this object.
			_callback();
			MessagingSystem.Instance.EnqueueMessage(new DialogCompleteMessage(_dialog.Id));
		}
	}
}

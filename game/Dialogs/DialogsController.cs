/*
 * Loads every dialog from a Resources JSON file, keeps at most one DialogBehaviour instance on the
 * canvas, and picks which dialog to show when one of the listened messages arrives. Save progress
 * is written from and restored into the loaded list, with dialogs matched by Id. After each
 * handled message and each completed level, all dialogs refresh so trigger listeners and
 * completion flags follow the new state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Effects;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.Dialogs;
using Welvalin.Extensions;
using Welvalin.Shared.Scripts.Save.JsonStructures.Player;
using Welvalin.Shared.Utils;
using UnityEngine;

namespace Welvalin.Dialogs
{
	public class DialogsController : MonoSingleton<DialogsController>
	{
		[SerializeField] private RectTransform _canvasTransform;
		[SerializeField] private DialogBehaviour _dialogBehaviour;

		private const string Path = "Data/Settings/Dialogs";

		private readonly List<Dialog> _dialogs = new List<Dialog>();

		/// <summary>
		/// The single live dialog view; null means no dialog is open.
		/// </summary>
		private DialogBehaviour _tempInstance;

		protected override void Init()
		{
			base.Init();

			LoadDialogs();

			MessagingSystem.Instance.AddListener(MessageType.DialogComplete, HandleMessage);
			MessagingSystem.Instance.AddListener(MessageType.TutorialEvent, HandleMessage);
			MessagingSystem.Instance.AddListener(MessageType.EnterToEpisode, HandleMessage);
			MessagingSystem.Instance.AddListener(MessageType.EnterToLevel, HandleMessage);
			MessagingSystem.Instance.AddListener(MessageType.TriggerActiveted, HandleMessage);
			MessagingSystem.Instance.AddListener(MessageType.LevelComplete, HadleLevelCompleteEvent);
		}

		protected override void OnReset()
		{
			base.OnReset();

			HideOpenedDialog();
			_dialogs.Clear();
			_canvasTransform.Clear();
		}

		public Dialog FindDialogById(int dialogId)
		{
			return _dialogs.FirstOrDefault(x => x.Id == dialogId);
		}

		public bool HasOpenDialogs()
		{
			return _tempInstance != null;
		}

		public string GetDialogsProgressJsonString()
		{
			var dialogsProgress = new JSONObject(JSONObject.Type.ARRAY);

			_dialogs.ForEach(dialog => dialogsProgress.Add(dialog.ProgressToJson()));

			return dialogsProgress.ToString();
		}
		
		public void OverwriteProgress(JSONObject progress)
		{
			// Input that is not an array is ignored.
			if (!progress.IsArray)
				return;

			foreach (var dialogData in progress.list)
			{
				// Saved entries whose Id matches no loaded dialog are skipped.
				var dialog = _dialogs.FirstOrDefault(x => x.Id == (int) dialogData["Id"].i);

				if (dialog != null)
				{
					dialog.OverwriteProgress(dialogData);
				}
			}

			foreach (var dialog in _dialogs)
			{
				// Dialogs with no saved entry get their triggers reset instead; Any scans the
				// whole saved list for each dialog.
				if (progress.list.Any(p => (int)p["Id"].i == dialog.Id))
					continue;
				
				dialog.UpdateNewTriggers();
			}
		}
		
		public void UpdateDialogs(PlayerData playerData)
		{
			if (_isResetting)
				return;
			
			if (playerData.DialogsJsonData != null)
			{
				OverwriteProgress(playerData.DialogsJsonData);
			}
			
			RefreshDialogs();
		}

		public void ShowDialog(int dialogId, Action<int> onDialogComplete = null)
		{
			var dialog = _dialogs.FirstOrDefault(d => d.Id == dialogId);
			
			if (dialog == null)
				return;
			
			ShowDialog(dialog, onDialogComplete, MessageType.None);
		}

		private void HideOpenedDialog()
		{
			if (!HasOpenDialogs())
				return;

			// Deactivating first hides the object right away, because Unity defers Destroy until
			// the end of the frame.
			_tempInstance.gameObject.SetActive(false);
			Destroy(_tempInstance.gameObject);
			_tempInstance = null;
		}

		private bool HadleLevelCompleteEvent(IMessage msg)
		{
			RefreshDialogs();
			return false;
		}
		
		private bool HandleMessage(IMessage msg)
		{
			// The first qualifying dialog in load order wins, so at most one dialog is shown per
			// message.
			var dialog = _dialogs.FirstOrDefault(d => !d.IsComplete && d.IsNeedToShow());

			if (dialog != null)
				ShowDialog(dialog, null, msg.Type);
			else if (msg.Type == MessageType.EnterToEpisode)
			{
				MessagingSystem.Instance.EnqueueMessage(new DialogNothingToShowMessage());
			}
			
			RefreshDialogs();

			return false;
		}

		private void ShowDialog(Dialog dialog, Action<int> onDialogComplete = null, MessageType activationType = MessageType.None)
		{
			// Any open dialog is replaced by the new one.
			if (_tempInstance != null)
			{
				_tempInstance.gameObject.SetActive(false);
				Destroy(_tempInstance.gameObject);
				_tempInstance = null;
			}
				
			// Without a prefab nothing is shown and the dialog is not marked as shown.
			if (_dialogBehaviour == null)
				return;

			_tempInstance = Instantiate(_dialogBehaviour);
			var dialogTransform = _tempInstance.GetComponent<RectTransform>();
			dialogTransform.SetParent(_canvasTransform);
			dialogTransform.localScale = Vector3.one;
			dialogTransform.localPosition = Vector3.zero;
			
			// Marking it shown makes IsNeedToShow false, so later messages do not pick it again.
			dialog.IsShowed = true;
			dialog.ActivationType = activationType;
			
			_tempInstance.SetDialog(dialog, delegate
			{
				HideOpenedDialog();
				if (onDialogComplete != null)
					onDialogComplete(dialog.Id);
			});
		}

		private void RefreshDialogs()
		{
			foreach (var dialog in _dialogs)
			{
				dialog.Refresh();
			}
		}

		private void LoadDialogs()
		{
			var jsonTextFile = Resources.Load(Path, typeof(TextAsset)) as TextAsset;

			// A missing or empty file leaves the current list untouched.
			if (jsonTextFile == null || string.IsNullOrEmpty(jsonTextFile.text))
				return;

			var json = new JSONObject(jsonTextFile.text);

			_dialogs.Clear();
			
			// The root is read as an array, and each element becomes one Dialog in file order.
			json.list.ForEach(j => _dialogs.Add(new Dialog(j)));
		}
	}
}

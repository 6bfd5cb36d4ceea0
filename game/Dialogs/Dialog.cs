/*
 * Holds one dialog's definition and progress: its entry triggers, the Close trigger, the ordered
 * dialog items, and the shown and complete flags. It is built from JSON, written back either in
 * full or as progress only, and restored from saved progress. After a restore, Refresh re-binds
 * trigger listeners and marks the dialog complete once Close has fired on a dialog that is
 * showable or already shown.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem.Messages;
using Welvalin.Triggers;

namespace Welvalin.Dialogs
{
	public class Dialog
	{
		public const string IdKey = "Id";
		public const string NameKey = "Name";
		public const string TriggersKey = "Triggers";
		public const string DialogItemsKey = "DialogItems";
		public const string DialogCompleteKey = "DialogComplete";
		public const string CloseKey = "Close";

		public int Id;
		public string Name;
		public readonly List<Trigger> Triggers;
		public readonly List<DialogItem> DialogItems;
		
		/// <summary>
		/// Set by the controller when the dialog is put on screen; it is not part of either JSON
		/// form, so it starts false after every load.
		/// </summary>
		public bool IsShowed;
		public bool IsComplete;
		public Trigger Close;

		/// <summary>
		/// Records the message type that caused the dialog to be shown; direct ShowDialog calls
		/// store MessageType.None.
		/// </summary>
		public MessageType ActivationType;

		public Dialog()
		{
			Triggers = new List<Trigger>();
			DialogItems = new List<DialogItem>();
		}
		
		public Dialog(JSONObject @object)
		{
			Triggers = new List<Trigger>();
			DialogItems = new List<DialogItem>();
			FromJson(@object);
		}

		public bool IsNeedToShow()
		{
			if (IsComplete || IsShowed)
				return false;
			
			// With an empty Triggers list, All returns true, so such a dialog qualifies as soon as
			// it is neither complete nor shown.
			return Triggers.All(x => x.IsTriggered);
		}

		public void Refresh()
		{
			if (IsComplete)
				return;

			// Listeners are bound in list order and the loop stops after the first trigger that
			// has not fired, so later triggers only start listening once earlier ones fire; with
			// three triggers and the second pending, the third gets no listener on this pass.
			foreach (var trigger in Triggers)
			{
				trigger.BindListener();

				if (!trigger.IsTriggered)
					break;
			}
			
			Close.BindListener();

			// Close only counts once the dialog is showable or already shown.
			if (IsNeedToShow() || IsShowed)
			{
				if (Close.IsTriggered)
				{
					IsComplete = true;
				}
			}
		}

		public JSONObject ToJson()
		{
			var json = new JSONObject();
			
			json.AddField(IdKey, Id);
			json.AddField(NameKey, Name);
			
			var triggers = new JSONObject(JSONObject.Type.ARRAY);
			Triggers.ForEach(t => triggers.Add(t.ToJson()));
			json.AddField(TriggersKey, triggers);

			var dialogItems = new JSONObject(JSONObject.Type.ARRAY);
			DialogItems.ForEach(d => dialogItems.Add(d.ToJson()));
			json.AddField(DialogItemsKey, dialogItems);
			
			json.AddField(DialogCompleteKey, IsComplete);
			json.AddField(CloseKey, Close.ToJson());
			return json;
		}

		/// <summary>
		/// Drops Name and DialogItems and keeps only what OverwriteProgress reads back.
		/// </summary>
		public JSONObject ProgressToJson()
		{
			var json = new JSONObject();
			
			json.AddField(IdKey, Id);
			
			var triggers = new JSONObject(JSONObject.Type.ARRAY);
			Triggers.ForEach(t => triggers.Add(t.ToJson()));
			json.AddField(TriggersKey, triggers);
			json.AddField(DialogCompleteKey, IsComplete);
			json.AddField(CloseKey, Close.ToJson());

			return json;
		}

		public void OverwriteProgress(JSONObject @object)
		{
			// Saved triggers are matched by position, and a state is applied only when a trigger
			// exists at that index with the same Category; other saved entries are ignored.
			for (var i = 0; i < @object[TriggersKey].list.Count; i++)
			{
				var category = (TriggerType)(int)@object[TriggersKey].list[i]["Category"].i;

				if (Triggers.ElementAtOrDefault(i) != null && Triggers[i].Type == category)
				{
					Triggers[i].SetTriggerStateFromSave(Trigger.TriggerFromJson(@object[TriggersKey].list[i]).IsTriggered);
				}
			}

			IsComplete = @object[DialogCompleteKey].b;
			var closeCategory = (TriggerType) (int)@object[CloseKey]["Category"].i;
			if (Close.Type == closeCategory)
			{
				Close.SetTriggerStateFromSave(Trigger.TriggerFromJson(@object[CloseKey]).IsTriggered);
			}
			
			Refresh();

			// Also marks completion when Close and every entry trigger have fired, whatever
			// Refresh decided.
			if (Close.IsTriggered)
				if (Triggers.All(x => x.IsTriggered) && !IsComplete)
					IsComplete = true;
		}

		/// <summary>
		/// Clears every trigger, Close included, then re-binds listeners starting from the first
		/// trigger.
		/// </summary>
		public void UpdateNewTriggers()
		{
			foreach (var trigger in Triggers)
			{
				trigger.SetTriggerStateFromSave(false);
			}
			
			Close.SetTriggerStateFromSave(false);
			Refresh();
		}

		public void AutoComplete()
		{
			if (IsComplete)
				return;

			if (!Close.IsTriggered)
				return;

			IsComplete = true;
		}

		/// <summary>
		/// DialogItems keep file order, which is the slide order DialogBehaviour shows them in.
		/// </summary>
		private void FromJson(JSONObject @object)
		{
			Id = (int) @object[IdKey].i;
			Name = @object[NameKey].str;
			@object[TriggersKey].list.ForEach(j => Triggers.Add(Trigger.TriggerFromJson(j)));
			@object[DialogItemsKey].list.ForEach(j =>
			{
				var dialogItem = new DialogItem(j);
				DialogItems.Add(dialogItem);
			});
			IsComplete = @object[DialogCompleteKey].b;
			Close = Trigger.TriggerFromJson(@object[CloseKey]);
		}
	}
}

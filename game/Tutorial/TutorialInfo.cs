/*
 * Holds one tutorial's definition and progress, built from JSON: its start triggers,
 * dialog-to-animation pairs, a completion flag and a Close trigger. The tutorial is ready when it
 * is not complete and every start trigger has fired. It becomes complete when Close has fired and
 * Refresh or AutoComplete sees it, or when ForceFinish is called. Progress is saved to JSON and
 * merged back with OverwriteTutorial, which matches saved triggers by position and category before
 * Refresh rebinds the listeners.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.Triggers;

namespace Welvalin.Tutorial
{
    public class TutorialInfo
    {
        public const string IdKey = "Id";
        public const string TypeKey = "Type";
        public const string TriggersKey = "Triggers";
        public const string DialogsKey = "Dialogs";
        public const string TutorialCompleteKey = "TutorialComplete";
        public const string CloseKey = "Close";

        /// <summary>
        /// Pairs a dialog id with the id of the interactable shown after it. BombingSpellTutorial
        /// looks entries up by DialogId.
        /// </summary>
        public class DialogValue
        {
            public int DialogId;
            public int AnimationId;
        }

        public int Id;
        public TutorialType Type;
        public readonly List<Trigger> Triggers = new List<Trigger>();
        public readonly List<DialogValue> Dialogs = new List<DialogValue>();

        public bool IsComplete;
        public Trigger Close;

        public TutorialInfo(JSONObject @object)
        {
            FromJson(@object);
        }

        public bool IsNeedToActivate()
        {
            if (IsComplete)
                return false;

            // All is true on an empty list, so a tutorial with no start triggers is ready as soon
            // as it is not complete.
            return Triggers.All(x => x.IsTriggered);
        }

        public void Refresh()
        {
            if (IsComplete)
                return;

            // Binds in order and stops at the first trigger that has not fired, so later triggers
            // don't listen yet. Example: A fired, B not, C pending means A and B are bound and C
            // waits for a later Refresh.
            foreach (var trigger in Triggers)
            {
                trigger.BindListener();

                if (!trigger.IsTriggered)
                    break;
            }

            // Close is bound whether or not the start triggers have fired.
            Close.BindListener();

            if (Close.IsTriggered)
            {
                IsComplete = true;
            }
        }

        public void ForceFinish()
        {
            // Sets Close without the activation message that the IsTriggered setter would send.
            Close.ForceTrigger();
            IsComplete = true;
        }

        public JSONObject ProgressToJson()
        {
            var json = new JSONObject();

            json.AddField(IdKey, Id);

            var triggers = new JSONObject(JSONObject.Type.ARRAY);
            Triggers.ForEach(t => triggers.Add(t.ToJson()));
            json.AddField(TriggersKey, triggers);
            json.AddField(TutorialCompleteKey, IsComplete);
            json.AddField(CloseKey, Close.ToJson());

            return json;
        }

        public void OverwriteTutorial(JSONObject @object)
        {
            for (var i = 0; i < @object[TriggersKey].list.Count; i++)
            {
                var category = (TriggerType)(int)@object[TriggersKey].list[i]["Category"].i;

                // A saved entry is used only if a trigger exists at the same index with the same
                // category. Otherwise the current state is kept.
                if (Triggers.ElementAtOrDefault(i) != null && Triggers[i].Type == category)
                {
                    // Merging through SetTriggerStateFromSave lets live game state turn the
                    // trigger on even if the save says false.
                    Triggers[i].SetTriggerStateFromSave(Trigger.TriggerFromJson(@object[TriggersKey].list[i]).IsTriggered);
                }
            }

            // The completion flag is taken from the save as is, and Refresh below can only set it
            // to true.
            IsComplete = @object[TutorialCompleteKey].b;
            var closeCategory = (TriggerType)(int)@object[CloseKey]["Category"].i;
            if (Close.Type == closeCategory)
            {
                Close.SetTriggerStateFromSave(Trigger.TriggerFromJson(@object[CloseKey]).IsTriggered);
            }

            Refresh();
        }

        public void UpdateTriggers()
        {
            foreach (var trigger in Triggers)
            {
                // Passing false drops any saved flag, so each trigger's state comes only from live
                // game state.
                trigger.SetTriggerStateFromSave(false);
            }

            Close.SetTriggerStateFromSave(false);
            Refresh();
        }

        public void AutoComplete()
        {
            if (IsComplete)
                return;

            // Unlike Refresh, this binds no listeners and only reads Close's current state.
            if (!Close.IsTriggered)
                return;

            IsComplete = true;
        }

        private void FromJson(JSONObject @object)
        {
            Id = (int)@object[IdKey].i;
            Type = (TutorialType)(int)@object[TypeKey].i;
            @object[TriggersKey].list.ForEach(j => Triggers.Add(Trigger.TriggerFromJson(j)));
            @object[DialogsKey].list.ForEach(j => Dialogs.Add(new DialogValue
            {
                DialogId = (int)j["DialogId"].i,
                AnimationId = (int)j["AnimationId"].i
            }));
            IsComplete = @object[TutorialCompleteKey].b;
            // The Close entry must be present in the JSON, since Refresh and ForceFinish use it
            // without a null check.
            Close = Trigger.TriggerFromJson(@object[CloseKey]);
        }
    }
}

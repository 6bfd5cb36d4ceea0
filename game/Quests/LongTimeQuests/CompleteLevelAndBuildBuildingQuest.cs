/*
 * A long-time quest finished in two stages: every level in LevelsList must be completed, then the
 * map object with ObjectAlias must be built. The listeners from BindListener mark levels done from
 * level-complete messages and, once all are done, queue a message enabling that object. The build
 * message then sets the quest Finished, removes both listeners and saves. ToJson and ParseJson
 * store the object fields and level list next to the base fields, and progress restores only the
 * levels. GoToTarget points the camera and quest arrow at unfinished levels in turn, or at the
 * object once none remain.
 */
using System.Collections.Generic;
using System.Linq;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.EventSystem.Messages.InteractiveObjects;
using Welvalin.EventSystem.Messages.LevelMessages;
using Welvalin.Map.InteractionObjects.Enums;
using Welvalin.Map.Scripts.Controllers;
using Welvalin.Quests.Behaviour;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Scripts;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using UnityEngine;
using QuestManager = Welvalin.Quests.Behaviour.QuestController;

namespace Welvalin.Quests.LongTimeQuests
{
    public class CompleteLevelAndBuildBuildingQuest : LongTimeQuest
    {
        private const string LevelListKey = "LevelsList";
        private const string ObjectTypeKey = "ObjectType";
        private const string ObjectAliasKey = "ObjectAlias";
        private const string ObjectTargetStatusKey = "ObjectTargetStatus";

        public InteractionObjectType ObjectType;
        public InteractionObjectAlias ObjectAlias;
        public InteractionObjectStatus ObjectTargetStatus;
        /// <summary>
        /// Round-robin position over unfinished levels for repeated GoToTarget calls; not stored in
        /// JSON.
        /// </summary>
        private int _lastSelectIndex;

        public CompleteLevelAndBuildBuildingQuest()
        {
            Category = LongTimeQuestCategory.UplockEpisodeBlocker;
            // The list starts empty so ToJson and the loops work before any parsing.
            LevelsList = new List<QuestLevel>();
        }

        public override JSONObject ToJson()
        {
            var obj = base.ToJson();
            obj.AddField(ObjectTypeKey, (int) ObjectType);
            obj.AddField(ObjectAliasKey, (int) ObjectAlias);
            obj.AddField(ObjectTargetStatusKey, (int) ObjectTargetStatus);

            var arr = new JSONObject(JSONObject.Type.ARRAY);
            LevelsList.ForEach(l => { arr.Add(l.ToJson()); });

            // SetField replaces the key if the base JSON already wrote it, so the key never
            // appears twice.
            if (obj.HasField(LevelListKey))
                obj.SetField(LevelListKey, arr);
            else
                obj.AddField(LevelListKey, arr);

            return obj;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            // Enums are stored as ints; .i is read and narrowed to int before the enum cast.
            ObjectType = (InteractionObjectType) (int) jsonObject[ObjectTypeKey].i;
            ObjectAlias = (InteractionObjectAlias) (int) jsonObject[ObjectAliasKey].i;
            ObjectTargetStatus = (InteractionObjectStatus) (int) jsonObject[ObjectTargetStatusKey].i;
            LevelsList = QuestLevel.ListFromJson(jsonObject[LevelListKey]);
        }

        public override void ParseJsonProgress(JSONObject jsonObject)
        {
            base.ParseJsonProgress(jsonObject);
            // Progress data brings back only the level list with its completion flags.
            LevelsList = QuestLevel.ListFromJson(jsonObject[LevelListKey]);
        }

        public override bool IsEqual(Quest quest)
        {
            if (!base.IsEqual(quest)) return false;

            var ltQuest = (CompleteLevelAndBuildBuildingQuest) quest;
            if (ObjectType != ltQuest.ObjectType ||
                ObjectAlias != ltQuest.ObjectAlias ||
                ObjectTargetStatus != ltQuest.ObjectTargetStatus ||
                LevelsList.Count != ltQuest.LevelsList.Count)
                return false;

            // Levels are compared by id in order and their completion flags are ignored, so [4,7]
            // and [7,4] count as different.
            for (var i = 0; i < LevelsList.Count; i++)
            {
                if (LevelsList[i].LevelId != ltQuest.LevelsList[i].LevelId) return false;
            }

            return true;
        }

        public override void UpdateQuest(Quest quest)
        {
            base.UpdateQuest(quest);
            this.UpdateQuest((CompleteLevelAndBuildBuildingQuest) quest);
        }

        private void UpdateQuest(CompleteLevelAndBuildBuildingQuest quest)
        {
            // Completion flags are copied only at positions where ids match. The other list is
            // indexed up to this list's count, so it must be at least as long.
            for (var i = 0; i < LevelsList.Count; i++)
            {
                if (LevelsList[i].LevelId == quest.LevelsList[i].LevelId)
                    LevelsList[i].IsComplete = quest.LevelsList[i].IsComplete;
            }
        }

        public override string GetQuestSpriteName()
        {
            return Category.ToString();
        }

        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            // No numeric progress is offered: false is returned with both values at -1.
            value = -1;
            maxValue = -1;
            return false;
        }

        public override void GoToTarget() { }

        public override void GoToTarget(EpisodeSceneController episode)
        {
            // Only LevelsList[0] decides whether to switch episodes, so the list must not be
            // empty. After the load nothing else runs, and SelectedQuest is left as it is.
            if (!episode.LevelControllers.ContainsKey(LevelsList[0].LevelId))
            {
                SceneManager.LoadEpisode(Game.MapManager.GetHouseById(LevelsList[0].LevelId).Settings.EpisodeId);
                return;
            }

            var targetLevels = LevelsList.Where(l => !l.IsComplete).ToArray();
            if (targetLevels.Length == 0) //если нету уровней для прохождения, значит осталось только найти необходимое строение на карте
            {
                var targettedInteractionObject = Game.MapManager.FindInteractionObjectBaseControllerByAlias(ObjectAlias);
                if (targettedInteractionObject != null)
                {
                    var camera = Object.FindObjectOfType<ScrollableCamera>();
                    camera.MoveCameraToTarget(targettedInteractionObject.IconAnchor, () =>
                    {
                        var panel = Object.FindObjectOfType<QuestPopUpPanel>();
                        panel.PanelCloseHandler();
                    });
                    MonoSingleton<QuestArrow>.Instance.Init(targettedInteractionObject.IconAnchor.position);
                    MonoSingleton<QuestArrow>.Instance.Show();
                }

                MonoSingleton<QuestManager>.Instance.QuestManager.SelectedQuest = null;
                return;
            }

            // Example: with unfinished A, B and C, calls pick A, B, C, A. If levels finish and the
            // index passes the end, it wraps to 0.
            if (_lastSelectIndex >= targetLevels.Length)
                _lastSelectIndex = 0;

            var level = targetLevels[_lastSelectIndex];
            _lastSelectIndex++;
            var targetHouse = episode.LevelControllers.ContainsKey(level.LevelId)
                ? episode.LevelControllers[level.LevelId].HouseModel
                : null;
            // The index advances even when the house is in another episode; in that case the
            // camera and arrow are skipped.
            if (targetHouse != null && targetHouse.Settings.EpisodeId == episode.EpisodeId)
            {
                var camera = Object.FindObjectOfType<ScrollableCamera>();
                camera.MoveCameraToTarget(episode.LevelControllers[level.LevelId].transform, () =>
                {
                    var panel = Object.FindObjectOfType<QuestPopUpPanel>();
                    panel.PanelCloseHandler();
                });
                var targetPosition = episode.LevelControllers[level.LevelId].View.GetIconAnchorPosition();
                MonoSingleton<QuestArrow>.Instance.Init(targetPosition);
                MonoSingleton<QuestArrow>.Instance.Show();
            }

            MonoSingleton<QuestManager>.Instance.QuestManager.SelectedQuest = null;
        }

        public override bool ContainsLevels(List<int> levelIds, out int[] lockedLevels)
        {
            // Returns the ids from LevelsList, in its order, that appear in levelIds: list [4,7,9]
            // with ids [9,4] gives [4,9].
            var lvls = LevelsList.Where(l => levelIds.Contains(l.LevelId)).Select(l => l.LevelId).ToArray();
            if (lvls.Length > 0)
            {
                lockedLevels = lvls;
                return true;
            }

            lockedLevels = null;
            return false;
        }

        public override void BindListener()
        {
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.LevelComplete, HandleLevelCompleteMessage, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.InteractiveObjectBuilded, HandleInteractiveObjectBuildedMessage, ListenerPriority.MiddleLevel);
        }

        private bool HandleInteractiveObjectBuildedMessage(IMessage msg)
        {
            if (QuestState == QuestState.Finished || QuestState == QuestState.Closed) return false;
            // A build that comes before every level is complete is ignored, which enforces the
            // stage order.
            if (LevelsList.Any(l => !l.IsComplete)) return false;

            var message = (InteractiveObjectBuildedMessage) msg;
            if (message.ObjectAlias != ObjectAlias) return false;

            QuestState = QuestState.Finished;

            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.LevelComplete, HandleLevelCompleteMessage, ListenerPriority.MiddleLevel);
            MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.InteractiveObjectBuilded, HandleInteractiveObjectBuildedMessage, ListenerPriority.MiddleLevel);

            SaveManager.SaveAll();

            return false;
        }

        private bool HandleLevelCompleteMessage(IMessage msg)
        {
            // Messages are ignored while the quest is in the enum's default state or already
            // Finished or Closed.
            if (QuestState == default(QuestState) || QuestState == QuestState.Finished || QuestState == QuestState.Closed)
                return false;

            var message = (LevelCompleteMessage) msg;
            // Level ids not in the list are ignored.
            if (LevelsList.Any(l => l.LevelId == message.LevelId))
            {
                var levelInfo = LevelsList.First(l => l.LevelId == message.LevelId);
                levelInfo.IsComplete = true;
            }

            // All is true for an empty list, so with no levels the enabling message goes out on
            // any accepted level message.
            if (LevelsList.All(l => l.IsComplete))
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(new InteractiveObjectEnabledMessage(ObjectAlias), 0);

            return false;
        }
    }
}

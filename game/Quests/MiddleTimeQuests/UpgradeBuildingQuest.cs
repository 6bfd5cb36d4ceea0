/*
 * Medium-running quest in two stages: finish every level in LevelsList, then bring the map object
 * named by ObjectAlias to ObjectTargetStatus. Activate enqueues an
 * InteractiveObjectEnabledWithConsumableMessage with the level ids, consumable and alias, then
 * binds listeners. LevelComplete messages mark levels done; once all are done the quest enqueues
 * InteractiveObjectEnabledMessage and AllInteractionObjectsConsumedForQuestsMessage. An
 * InteractiveObjectBuilded message for the same alias then finishes the quest, removes both
 * listeners and saves. GoToTarget loads the right episode, or pans the camera to the next
 * unfinished level in rotation (or to the object once all levels are done) and shows the quest
 * arrow.
 */
namespace Welvalin.Quests.MiddleTimeQuests
{
    using System.Collections.Generic;
    using System.Linq;
    using EventSystem.Messages.InteractiveObjects;
    using Enums;
    using EventSystem.Messages.LevelMessages;
    using Map.InteractionObjects.Controllers;
    using Map.InteractionObjects.Enums;
    using Quests.Behaviour;
    using static Shared.Scripts.Game;
    using UI;
    using EventSystem;
    using EventSystem.Messages;
    using UnityEngine;
    using Shared.Utils;


    public class UpgradeBuildingQuest : MiddleTimeQuest
    {
        private const string LevelListKey = "LevelsList";
        private const string ObjectTypeKey = "ObjectType";
        private const string ObjectAliasKey = "ObjectAlias";
        private const string ObjectTargetStatusKey = "ObjectTargetStatus";
        private const string InteractionObjectConsumableKey = "InteractionObjectConsumable";
        public InteractionObjectType ObjectType;
        public InteractionObjectAlias ObjectAlias;
        public InteractionObjectStatus ObjectTargetStatus;
        public InteractionObjectConsumable InteractionObjectConsumable;
        /// <summary>
        /// Position in the current list of unfinished levels, used by GoToTarget to visit them in
        /// turn; it is not saved.
        /// </summary>
        private int _lastSelectIndex;

        public UpgradeBuildingQuest()
        {
            Category = MiddleTimeQuestCategory.UpgradeBuilding;
            // Starts empty; ParseJson replaces it with the saved list.
            LevelsList = new List<QuestLevel>();
        }

        public override void UpdateQuest(Quest quest)
        {
            base.UpdateQuest(quest);
            UpdateQuest((UpgradeBuildingQuest) quest);
        }

        private void UpdateQuest(UpgradeBuildingQuest quest)
        {
            // Pairs levels by position: completion is copied only where the ids at the same index
            // match, and a level with a different id at that index keeps its own flag.
            for (int i = 0; i < LevelsList.Count && i < quest.LevelsList.Count; i++)
            {
                if (LevelsList[i].LevelId == quest.LevelsList[i].LevelId)
                {
                    LevelsList[i].IsComplete = quest.LevelsList[i].IsComplete;
                }
            }
        }

        public override JSONObject ToJson()
        {
            JSONObject baseJson = base.ToJson();
            baseJson.AddField(ObjectTypeKey, (int) ObjectType);
            baseJson.AddField(ObjectAliasKey, (int) ObjectAlias);
            baseJson.AddField(ObjectTargetStatusKey, (int) ObjectTargetStatus);
            // The consumable is saved with the quest but is not part of IsEqual.
            baseJson.AddField(InteractionObjectConsumableKey, (int) InteractionObjectConsumable);

            JSONObject arr = new JSONObject(JSONObject.Type.ARRAY);
            LevelsList.ForEach(l =>
            {
                arr.Add(l.ToJson());
            });

            // SetField is used when the base JSON already has a LevelsList field, so the key holds
            // this quest's list once instead of being added twice.
            if (baseJson.HasField(LevelListKey))
            {
                baseJson.SetField(LevelListKey, arr);
            }
            else
            {
                baseJson.AddField(LevelListKey, arr);
            }

            return baseJson;
        }

        protected override void ParseJson(JSONObject jsonObject)
        {
            base.ParseJson(jsonObject);
            ObjectType = (InteractionObjectType) (int) jsonObject[ObjectTypeKey].i;
            ObjectAlias = (InteractionObjectAlias) (int) jsonObject[ObjectAliasKey].i;
            ObjectTargetStatus = (InteractionObjectStatus) (int) jsonObject[ObjectTargetStatusKey].i;
            InteractionObjectConsumable = (InteractionObjectConsumable) (int) jsonObject[InteractionObjectConsumableKey].i;
            // The level list is rebuilt from the saved array written by ToJson.
            LevelsList = QuestLevel.ListFromJson(jsonObject[LevelListKey]);
        }

        public override bool IsEqual(Quest quest)
        {
            if (!base.IsEqual(quest))
            {
                return false;
            }

            UpgradeBuildingQuest upgradeBuildingQuest = (UpgradeBuildingQuest) quest;
            // Equality covers type, alias and target status only; InteractionObjectConsumable and
            // LevelsList are not compared.
            return ObjectType == upgradeBuildingQuest.ObjectType &&
                   ObjectAlias == upgradeBuildingQuest.ObjectAlias &&
                   ObjectTargetStatus == upgradeBuildingQuest.ObjectTargetStatus;
        }

        public override bool ContainsLevels(List<int> levelIds, out int[] lockedLevels)
        {
            // Example: quest level ids 12, 13, 14 and levelIds {13, 20} give lockedLevels {13} and
            // true; with no overlap the array is empty and the result is false.
            lockedLevels = LevelsList
                .Where(l => levelIds.Contains(l.LevelId))
                .Select(l => l.LevelId)
                .ToArray();

            return lockedLevels.Length > 0;
        }

        public override void GoToTarget()
        {
        }

        public override void GoToTarget(Map.Scripts.Controllers.EpisodeSceneController episode)
        {
            // The first level decides the episode: if it has no controller in the current episode,
            // the episode that owns its house is loaded and nothing else runs. An empty LevelsList
            // throws ArgumentOutOfRangeException here.
            if (!episode.LevelControllers.ContainsKey(LevelsList[0].LevelId))
            {
                SceneManager.LoadEpisode(MapManager.GetHouseById(LevelsList[0].LevelId).Settings.EpisodeId);
                return;
            }

            QuestLevel[] levels = LevelsList.Where(l => !l.IsComplete).ToArray();

            // With all levels done the target is the building; if no controller is found for the
            // alias, only the selection is cleared.
            if (levels.Length == 0)
            {
                InteractionObjectBaseController interactionObjectBaseController =
                    MapManager.FindInteractionObjectBaseControllerByAlias(ObjectAlias);

                if (interactionObjectBaseController != null)
                {
                    ScrollableCamera cam = GameObject.FindObjectOfType<ScrollableCamera>();
                    // The pop-up is closed from the callback passed to the camera move.
                    cam.MoveCameraToTarget(interactionObjectBaseController.IconAnchor, () =>
                    {
                        Quests.Behaviour.QuestPopUpPanel questPopUp =
                            GameObject.FindObjectOfType<Quests.Behaviour.QuestPopUpPanel>();
                        questPopUp.PanelCloseHandler();
                    });
                        
                    MonoSingleton<QuestArrow>.Instance.Init(interactionObjectBaseController.IconAnchor.position);
                    MonoSingleton<QuestArrow>.Instance.Show();
                }

                // The selected quest is cleared on every path that stays on the current map,
                // whether or not a target was found.
                MonoSingleton<QuestController>.Instance.QuestManager.SelectedQuest = null;
                return;
            }

            // The unfinished list shrinks as levels complete, so an index past its end wraps to 0.
            // Example: 3 unfinished levels and index 3 restart at the first; index 1 shows the
            // second and becomes 2.
            if (_lastSelectIndex >= levels.Length)
            {
                _lastSelectIndex = 0;
            }

            QuestLevel level = levels[_lastSelectIndex];
            _lastSelectIndex++;

            Map.Houses.Models.HouseModel house = episode.LevelControllers.ContainsKey(level.LevelId)
                ? episode.LevelControllers[level.LevelId].HouseModel
                : null;

            // Camera and arrow move only when the house belongs to the episode shown; otherwise
            // the index still advances and the selection is still cleared.
            if (house != null && house.Settings.EpisodeId == episode.EpisodeId)
            {
                ScrollableCamera cam = GameObject.FindObjectOfType<ScrollableCamera>();
                cam.MoveCameraToTarget(episode.LevelControllers[level.LevelId].transform, () =>
                {
                    Quests.Behaviour.QuestPopUpPanel questPopUp =
                        GameObject.FindObjectOfType<Quests.Behaviour.QuestPopUpPanel>();
                    questPopUp.PanelCloseHandler();
                });

                Vector3 pos = episode.LevelControllers[level.LevelId].View.GetIconAnchorPosition();
                MonoSingleton<QuestArrow>.Instance.Init(pos);
                MonoSingleton<QuestArrow>.Instance.Show();
            }

            MonoSingleton<QuestController>.Instance.QuestManager.SelectedQuest = null;
        }

        public override void BindListener()
        {
            // The object's current status is checked first: if it already equals
            // ObjectTargetStatus, the quest is finished without waiting for messages, whatever its
            // other state.
            if (QuestState != QuestState.Finished)
            {
                Map.InteractionObjects.Models.InteractionBaseObject interactiveObject =
                    MapManager.GetInteractionObjectByAlias(ObjectAlias);

                if (interactiveObject.Status == ObjectTargetStatus)
                {
                    QuestState = QuestState.Finished;
                }
            }

            // Inactive quests still subscribe; HandleLevelCompleteMessage ignores them until their
            // state changes.
            if (QuestState == QuestState.Finished ||
                QuestState == QuestState.Closed)
            {
                return;
            }

            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.LevelComplete, HandleLevelCompleteMessage);
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.InteractiveObjectBuilded,
                HandleInteractiveObjectBuildedMessage);
        }

        public override void Activate()
        {
            // The announcement is queued before BindListener, which may finish the quest at once
            // if the object already has the target status.
            MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                new InteractiveObjectEnabledWithConsumableMessage(
                    LevelsList.Select(l => l.LevelId).ToArray(),
                    InteractionObjectConsumable,
                    ObjectAlias));

            BindListener();
        }

        public override string GetQuestSpriteName()
        {
            // The sprite name comes from the consumable, not from the category.
            return InteractionObjectConsumable.ToString();
        }

        public override string GetDescriptionText()
        {
            // Example: level ids 4, 5 and 7 fill the description's placeholder with "4, 5, 7".
            return string.Format(base.GetDescriptionText(),
                string.Join(", ", LevelsList.Select(l => l.LevelId.ToString()).ToArray()));
        }

        public override bool GetQuestProgressState(out float value, out float maxValue)
        {
            // Example: 2 of 5 levels done gives 2 and 5; the result stays false after all levels
            // are done until the building finishes the quest.
            value = LevelsList.Count(l => l.IsComplete);
            maxValue = LevelsList.Count;
            return QuestState == QuestState.Finished;
        }

        // Private methods     
        private bool HandleLevelCompleteMessage(IMessage msg)
        {
            if (QuestState == QuestState.Pending ||
                QuestState == QuestState.Finished ||
                QuestState == QuestState.Closed)
            {
                return false;
            }

            LevelCompleteMessage message = (LevelCompleteMessage) msg;

            // A level outside LevelsList changes nothing here but still reaches the all-complete
            // check below.
            if (LevelsList.Any(l => l.LevelId == message.LevelId))
            {
                QuestLevel level = LevelsList.First(l => l.LevelId == message.LevelId);
                level.IsComplete = true;
            }

            // The check runs on every accepted LevelComplete message, so once all levels are done,
            // each further message enqueues both messages again.
            if (LevelsList.All(l => l.IsComplete))
            {
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                    new InteractiveObjectEnabledMessage(ObjectAlias));
                MonoSingleton<MessagingSystem>.Instance.EnqueueMessage(
                    new AllInteractionObjectsConsumedForQuestsMessage(SortId, QuestType.MiddleTime,
                        InteractionObjectConsumable));
            }

            return false;
        }

        private bool HandleInteractiveObjectBuildedMessage(IMessage msg)
        {
            // Build messages are ignored until every level is complete, so building the object
            // early cannot finish the quest.
            if (LevelsList.Any(l => !l.IsComplete))
            {
                return false;
            }

            InteractiveObjectBuildedMessage message = (InteractiveObjectBuildedMessage) msg;

            // A build of any other object leaves the state unchanged.
            if (message.ObjectAlias == ObjectAlias)
            {
                QuestState = QuestState.Finished;
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.LevelComplete,
                    HandleLevelCompleteMessage);
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.InteractiveObjectBuilded,
                    HandleInteractiveObjectBuildedMessage);
            }

            // Runs for every build message that passes the level check, whether or not the alias
            // matched.
            SaveManager.SaveAll();
            return false;
        }
    }
}

/*
 * Keeps a pop-up list of quest rows in step with the quest controller singleton's active quests,
 * and shows a badge on the quests button. Start measures the row height and layout spacing,
 * subscribes to the controller's change event and builds the first list. Each change, and each
 * reward taken, rebuilds the list through Init, which reuses hidden rows from a queue before it
 * instantiates new ones. Opening toggles the container and fires Animator triggers. PanelOpened
 * and PanelClosed are public entry points that mark quests as opened or hide the container.
 * Scrolling passes the visible band to every row.
 */
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Welvalin.Quests.Enums;
using Welvalin.Shared.Library;
using Welvalin.Shared.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using QuestManager = Welvalin.Quests.Behaviour.QuestController;
namespace Welvalin.Quests.Behaviour
{
    [RequireComponent(typeof(Animator))]
    public class QuestPopUpPanel : MonoBehaviour
    {
        /// <summary>
        /// Hashed once so Animator calls skip the string lookup; IsActive is set as a bool on the
        /// button animator, while Open and Close are triggers on the panel's own animator.
        /// </summary>
        private static readonly int IsActiveTrigger = Animator.StringToHash("IsActive");
        private static readonly int OpenTrigger = Animator.StringToHash("Open");
        private static readonly int CloseTrigger = Animator.StringToHash("Close");

        [SerializeField, EventRef] private string _pandelOpen;
        [SerializeField, EventRef] private string _panelClose;
        [SerializeField] private QuestItem _questItemPrefab;
        [SerializeField] private Button _questsButton;
        [SerializeField] private Animator _questsButtonAnimator;

        [SerializeField] private GameObject _notificationObject;
        [SerializeField] private TextMeshProUGUI _notificationText;
        [SerializeField] private Transform _questItemsContainer;
        [SerializeField] private ScrollRect _scrollRect;

        public QAction OnPanelOpened = new QAction();
        public QAction OnPanelClosed = new QAction();

        /// <summary>
        /// _questItems holds the shown rows in sorted order; _buffer holds hidden rows parked under
        /// the panel, so a rebuild instantiates only when the queue runs dry.
        /// </summary>
        private readonly List<QuestItem> _questItems = new List<QuestItem>();
        private readonly Queue<QuestItem> _buffer = new Queue<QuestItem>();

        /// <summary>
        /// Measured once in Start; the row with 1-based number z spans from (z-1)*(height+spacing)
        /// down to that plus height.
        /// </summary>
        private float _questItemHeight;
        private float _questItemSpacing;
        /// <summary>
        /// Re-read on every toggle in OpenPanelClickHandler and used as the visible band height
        /// while scrolling.
        /// </summary>
        private float _scrollViewHeight;
        private Animator _panelAnimator;
        private bool _isOpened;

        private Animator PanelAnimator => _panelAnimator ?? (_panelAnimator = GetComponent<Animator>());
        public Button Button => _questsButton;
        public List<QuestItem> QuestItems => _questItems;

        public void Start()
        {
            _notificationObject.SetActive(false);
            _notificationText.text = string.Empty;
            _questsButtonAnimator.SetBool(IsActiveTrigger, false);

            // Removed again in OnDestroy; every change event rebuilds the whole list from the
            // controller.
            MonoSingleton<QuestManager>.Instance.OnChanged += this.QuestManagerOnChanged;
            var questItemRectTransform = _questItemPrefab.GetComponent<RectTransform>();
            // The preferred height from the prefab's LayoutElement is used, so the bounds match
            // what the VerticalLayoutGroup lays out.
            _questItemHeight = questItemRectTransform.GetComponent<LayoutElement>().preferredHeight;
            _questItemSpacing = _questItemsContainer.GetComponent<VerticalLayoutGroup>().spacing;

            Init(MonoSingleton<QuestManager>.Instance.GetActiveQuests());
        }

        private void OnDisable()
        {
            this.StopAllCoroutines();
        }

        private void OnDestroy()
        {
            if (MonoSingleton<QuestManager>.Instance != null)
                MonoSingleton<QuestManager>.Instance.OnChanged -= this.QuestManagerOnChanged;
        }

        private void QuestManagerOnChanged() => Init(MonoSingleton<QuestManager>.Instance.GetActiveQuests());

        public void OpenPanelClickHandler()
        {
            // One handler both opens and closes. The button press sound and the progress bar
            // refresh happen only when this call opens the panel.
            _isOpened = !_isOpened;

            if (_isOpened)
            {
                RuntimeManager.PlayOneShot("event:/UI/button_press");

                for (var i = 0; i < _questItems.Count; i++) _questItems[i].UpdateProgressBar(_questItems[i].Quest);
            }

            _questItemsContainer.gameObject.SetActive(_isOpened);
            RuntimeManager.PlayOneShot(_isOpened ? _pandelOpen : _panelClose);
            PanelAnimator.SetTrigger(!_isOpened ? CloseTrigger : OpenTrigger);
            UpdateIndicator();

            _scrollViewHeight = _scrollRect.GetComponent<RectTransform>().sizeDelta.y;
            _scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
            _scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
        }

        private void OnScrollValueChanged(Vector2 coords)
        {
            // Band in the same top-down units as the bounds from Init: with rows 120 high, spacing
            // 10 and the container at y=260 in a 300 view, the band is 260..560, which covers row
            // 3 (260..380) but not row 1 (0..120).
            var itemsContainerPosition = _questItemsContainer.transform.localPosition.y;
            for (int i = 0; i < _questItems.Count; i++)
            {
                _questItems[i].ToggleVisibility(itemsContainerPosition, itemsContainerPosition + _scrollViewHeight);
            }
        }

        public void PanelCloseHandler()
        {
            // Escape also lands here, so a call while closed does nothing; RemoveAllListeners
            // drops every scroll listener added by earlier opens.
            if (!_isOpened) return;

            _scrollRect.onValueChanged.RemoveAllListeners();
            RuntimeManager.PlayOneShot(_panelClose);

            _isOpened = false;
            PanelAnimator.SetTrigger(CloseTrigger);
            UpdateIndicator();
        }

        public void PanelOpened()
        {
            // Rows of Started quests get OpenQuests, then every quest that isn't Finished becomes
            // Opened, so the count ends up counting Finished ones only: Started, Finished, Closed
            // becomes Opened, Finished, Opened, and the count is 1.
            var count = 0;
            foreach (var item in _questItems)
            {
                var quest = item.Quest;
                if (quest.QuestState == QuestState.Started)
                    item.OpenQuests();

                quest.QuestState = quest.QuestState == QuestState.Finished ? QuestState.Finished : QuestState.Opening;
                if (quest.QuestState == QuestState.Started || quest.QuestState == QuestState.Finished)
                    count++;
            }

            _notificationObject.SetActive(count > 0);
            _notificationText.text = count <= 0 ? string.Empty : count.ToString();
            _questsButtonAnimator.SetBool(IsActiveTrigger, count > 0);

            OnPanelOpened.Invoke();
        }

        public void PanelClosed()
        {
            _questItemsContainer.gameObject.SetActive(false);

            OnPanelClosed.Invoke();
        }

        private void Init(List<Quest> quests)
        {
            // LongTimeQuest sorts first, then MiddleTime, then the rest. Within one type,
            // SmallTimeQuest compares by current level id and other types by SortId. Two different
            // types that are neither long nor middle compare equal. Example: Small(level 7), Long,
            // Middle, Small(level 3) becomes Long, Middle, Small 3, Small 7.
            quests.Sort((q1, q2) =>
            {
                if (q1.Type == q2.Type)
                {
                    if (q1.Type == QuestType.SmallTime)
                    {
                        var smallTimeQuest = (SmallTimeQuests.SmallTimeQuest) q1;
                        var secondSmallTimeQuest = (SmallTimeQuests.SmallTimeQuest) q2;

                        return smallTimeQuest.GetCurrentLevelId().CompareTo(secondSmallTimeQuest.GetCurrentLevelId());
                    }

                    return q1.SortId.CompareTo(q2.SortId);
                }

                if (q1.Type == QuestType.LongTimeQuest) return -1;

                if (q2.Type == QuestType.LongTimeQuest) return 1;

                if (q1.Type == QuestType.MiddleTime) return -1;

                if (q2.Type == QuestType.MiddleTime) return 1;

                return 0;
            });

            // Each old row loses its handlers, is hidden and goes back under the panel, so a
            // reused row never fires events for its previous quest.
            foreach (var item in _questItems)
            {
                item.OnGoToQuest -= OnGoToQuest;
                item.OnTakeQuest -= OnTakeItem;
                item.gameObject.SetActive(false);
                item.transform.SetParent(transform);
                _buffer.Enqueue(item);
            }

            _questItems.Clear();

            var count = 0;
            // z is the 1-based row number and is used both for the bounds and as the GameObject
            // name.
            var z = 1;
            var scale = Vector3.one;
            var eulerAngles = Vector3.zero;
            foreach (var quest in quests)
            {
                var questItem = _buffer.Any() ? _buffer.Dequeue() : Instantiate(_questItemPrefab);
                questItem.gameObject.SetActive(true);

                // Example: height 120 and spacing 10 give row z=3 a top of 260 and a bottom of
                // 380.
                var topBound = (z - 1) * (_questItemHeight + _questItemSpacing);
                var bottomBound = topBound + _questItemHeight;
                questItem.SetBounds(topBound, bottomBound);

                var questItemTransform = questItem.transform;
                questItemTransform.SetParent(_questItemsContainer);
                questItemTransform.localScale = scale;
                questItemTransform.localEulerAngles = eulerAngles;
                // After reparenting, local z is reset to 0 while x and y are kept.
                questItemTransform.localPosition = new Vector3(questItemTransform.localPosition.x, questItemTransform.localPosition.y, 0f);
                questItemTransform.gameObject.name = z.ToString();
                questItem.Init(quest, true);
                questItem.OnGoToQuest += OnGoToQuest;
                questItem.OnTakeQuest += OnTakeItem;
                _questItems.Add(questItem);

                // Unlike UpdateIndicator, the badge here counts Started quests as well as Finished
                // ones.
                if (quest.QuestState == QuestState.Started || quest.QuestState == QuestState.Finished)
                    count++;

                z++;
            }

            _notificationObject.SetActive(count > 0);
            _notificationText.text = count <= 0 ? string.Empty : count.ToString();
            _questsButtonAnimator.SetBool(IsActiveTrigger, count > 0);
            // The container stays hidden when a rebuild happens while the panel is closed.
            _questItemsContainer.gameObject.SetActive(_isOpened);
        }

        private void OnGoToQuest(Quest quest)
        {
            if (quest == null) return;

            MonoSingleton<QuestManager>.Instance.GoToSelectedQuest(quest);
        }

        private void UpdateIndicator()
        {
            var activeQuests = MonoSingleton<QuestManager>.Instance.GetActiveQuests();
            // Only Finished quests count toward the badge here.
            var count = activeQuests.Count(q => q.QuestState == QuestState.Finished);

            _notificationObject.SetActive(count > 0);
            _notificationText.text = count <= 0 ? string.Empty : count.ToString();

            _questsButtonAnimator.SetBool(IsActiveTrigger, count > 0);
        }

        private void OnTakeItem(Quest quest, QuestItem item)
        {
            // The row is unhooked and recycled before the reward is taken. Init then rebuilds from
            // the controller's new list and recounts the badge.
            UpdateIndicator();
            _questItems.Remove(item);

            item.OnGoToQuest -= OnGoToQuest;
            item.OnTakeQuest -= OnTakeItem;
            item.gameObject.SetActive(false);
            _buffer.Enqueue(item);

            MonoSingleton<QuestManager>.Instance.TakeQuestReward(quest, item.RewardModifier);
            Init(MonoSingleton<QuestManager>.Instance.GetActiveQuests());
        }

        protected virtual void Update()
        {
            // Escape closes through PanelCloseHandler, which ignores it when the panel is already
            // closed.
            if (Input.GetKeyDown(KeyCode.Escape))
                PanelCloseHandler();
        }
    }
}

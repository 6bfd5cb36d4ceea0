/*
 * Shows the player's elixir, wood, crystal and coin counts in a HUD container. Start creates one
 * ResourcePointsController per item, keyed by resource type and seeded with the player's current
 * amount. Update advances every controller each frame. Changes arrive through
 * Player.OnResourceCountChanged or through InterfaceResourceChanged messages and go to
 * ChangeResourceCount. That method plays the item's shake animation for one second and passes the
 * value to the item's points controller. Clicking an item icon in the episode scene opens a
 * resource info popup placed at that icon.
 */
using System.Collections;
using System.Linq;
using FMODUnity;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Scripts.Enums;
using static Welvalin.Shared.Scripts.Game;
using Welvalin.UI.ResourcePanel;
using Welvalin.UI.ResourceInfoPopup;
using Welvalin.UI.Shop;
using Shared.Scripts.Panels;
using Welvalin.Shared.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Welvalin.UI
{
    public class BaseResourceController : MonoBehaviour
    {
        [SerializeField] private Button _plusButton;
        [SerializeField] private Transform _container;
        [SerializeField] private ResourceControllerItem[] _items;
        
        private Camera _mainCamera;
        public Camera MainCamera => _mainCamera ?? (_mainCamera = Camera.main);
        private Camera _uiCamera;
        /// <summary>
        /// Looks up a scene object named "UICamera" on first use and caches its Camera component.
        /// </summary>
        public Camera UiCamera => _uiCamera ?? (_uiCamera = GameObject.Find("UICamera").GetComponent<Camera>());

        private ResourcesInfoPopupPanel _popup;

        private const string ShakeAnimatorPlayBoolean = "Play";
        
        public void Show(bool refresh = true)
        {
            _container.gameObject.SetActive(true);
            // The plus button is shown only while the episode scene is loaded.
            _plusButton.gameObject.SetActive(SceneManager.IsEpisodeSceneLoaded());
            if (refresh)
            {
                RefreshPointControllers();
                RefreshView();
            }
        }

        public void Hide()
        {
            _container.gameObject.SetActive(false);
        }
        public bool IsVisible() { return _container.gameObject.activeSelf; }

        public void RefreshView()
        {
            // First throws if _items has no entry for the type, so _items must contain all four
            // resource types for this method to work.
            var elixir = _items.First(x => x.ResourceType == ResourceType.Elixir);
            elixir.Text.text = Player.Elixir.ToString();
            var wood = _items.First(x => x.ResourceType == ResourceType.Wood);
            wood.Text.text = Player.Wood.ToString();
            var crystal = _items.First(x => x.ResourceType == ResourceType.Crystal);
            crystal.Text.text = Player.Crystal.ToString();
            var coin = _items.First(x => x.ResourceType == ResourceType.Coin);
            coin.Text.text = Player.Coin.ToString();
        }
        
        private readonly System.Collections.Generic.Dictionary<ResourceType, ResourcePointsController> _pointControllers = new System.Collections.Generic.Dictionary<ResourceType, ResourcePointsController>();

        public void RefreshPointControllers()
        {
            foreach (var item in _items)
            {
                // Types with no registered controller are skipped, so a call before Start only
                // changes nothing.
                if (_pointControllers.ContainsKey(item.ResourceType))
                {
                    _pointControllers[item.ResourceType].SetCurrentValue(Player.GetResources(item.ResourceType));
                }
            }
        }

        public void ChangeResourceCount(ResourceType category, int newCount)
        {
            var animator = _items.First(x => x.ResourceType == category).Animator;
            StartCoroutine(StartResourceShake(animator));
            // Relies on Start having registered this type; otherwise the dictionary indexer
            // throws.
            _pointControllers[category].Changed(newCount);
        }

        public void OnClick()
        {
            RuntimeManager.PlayOneShot("event:/UI/button_press");
            ShopPanel.ShowOnChestPanel();
        }

        public Transform GetTargetTransform(ResourceType resourceType)
        {
            var iconTransform = _items.First(x => x.ResourceType == resourceType).IconTransform;
            return iconTransform;
        }
        
        public Vector3 GetTargetPosition(ResourceType resourceType)
        {
            return GetTargetTransform(resourceType).position;
        }

        private void OnEnable()
        {
            Player.OnResourceCountChanged += PlayerOnOnResourceCountChanged;
            MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.InterfaceResourceChanged, InterfaceResourceChangedHandler, ListenerPriority.MiddleLevel);
        }

        private bool InterfaceResourceChangedHandler(IMessage message)
        {
            // Messages of any other type are ignored.
            var interfaceResourceChangedMessage = message as InterfaceResourceChangedMessage;
            if (interfaceResourceChangedMessage == null)
                return false;
            ChangeResourceCount(interfaceResourceChangedMessage.ResourceType, interfaceResourceChangedMessage.Value);
            return false;
        }

        void Start()
        {
            foreach (var item in _items)
            {
                var currentItem = item;
                _pointControllers.Add(currentItem.ResourceType,
                    new ResourcePointsController(0, 0, 0, 1, currentItem.Text));
                _pointControllers[currentItem.ResourceType].SetCurrentValue(Player.GetResources(currentItem.ResourceType));

                if (SceneManager.IsEpisodeSceneLoaded())
                {
                    // Info popups are wired only when the episode scene is loaded at Start time.
                    item.Button.onClick.AddListener(() => OpenInfoPopup(currentItem.ResourceType));
                }
            }
        }

        private void Update()
        {
            foreach (var manager in _pointControllers)
            {
                manager.Value.UpdatePoints();
            }
        }

        private void OnDisable()
        {
            Player.OnResourceCountChanged -= PlayerOnOnResourceCountChanged;
            // The null check covers a messaging singleton that is already gone when this component
            // is disabled.
            if (MonoSingleton<MessagingSystem>.Instance != null)
                MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.InterfaceResourceChanged, InterfaceResourceChangedHandler, ListenerPriority.MiddleLevel);
        }

        private void PlayerOnOnResourceCountChanged(ResourceType resourceType, int diff)
        {
            ChangeResourceCount(resourceType, diff);
        }

        private void OpenInfoPopup(ResourceType resourceType)
        {
            var targetItem = _items.First(x => x.ResourceType == resourceType);
            if (_popup == null)
            {
                // The popup panel is fetched once and reused on later clicks.
                _popup = (ResourcesInfoPopupPanel) PanelsManager.Instance.GetPanel(PopUpPanelType.ResourcesPanelInfo);
            }
            
            // Converts the icon position through UI camera screen space into a world position for
            // the main camera, so the popup lines up with the icon.
            Vector3 uiPosition = UiCamera.WorldToScreenPoint(targetItem.IconTransform.position);
            Vector3 gamePosition = MainCamera.ScreenToWorldPoint(uiPosition);
            
            _popup.Init(resourceType, gamePosition, targetItem.Button.gameObject);
            PanelsManager.Instance.ShowPanel(_popup);
        }

        private IEnumerator StartResourceShake(Animator animator)
        {
            // The animator flag is set to true and, one second later, back to false; each step is
            // skipped if the animator is not initialized.
            if (animator.isInitialized)
            {
                animator.SetBool(ShakeAnimatorPlayBoolean, true);
            }

            yield return new WaitForSeconds(1f);
            
            if (animator.isInitialized)
            {
                animator.SetBool(ShakeAnimatorPlayBoolean, false);
            }
        }
    }
}

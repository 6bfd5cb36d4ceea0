/*
 * Shows a modal that offers to clean a house's level for the house's configured resource price.
 * Open takes the shared panel instance from the panels manager, ignores the call unless the panel
 * is closed, and runs Init before showing it. Init rewires the buttons and chooses between a
 * direct clean button and, when the player cannot pay, a purchasable pack plus a find button.
 * Every route that pays goes through BuyCleaning, which takes the resources and then runs the
 * callback given to Open.
 */
namespace Welvalin.UI.CleanLevelModal
{
	using System;
	using DG.Tweening;
	using Managers;
	using Map;
	using Map.Houses.Models;
	using Map.InteractionObjects.Controllers;
	using Map.InteractionObjects.Enums;
	using Map.InteractionObjects.UI;
	using Shared.Scripts.Enums;
	using static Shared.Scripts.Game;
	using Shared.Scripts.Panels;
	using Shared.Scripts.Settings;
	using Shared.Utils;
	using UI.Shop;
	using UnityEngine;
	using UnityEngine.UI;
	using RuntimeManager = FMODUnity.RuntimeManager;
	
	public class CleanLevelModal: ModalPanel
	{
		[SerializeField] private Button _closeButton;
		[SerializeField] private Button _cleanButton;
		[SerializeField] private CleanLevelPrice _cleanLevelPrice;
		
		[SerializeField] private GameObject _tutorialMask;
		[SerializeField] private Image _tutorialMaskBackground;
		[SerializeField] private Image _maskedArea1Res;
		[SerializeField] private Image _maskedArea2Res;

		[SerializeField] private InteractionObjectFindButton _findButton;
		[SerializeField] private ShopItem _shopItem;
		[SerializeField] private PurchaseHelper _purchaseHelper;
		
		private ScrollableCamera _scrollableCamera;
		private HouseModel _houseModel;
		private Action _onSuccessfullCleaning;
		private Purchasing.ChestPackItemData _choosenPack;
		
		public Button CloseButton => _closeButton;
		public Button CleanButton => _cleanButton;

		/// <summary>
		/// Looked up in the scene on first use and then cached. Unity's bool check on objects
		/// repeats the lookup if the cached camera has been destroyed.
		/// </summary>
		private ScrollableCamera ScrollableCamera =>
			_scrollableCamera
				? _scrollableCamera
				: _scrollableCamera = FindObjectOfType<ScrollableCamera>();
		
		public static void Open(HouseModel houseModel, Action onSuccesfullCleaning)
		{
			var modal = (CleanLevelModal) MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.GetPanel(ModalPanelType.CleanLevelPanel);
			// An open or animating modal is left alone, because running Init again would replace
			// the house and callback while they are on screen.
			if (modal.PanelState != PanelState.Closed)
				return;

			modal.Init(houseModel, onSuccesfullCleaning);
			MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(modal);
		}
		
		private void Init(HouseModel houseModel, Action onSuccesfullCleaning)
		{
			_houseModel = houseModel;
			_onSuccessfullCleaning = onSuccesfullCleaning;
			
			_purchaseHelper.Init(
				() => BuyCleaning(),
				Close);

			// The same panel instance is reused for every open, so old listeners are removed
			// first; otherwise each open would stack another handler.
			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(() =>
			{
				RuntimeManager.PlayOneShot(ButtonClickEvent);
				Close(false);
			});

			_cleanButton.onClick.RemoveAllListeners();
			_cleanButton.onClick.AddListener(OnButtonClick);
			
			_cleanLevelPrice.Init(_houseModel.Settings.CleanPrice);

			// The shown price and this check use the same price array, so the clean button appears
			// only when the whole price can be paid.
			var hasEnoughRes = Player.EnoughResource(_houseModel.Settings.CleanPrice);

			_cleanButton.gameObject.SetActive(hasEnoughRes);
			_findButton.gameObject.SetActive(!hasEnoughRes);
			_shopItem.gameObject.SetActive(!hasEnoughRes);

			if (!hasEnoughRes)
			{
				_shopItem.gameObject.SetActive(true);
				_choosenPack = Managers.PurchaseManager.GetAppropriatePack(_houseModel.Settings.CleanPrice, true);
				_shopItem.ClearOnBuy();
				// ClearOnBuy first drops handlers from earlier opens, so one purchase reaches the
				// helper only once.
				_shopItem.OnBuy += _purchaseHelper.OnBuyItem;
				_shopItem.Init(_choosenPack);

				
				Action focusOnElixirFarm = null;
				// The find button gets a focus action only when resources cannot be dropped on the
				// map. That action pans the camera to the elixir farm and shows the quest arrow
				// once the move completes.
				if (!MapManager.CanDropResources())
				{
					focusOnElixirFarm = () =>
					{
						var farm = (FarmController)MapManager.FindInteractionObjectBaseControllerByAlias(InteractionObjectAlias.ElixirFarmEpisode1);
						ScrollableCamera.MoveCameraToTarget(farm.IconAnchor, null, false, () =>
						{
							QuestArrow.Instance.Init(farm.IconAnchor.position);
							QuestArrow.Instance.Show();
						});
					};
				}

				_findButton.Init(InteractionObjectConsumable.None, () => Close(false), focusOnElixirFarm);
			}
		}
		
		public void ShowTutorialMask(bool show)
		{
			_tutorialMask.SetActive(show);
			
			if (!show)
				return;
			
			// The single-resource cutout is used only when exactly one price element is shown. Any
			// other count, including zero, uses the two-resource cutout.
			var elementsCount = _cleanLevelPrice.GetElementsCount();
			
			if (elementsCount == 1)
			{
				_maskedArea1Res.gameObject.SetActive(true);
				_maskedArea2Res.gameObject.SetActive(false);
			}
			else
			{
				_maskedArea1Res.gameObject.SetActive(false);
				_maskedArea2Res.gameObject.SetActive(true);
			}
			
			// Stores the configured alpha, makes the background transparent, then fades back to
			// that alpha after half a second; for example, 0.6 drops to 0 and returns to 0.6.
			var alpha = _tutorialMaskBackground.color.a;
			_tutorialMaskBackground.color = new Color(
				_tutorialMaskBackground.color.r,
				_tutorialMaskBackground.color.g,
				_tutorialMaskBackground.color.b,
				0
			);

			_tutorialMaskBackground.DOFade(alpha, 1f).SetDelay(0.5f);
		}

		private bool BuyCleaning()
		{
			// Resources are spent and the callback runs only when TakeResources succeeds. A false
			// result tells callers the price was not covered.
			if (Player.TakeResources(_houseModel.Settings.CleanPrice))
			{
				_onSuccessfullCleaning();
				return true;
			}

			return false;
		}
		
		private void OnButtonClick()
		{
			// If payment fails, the resources shop opens. The modal closes in both cases.
			if (!BuyCleaning())
			{
				ShopPanel.Show(ShopPanel.ContentType.Resources);
			}
			
			Close();
		}
		
		/// <summary>
		/// Removes the shop item's buy handlers after closing, so a later purchase no longer
		/// reaches this modal's purchase helper.
		/// </summary>
		private void Close()
		{
			Close(true);
			_shopItem.ClearOnBuy();
		}

		private void OnDisable()
		{
			_shopItem.ClearOnBuy();
		}
		
		public void GoToShop()
		{
			Close();

			// Passes BuyCleaning to the chest shop, along with a callback that reopens this modal
			// using the same house and cleaning callback.
			ShopPanel.ShowOnChestPanel(() => BuyCleaning(), _choosenPack.ChestType, () => Open(_houseModel, _onSuccessfullCleaning));
		}
		
		private void FindElixirFarmAndFocusOnIt()
		{
		}
	}
}

/*
 * Runs the modal that sells packs of one spell category for coins, or a single spell for a
 * rewarded video. Init picks the category and stores the buy callback. Show fills in the texts and
 * pack buttons from PurchaseManager data and wires each button to BuySpell with its index. A coin
 * purchase activates the spell, refreshes the spell views and closes as a non-success, so the
 * level unpauses and the buy callback fires. When coins run short, the shop opens instead, and
 * after a purchase there it re-shows this panel.
 */
using System;
using FMODUnity;
using Welvalin.Arkanoid;
using Welvalin.Map.CookingSlots.UI;
using Welvalin.Purchasing;
using Welvalin.Services.DevToDevStatistic;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Panels;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI;
using Welvalin.UI.Arkanoid.Pause;
using Welvalin.UI.Arkanoid.Spells;
using Welvalin.UI.Shop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using Welvalin.App.Advertising;

namespace Welvalin.BuySpellPanel
{
	using Level = Welvalin.Arkanoid.Level;
	using static Welvalin.Shared.Scripts.Game;

	public class BuySpellPanel : ModalPanel
	{
		[SerializeField] private BuySpellButton[] _buySpellButtons;
		[SerializeField] private TextMeshProUGUI _spellName;
		[SerializeField] private TextMeshProUGUI _spellDescription;
		[SerializeField] private Button _closeButton;
		[SerializeField] private Transform _touchBlocker;
		[SerializeField] private AdvButton _advButton;
		[SerializeField] private ParticleSystem _particleSystem;

		private Action _onBuyCallback;
		private SpellCategory _currentSpellCategory;
		private SpellsShopPanelData.SpellItemData[] _currentSpellPacks;
		/// <summary>
		/// Blocks repeated buy clicks; only Show clears it.
		/// </summary>
		private bool _buyButtonClicked;
		private ResourceController _resourceController;
		private PauseModalController _pauseModalController;
		/// <summary>
		/// Makes Close invoke _onBuyCallback; set by coin and video purchases and reset by Init.
		/// </summary>
		private bool _isSpellPurchased;
		private Level _level;
		/// <summary>
		/// Set by any non-success Close; OnClosed then unpauses the level.
		/// </summary>
		private bool _needUnpause;

		/// <summary>
		/// Found in the scene on first use and cached.
		/// </summary>
		private Level Level => _level ?? (_level = FindObjectOfType<Level>());

		private ResourceController ResourceController =>
			_resourceController ?? (_resourceController = FindObjectOfType<ResourceController>());
		
		private PauseModalController PauseModalController =>
			_pauseModalController ?? (_pauseModalController = FindObjectOfType<PauseModalController>());


		public void Init(SpellCategory category, Action onBuyCallback)
		{
			_currentSpellCategory = category;
			ResourceController.Show();
			_onBuyCallback = onBuyCallback;
			_isSpellPurchased = false;
			_needUnpause = false;
		}

		/// <summary>
		/// buttonId indexes _currentSpellPacks, which RefreshView loads during Show.
		/// </summary>
		public void BuySpell(int buttonId)
		{
			if (_buyButtonClicked)
				return;

			_buyButtonClicked = true;
			if (Player.EnoughResource(_currentSpellPacks[buttonId].Price))
			{
				RuntimeManager.PlayOneShot(ButtonClickEvent);
				MonoSingleton<DevToDevController>.Instance.SendInAppPurchaseSpell(_currentSpellPacks[buttonId],
					ResourceType.Coin.ToString());
				Player.TakeResources(_currentSpellPacks[buttonId].Price);
				Player.IncreaseSpell(_currentSpellCategory, _currentSpellPacks[buttonId].Count);
				_isSpellPurchased = true;

				// Refreshes every spell controller under the parent, inactive ones included,
				// passing true for the purchased category and false for the others.
				var spellControllers = transform.parent.GetComponentsInChildren<AbstractSpellController>(true);
				foreach (var spellController in spellControllers)
				{
					var setGrayColor = _currentSpellCategory == spellController.Spell.SpellCategory;
					spellController.View.Refresh(setGrayColor);
				}

				// The bought spell is activated at once, and its view is then refreshed without
				// the gray flag.
				var currentSpellController = Level.GetSpellControllerByCategory(_currentSpellCategory);
				currentSpellController.Spell.Activate();
				currentSpellController.View.Refresh(false);
				// Closing with false sets _needUnpause so the level resumes, and it fires the buy
				// callback because _isSpellPurchased is set.
				Close(false);
			}
			else
			{
				// base.Close bypasses this class's Close, so no unpause is scheduled and no buy
				// callback fires while the shop is open. A shop purchase re-shows this panel
				// through the panel manager. If the shop does not open, the resource bar is hidden
				// and the level is unpaused here.
				base.Close();
				ShopPanel.Show(ShopPanel.ContentType.Coins, () => { MonoSingleton<global::Shared.Scripts.Panels.PanelsManager>.Instance.ShowPanel(this); },
					openResultCallback: result =>
					{
						if (!result)
						{
							ResourceController.Hide();
							Level.Unpause();
						}
						if (PauseModalController != null)
							PauseModalController.ShowPauseButton();
					});
				RuntimeManager.PlayOneShot(ButtonNotAvailableEvent);
			}
		}

		public override void Show(Action<bool> closeCallback)
		{
			ResourceController.Show(false);
			PauseModalController.HidePauseButton();
			_buyButtonClicked = false;
			base.Show(closeCallback);
			
			RefreshView();
			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(() => { Close(false); });
			InitAdvButton();

			for (var i = 0; i < _buySpellButtons.Length; i++)
			{
				_buySpellButtons[i].Button.onClick.RemoveAllListeners();
				var buttonIndex = i;
				_buySpellButtons[i].Button.onClick.AddListener(() => { BuySpell(buttonIndex); });
			}
		}

		/// <summary>
		/// Sets the video button to countdown, watched or active, using the ad type mapped from the
		/// spell category; the watched check is made with the spell category itself.
		/// </summary>
		private void InitAdvButton()
		{
			_advButton.ResetSprite(MonoSingleton<SpriteManager>.Instance.LoadSprite(_currentSpellCategory));

			var extraCount = 1;
			var advType = App.Advertising.AdvertisingManager.GetAdvTypeBySpellCategory(_currentSpellCategory);
			if (AdvertisingManager.IsVideoAdvLimitExceededOnLevel(advType) && AdvertisingManager.GetTimeToNextFreeAdvOnLevel(advType) > 0)
			{
				_advButton.InitLimitExceeded(extraCount,
					() => AdvertisingManager.GetTimeToNextFreeAdvOnLevel(advType), InitAdvButton);
			}
			else if (!AdvertisingManager.CanViewVideoAdvOnLevel(_currentSpellCategory))
			{
				_advButton.InitWatched(extraCount);
			}
			else
			{
				_advButton.Init(extraCount, () =>
				{
					var advCallbacks = new AdvCallbacks
					{
						BeforeShowAdv = () =>
						{
							if (_particleSystem != null)
								_particleSystem.gameObject.SetActive(false);
						},
						AfterShowAdv = () =>
						{
							if (_particleSystem != null)
								_particleSystem.gameObject.SetActive(true);
						},
						OnSuccessShowed = SuccessfullyGetAdditionalSpellAfterVideoAdv,
						OnFailed = () => { _advButton.InitNotAvailable(); }
					};
					AdvertisingManager.ShowVideoOnLevel(advCallbacks, advType);
				});
			}
		}

		/// <summary>
		/// Grants one spell and reports the first pack with VideoAdv to analytics, then refreshes
		/// the view and re-runs InitAdvButton against the updated ad limits; the panel stays open.
		/// </summary>
		private void SuccessfullyGetAdditionalSpellAfterVideoAdv()
		{
			MonoSingleton<DevToDevController>.Instance.SendInAppPurchaseSpell(_currentSpellPacks[0],
				ResourceType.VideoAdv.ToString());
			Player.IncreaseSpell(_currentSpellCategory, 1);
			_isSpellPurchased = true;
			RefreshView();
			InitAdvButton();
		}

		public override void Close(bool isSuccessClose = true)
		{
			ResourceController.Hide();
			PauseModalController.ShowPauseButton();
			base.Close(isSuccessClose);
			if (!isSuccessClose)
				_needUnpause = true;
			if (_isSpellPurchased)
				_onBuyCallback();
		}

		public override void OnClosed()
		{
			base.OnClosed();
			if (_needUnpause)
				Level.Unpause();
		}

		/// <summary>
		/// Sets the texts for the current category, with empty text for categories that have no
		/// case, then fills the buttons.
		/// </summary>
		private void RefreshView()
		{
			switch (_currentSpellCategory)
			{
				case SpellCategory.Bombing:
					_spellName.text = ScriptLocalization.Main.name_spell_airstrike;
					_spellDescription.text = ScriptLocalization.Main.desc_spell_airstrike;
					break;

				case SpellCategory.Wall:
					_spellName.text = ScriptLocalization.Main.name_spell_sheld;
					_spellDescription.text = ScriptLocalization.Main.desc_spell_sheld;
					break;

				case SpellCategory.SlowTime:
					_spellName.text = ScriptLocalization.Main.name_spell_stasis;
					_spellDescription.text = ScriptLocalization.Main.desc_spell_stasis;
					break;
				case SpellCategory.Earthshake:
					_spellName.text = ScriptLocalization.Main.name_spell_eartquake;
					_spellDescription.text = ScriptLocalization.Main.desc_spell_eartquake;
					break;

				default:
					_spellName.text = string.Empty;
					_spellDescription.text = string.Empty;
					break;
			}

			var sprite = MonoSingleton<SpriteManager>.Instance.LoadSprite(_currentSpellCategory);
			// Button i shows pack i, so there must be at least as many buttons as packs; any extra
			// buttons keep their previous values.
			_currentSpellPacks = PurchaseManager.SpellsItems.GetSpellData(_currentSpellCategory);
			for (var i = 0; i < _currentSpellPacks.Length; i++)
				_buySpellButtons[i].SetParameters(sprite, _currentSpellPacks[i].Price.Count, _currentSpellPacks[i].Count);

			// The touch blocker is hidden once the view has been filled.
			_touchBlocker.gameObject.SetActive(false);
		}
	}
}

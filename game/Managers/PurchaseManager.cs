/*
 * Connects the game's shop to Unity IAP. It loads chest, coin, resource and spell offers from a
 * JSON text asset, registers the chest and coin product ids as consumables, and receives store
 * callbacks through IStoreListener. A purchase goes from BuyPack to the store, then into
 * ProcessPurchase, through a validator for Google Play receipts, and into ProcessReceipt. From
 * there it reaches OnPurchaseCompleted subscribers or PurchaseHelper, and waits if the game has
 * not started yet. Receipt records saved in a persisted dictionary keyed by transaction id are
 * reloaded at startup and sent through the same path again. GetAppropriatePack picks the first
 * chest whose contents cover what the player lacks for a price.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welvalin.App.Server.Teldevel.Structures;
using Welvalin.EventSystem;
using Welvalin.EventSystem.Messages;
using Welvalin.Shared.Library;
using Welvalin.Purchasing;
using Welvalin.Purchasing.Validators;
using Welvalin.Shared.Scripts;
using Welvalin.Shared.Scripts.Enums;
using Welvalin.Shared.Scripts.Managers;
using Welvalin.Shared.Scripts.Settings;
using Welvalin.Shared.Utils;
using Welvalin.UI.Shop;
using UnityEngine;
using UnityEngine.Purchasing;
using static Welvalin.Shared.Scripts.Game;

namespace Welvalin.Managers
{
	public class PurchaseManager : AbstractGameManager, IStoreListener
	{
		#region Constants

		/// <summary>
		/// Resources path of the shop JSON, given without an extension as Resources.Load expects.
		/// </summary>
		private const string Path = "Data/Settings/Shop";
		private const string AppleStore = "AppleAppStore";
		private const string GooglePlayStore = "GooglePlay";
		private const string FakeStore = "fake";

		#endregion


		#region Properties

		public ChestPackItemData[] PackItems { get; private set; }
		public ResourcesShopPanelData ResourceItems { get; private set; }
		public SpellsShopPanelData SpellsItems { get; private set; }
		public SingleContentPackItemData[] CoinsItems { get; private set; }

		public IStoreController StoreController
		{
			get { return _controller; }
		}

		#endregion


		#region Members

		/// <summary>
		/// These are static, so the controller and extensions outlive this instance. Initialize
		/// skips store setup when a controller already exists, and IsPurchasingInitialized needs
		/// both of them set.
		/// </summary>
		private static IStoreController _controller;
		private static IExtensionProvider _extensions;

		/// <summary>
		/// Kept after initialization because ProcessPurchase hands it to the Google Play validator.
		/// </summary>
		private ConfigurationBuilder _builder;

		/// <summary>
		/// Guards StartSendingReceipt so that only one resend coroutine runs at a time;
		/// UpdateSendingReceipt clears it when nothing is waiting.
		/// </summary>
		private bool _isTryingToSendReceipt;
		/// <summary>
		/// Seconds between resend attempts, passed to WaitForSeconds.
		/// </summary>
		private const float ResendingReceiptPeriod = 10;

		/// <summary>
		/// Receipt records waiting on validation, keyed by transaction id. Save writes them to
		/// NotValidatedPurchasesFilePath and Load reads them back.
		/// </summary>
		private readonly Dictionary<string, JSONObject> _notValidatedPurchases = new Dictionary<string, JSONObject>();

		private static string NotValidatedPurchasesFilePath
		{
			get { return Application.persistentDataPath + "/NotValidatedPurchases.json"; }
		}

		/// <summary>
		/// Holds one purchase validated before the game started, and OnSceneLoaded delivers it. A
		/// second purchase arriving before then replaces the first.
		/// </summary>
		private SuccessPurchaseData _pendingSucessPurchase;
		
		/// <summary>
		/// When this has subscribers, they take over delivery of a purchase; with none,
		/// CompletePurchase falls back to PurchaseHelper.
		/// </summary>
		public QAction<SuccessPurchaseData> OnPurchaseCompleted = new QAction<SuccessPurchaseData>();
		public QAction OnPurchaseError = new QAction();

		#endregion


		#region Callbacks

		/// <summary>
		/// Unity IAP calls this on success. After it runs, BuyPack and the price getters can reach
		/// the product list.
		/// </summary>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			Debug.Log("OnInitialized: PASS");
			_controller = controller;
			_extensions = extensions;
		}

		/// <summary>
		/// Only logs the reason. The controller stays null, so later BuyPack calls raise
		/// OnPurchaseError.
		/// </summary>
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
		}
		/// <summary>
		/// Matches the id against AppleProductId, which is also the id registered with the store.
		/// It searches chests first and then coins, using ordinal, case-sensitive comparison, and
		/// returns null when neither list has the id.
		/// </summary>
		public PackItemData GetPackById(string packId)
		{
			PackItemData pack = PackItems.FirstOrDefault(x => string.Equals(packId, x.AppleProductId, StringComparison.Ordinal));
			if (pack != null)
				return pack;

			pack = CoinsItems.FirstOrDefault(x => string.Equals(packId, x.AppleProductId, StringComparison.Ordinal));
			
			return pack;
		}
		
		/// <summary>
		/// Unknown products, unavailable products and receipts without a Store field raise
		/// OnPurchaseError. Only a Google Play receipt gets a validator, whose callback hands the
		/// result to ProcessReceipt. Every branch returns Complete, so Unity IAP does not hold the
		/// transaction as pending. The return happens right after Validate is called, whether or
		/// not its callback has run yet.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
		{
			PackItemData pack = GetPackById(args.purchasedProduct.definition.id);
			var receipt = new JSONObject(args.purchasedProduct.receipt);

			if (pack == null || !args.purchasedProduct.availableToPurchase || !receipt.HasField("Store"))
			{
				OnPurchaseError.Invoke();
				return PurchaseProcessingResult.Complete;
			}

			// Any other Store value leaves this null. The purchase is then completed with the
			// store without reaching ProcessReceipt or raising an event.
			IPurchaseValidator purchaseVadidator = null;
			switch (receipt["Store"].str)
			{
				case GooglePlayStore:
					purchaseVadidator = new GooglePlayPurchaseValidator();
					break;
			}

			if (purchaseVadidator == null)
				return PurchaseProcessingResult.Complete;

			purchaseVadidator.Validate(args, _builder, (ValidatePurchaseRequestStructure validateReceiptStructure) =>
			{
				// localizedPrice is a decimal; it is narrowed to float for SuccessPurchaseData.
				float price = (float)args.purchasedProduct.metadata.localizedPrice;
				ProcessReceipt(validateReceiptStructure.ToJson(), pack, validateReceiptStructure.TransactionId, price,
					validateReceiptStructure.BundleId, validateReceiptStructure.PayCurrency);
			});

			return PurchaseProcessingResult.Complete;
		}

		/// <summary>
		/// Subscribers replace the default handling rather than add to it, so
		/// PurchaseHelper.SavePurchaseAndOpenReward runs only when nobody is listening.
		/// </summary>
		private void CompletePurchase(SuccessPurchaseData purchaseData)
		{
			if (OnPurchaseCompleted.IsEmpty())
			{
				PurchaseHelper.SavePurchaseAndOpenReward(purchaseData, null);
			}
			else
			{
				OnPurchaseCompleted.Invoke(purchaseData);
			}
		}

		/// <summary>
		/// Used both by fresh validations and by resends. A known transaction id is dropped from
		/// the waiting set and the file is rewritten before delivery. An empty id is logged, but
		/// the purchase is still delivered.
		/// </summary>
		private void ProcessReceipt(JSONObject validateReceiptJson, PackItemData pack, string transactionId, float price, string bundleId, string payCurrency)
		{
			if (string.IsNullOrEmpty(transactionId))
			{
				Debug.LogError("Empty transaction Id");
			}
			else if (_notValidatedPurchases.ContainsKey(transactionId))
			{
				_notValidatedPurchases.Remove(transactionId);
				Save();
			}

			var purchaseData = new SuccessPurchaseData
			{
				PackItemData = pack,
				TransactionId = transactionId,
				Price = price,
				ProductId = bundleId,
				InAppCurrencyIsoCode = payCurrency
			};
			// Before the game has started, the purchase is parked in _pendingSucessPurchase until
			// OnSceneLoaded delivers it.
			if (!Game.SceneManager.IsGameStarted)
			{
				_pendingSucessPurchase = purchaseData;
			}
			else
			{
				CompletePurchase(purchaseData);
			}
		}

		/// <summary>
		/// Because of the flag, repeated calls do nothing while a coroutine is already running.
		/// </summary>
		private void StartSendingReceipt()
		{
			if (_isTryingToSendReceipt)
				return;

			_isTryingToSendReceipt = true;
			CoroutineManager.Run(UpdateSendingReceipt());
		}

		/// <summary>
		/// Exits at once and clears the flag when nothing is waiting. Otherwise it resends the
		/// first waiting record every ResendingReceiptPeriod seconds for as long as the flag stays
		/// set.
		/// </summary>
		private IEnumerator UpdateSendingReceipt()
		{
			if (_notValidatedPurchases.Count == 0)
			{
				_isTryingToSendReceipt = false;
				yield break;
			}

			while (_isTryingToSendReceipt)
			{
				yield return new WaitForSeconds(ResendingReceiptPeriod);
				TryResendPurchase(_notValidatedPurchases.First().Value);
			}
		}

		#endregion


		#region Public Methods

		/// <summary>
		/// IStoreListener failure callback. The reason is only logged; listeners just get
		/// OnPurchaseError.
		/// </summary>
		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			Debug.Log($"OnPurchaseFailed: FAIL. Product: '{product.definition.storeSpecificId}', PurchaseFailureReason: {failureReason}");
			OnPurchaseError.Invoke();
		}

		public void BuyPack(PackItemData pack)
		{
			var positionName = pack.AppleProductId;
			BuyPack(positionName);
		}
		
		/// <summary>
		/// Needs the store to be initialized and the product to be known and purchasable; otherwise
		/// OnPurchaseError fires at once. On success, the outcome arrives later through
		/// ProcessPurchase or OnPurchaseFailed.
		/// </summary>
		public void BuyPack(string positionName)
		{
			if (IsPurchasingInitialized())
			{
				var product = _controller.products.WithID(positionName);

				if (product != null && product.availableToPurchase)
				{
					Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
					_controller.InitiatePurchase(product);
				}
				else
				{
					Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
					OnPurchaseError.Invoke();
				}
			}
			else
			{
				Debug.Log("BuyProductID FAIL. Not initialized.");
				OnPurchaseError.Invoke();
			}
		}

		#endregion


		#region Protected methods

		/// <summary>
		/// The order matters. Pack items load before InitializePurchasing because it registers
		/// their ids. Saved receipts are then loaded and resent, and finally a one-shot SceneLoaded
		/// listener is added to deliver a deferred purchase.
		/// </summary>
		protected override void Initialize()
		{
			if (PackItems == null)
			{
				InitializePackItems();
			}

			if (_controller == null)
			{
				InitializePurchasing();
			}
			
			Load();

			MonoSingleton<MessagingSystem>.Instance.AddListener(MessageType.SceneLoaded, OnSceneLoaded, ListenerPriority.MiddleLevel);
		}

		#endregion


		#region Private methods

		/// <summary>
		/// Removes itself first, so it runs only for the first SceneLoaded message.
		/// </summary>
		private bool OnSceneLoaded(IMessage message)
		{
			MonoSingleton<MessagingSystem>.Instance.RemoveListener(MessageType.SceneLoaded, OnSceneLoaded, ListenerPriority.MiddleLevel);
			if (_pendingSucessPurchase != null)
			{
				CompletePurchase(_pendingSucessPurchase);
				_pendingSucessPurchase = null;
			}

			return false;
		}
		
		/// <summary>
		/// Reads the sections in order: Chests, Resources, Coins, Spells. A missing asset or Chests
		/// section gives an empty PackItems. A missing later section returns early and leaves every
		/// section after it unset too; for example, with no Resources section, CoinsItems and
		/// SpellsItems stay null.
		/// </summary>
		private void InitializePackItems()
		{
			TextAsset jsonAsset = Resources.Load(Path, typeof(TextAsset)) as TextAsset;
			if (jsonAsset == null || string.IsNullOrEmpty(jsonAsset.text))
			{
				PackItems = new ChestPackItemData[0];
				return;
			}

			var json = jsonAsset.text;
			var chestPacks = new JSONObject(json);

			var chestPacksJson = chestPacks["Chests"];
			if (chestPacksJson == null)
			{
				PackItems = new ChestPackItemData[0];
				return;
			}

			PackItems = new ChestPackItemData[chestPacksJson.list.Count];
			for (var i = 0; i < chestPacksJson.list.Count; i++)
			{
				var item = chestPacksJson.list[i];
				PackItems[i] = new ChestPackItemData(item);
			}

			var resourceItemsJson = chestPacks["Resources"];
			if (resourceItemsJson == null)
				return;
			
			// Resources and Spells are parsed by JsonUtility into panel data, while Chests and
			// Coins are built element by element from JSONObject.
			ResourceItems = JsonUtility.FromJson<ResourcesShopPanelData>(resourceItemsJson.ToString());
			
			var coinsJson = chestPacks["Coins"];
			if (coinsJson == null)
				return;
			
			CoinsItems = new SingleContentPackItemData[coinsJson.list.Count];
			for (var i = 0; i < coinsJson.list.Count; i++)
			{
			 	var item = coinsJson.list[i];
			 	CoinsItems[i] = new SingleContentPackItemData(item);
			}
			
			var spellsJson = chestPacks["Spells"];
			if (spellsJson == null)
				return;
			
			SpellsItems = JsonUtility.FromJson<SpellsShopPanelData>(spellsJson.ToString());
		}

		/// <summary>
		/// https://connect.unity.com/p/iap-with-unity-resources
		/// </summary>
		private void InitializePurchasing()
		{
			if (IsPurchasingInitialized())
				return;

			var module = StandardPurchasingModule.Instance();
			_builder = ConfigurationBuilder.Instance(module);

			// Every chest and coin id is registered as consumable, so each can be bought
			// repeatedly. UnityPurchasing.Initialize then calls back OnInitialized or
			// OnInitializeFailed.
			foreach (var pack in PackItems)
			{
				_builder.AddProduct(pack.AppleProductId, ProductType.Consumable);
			}

			foreach (var pack in CoinsItems)
			{
				_builder.AddProduct(pack.AppleProductId, ProductType.Consumable);
			}
			
			UnityPurchasing.Initialize(this, _builder);
		}

		/// <summary>
		/// True only after OnInitialized has stored both the controller and the extensions.
		/// </summary>
		public bool IsPurchasingInitialized()
		{
			return _controller != null && _extensions != null;
		}

		/// <summary>
		/// Returns the Count of the last Resource entry matching the type, or 0 when none matches;
		/// two matching entries with counts 10 and then 25 give 25.
		/// </summary>
		private static int GetResourceInContent(PackContentItem[] resourcesInChest, ResourceType resourceType)
		{
			var result = 0;
			foreach (var content in resourcesInChest)
			{
				if (content.Type != PackItemType.Resource)
					continue;

				ResourceContentItem resource = (ResourceContentItem) content;

				if (resourceType != resource.ResourceType)
					continue;

				result = resource.Count;
			}

			return result;
		}

		/// <summary>
		/// True when every price item is covered by the content. It stops at the first shortfall,
		/// and an empty price list counts as enough.
		/// </summary>
		private static bool HasEnoughResourcesInContent(PackContentItem[] content, PriceItem[] priceNeeded)
		{
			var hasEnough = true;
			foreach (var priceItem in priceNeeded)
			{
				var countInContent = GetResourceInContent(content, priceItem.Resource);
				if (priceItem.Count > countInContent)
				{
					hasEnough = false;
					break;
				}
			}

			return hasEnough;
		}

		/// <summary>
		/// Tries variations in index order and reports the first one that covers the price;
		/// contentIndex stays 0 when none does.
		/// </summary>
		private static bool HasEnoughResourcesInChest(ChestPackItemData pack, PriceItem[] priceNeeded, out int contentIndex)
		{
			contentIndex = 0;
			for (int k = 0; k < pack.VariationsCount; k++)
			{
				var content = pack.GetContentByVariationIndex(k);
				var hasEnough = HasEnoughResourcesInContent(content, priceNeeded);
				if (hasEnough)
				{
					contentIndex = k;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Checks only variation 0.
		/// </summary>
		private static bool HasEnoughResourcesInChest(ChestPackItemData pack, PriceItem[] priceNeeded)
		{
			var content = pack.GetContentByVariationIndex(0);
			var hasEnough = HasEnoughResourcesInContent(content, priceNeeded);

			return hasEnough;
		}
		#endregion


		#region Appropriate pack

		/// <summary>
		/// Works on what the player lacks, not on the full price: each count becomes the price
		/// minus current holdings, floored at 0, so needing 100 while holding 30 tests for 70.
		/// Packs are tried in PackItems order, and the first that covers the shortfall is returned
		/// with SelectedIndex set on the shared pack object. If none covers it, the last pack tried
		/// is returned, and the result is null only when PackItems is empty.
		/// </summary>
		public static ChestPackItemData GetAppropriatePack(PriceItem[] priceNeeded, bool canChangeContent = false)
		{
			ChestPackItemData result = null;

			PriceItem[] another = new PriceItem[priceNeeded.Length];
			for (int i = 0; i < priceNeeded.Length; i++)
			{
				another[i] = new PriceItem
				{
					Resource = priceNeeded[i].Resource,
					Count = Mathf.Max(0, priceNeeded[i].Count - Player.GetResources(priceNeeded[i].Resource))
				};
			}

			for (int i = 0; i < Game.PurchaseManager.PackItems.Length; i++)
			{
				result = Game.PurchaseManager.PackItems[i];

				bool hasEnough;
				// With canChangeContent, the first sufficient variation is selected; otherwise the
				// pack is pinned to variation 0 before testing.
				if (canChangeContent)
				{
					int contentIndex;
					hasEnough = HasEnoughResourcesInChest(result, another, out contentIndex);
					if (hasEnough)
					{
						result.SelectedIndex = contentIndex;
					}
				}
				else
				{
					result.SelectedIndex = 0;
					hasEnough = HasEnoughResourcesInChest(result, another);
				}

				if (hasEnough)
					break;
			}

			return result;
		}

		#endregion

		#region Not validate purchases

		/// <summary>
		/// Each element of the saved array is keyed by its transaction_id. Any read or parse error
		/// is swallowed, including a duplicate id thrown by Add, and loading ends with whatever was
		/// added so far. Whatever loaded is then resent right away.
		/// </summary>
		private void Load()
		{
			if (!File.Exists(NotValidatedPurchasesFilePath))
				return;

			try
			{
				var json = new JSONObject(File.ReadAllText(NotValidatedPurchasesFilePath));
				foreach (var item in json)
				{
					var packId = string.Empty;
					item.GetField(ref packId, "transaction_id");
					_notValidatedPurchases.Add(packId, item);
				}
			}
			catch (Exception)
			{
			}

			if (_notValidatedPurchases.Count != 0)
				TryResendAllPurchases();
		}

		/// <summary>
		/// Writes all waiting records as one JSON array that replaces the file; write errors are
		/// swallowed.
		/// </summary>
		private void Save()
		{
			if (_notValidatedPurchases.Count == 0)
				return;

			JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
			foreach (var purchase in _notValidatedPurchases)
			{
				array.Add(purchase.Value);
			}

			try
			{
				File.WriteAllText(NotValidatedPurchasesFilePath, array.ToString());
			}
			catch (Exception)
			{
			}
		}

		private void TryResendAllPurchases()
		{
			foreach (var purchase in _notValidatedPurchases)
			{
				var jsonObject = purchase.Value;
				TryResendPurchase(jsonObject);
			}
		}

		/// <summary>
		/// Rebuilds the arguments for ProcessReceipt from a saved record; absent fields keep the
		/// empty-string or 0 starting values. The pack is looked up by pack_id through GetPackById,
		/// and ProcessReceipt removes the record from the waiting set by its transaction_id.
		/// </summary>
		private void TryResendPurchase(JSONObject jsonObject)
		{
			var packId = string.Empty;
			jsonObject.GetField(ref packId, "pack_id");

			var price = 0f;
			jsonObject.GetField(ref price, "price");

			var productId = string.Empty;
			jsonObject.GetField(ref productId, "product_id");

			var payCurrency = string.Empty;
			jsonObject.GetField(ref payCurrency, "in_app_currency_iso_code");

			var transactionId = string.Empty;
			jsonObject.GetField(ref transactionId, "transaction_id");

			var receipt = jsonObject["receipt"];

			var pack = GetPackById(packId);
			ProcessReceipt(receipt, pack, transactionId, price, productId, payCurrency);
		}

		#endregion

		/// <summary>
		/// Returns an empty string until the store is initialized, and also when the id is unknown.
		/// Otherwise it returns the price rounded to two decimals followed by the ISO code, such as
		/// 4.99 USD; Math.Round on a decimal rounds halves to even.
		/// </summary>
		public string GetPriceAsString(string productId)
		{
			if (StoreController == null)
				return string.Empty;

			if (StoreController.products == null)
				return string.Empty;
			
			var product = StoreController.products.WithID(productId);

			if (product == null || product.metadata == null)
				return string.Empty;

			return $"{Math.Round(product.metadata.localizedPrice,2)} {product.metadata.isoCurrencyCode}";
		}

		/// <summary>
		/// Uses the same lookup as GetPriceAsString, so a return of 0 cannot be told apart from a
		/// zero price.
		/// </summary>
		public float GetPriceAsFloat(string productId)
		{
			if (StoreController == null)
				return 0;

			if (StoreController.products == null)
				return 0;
			
			var product = StoreController.products.WithID(productId);

			if (product == null || product.metadata == null)
				return 0;

			return (float)Math.Round(product.metadata.localizedPrice,2);
		}

		/// <summary>
		/// Returns an empty string when the store or product is unavailable, as GetPriceAsString
		/// does.
		/// </summary>
		public string GetCurrencyCodeAsString(string productId)
		{
			if (StoreController == null)
				return string.Empty;

			if (StoreController.products == null)
				return string.Empty;
			
			var product = StoreController.products.WithID(productId);

			if (product == null || product.metadata == null)
				return string.Empty;

			return product.metadata.isoCurrencyCode;
		}
	}

	/// <summary>
	/// Handed to OnPurchaseCompleted or PurchaseHelper. ProductId carries the BundleId from the
	/// validation result.
	/// </summary>
	public class SuccessPurchaseData
	{
		public PackItemData PackItemData;
		public string TransactionId;
		public float Price;
		public string ProductId;
		public string InAppCurrencyIsoCode;
	}
}

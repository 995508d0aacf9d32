/*
 * The in-app purchase manager over Unity IAP. StartStore registers every product of the item data
 * (pearl and essence packs, cash decorations) and opens the store; a purchase the store completes
 * is handed to the server, whose reply credits the player. The billing service here never
 * completes one, so every purchase ends in OnPurchaseFailed.
 */
using System.Collections.Generic;
using lib.locale;
using SimpleJSON;
using UnityEngine.Purchasing;

public class IAP : IStoreListener
{
	public delegate void StoreOpenHandler();

	/// <summary>
	/// Raised when the store has opened.
	/// </summary>
	public event StoreOpenHandler StoreOpenEvent;

	private static IAP _obj;

	private IStoreController _storeController;
	private readonly Dictionary<string, JSONNode> _productJson = new Dictionary<string, JSONNode>();
	private readonly Dictionary<string, string> _pendingProductTypes = new Dictionary<string, string>();

	public static IAP Obj
	{
		get
		{
			if (_obj == null)
			{
				_obj = new IAP();
			}
			return _obj;
		}
	}

	public bool StoreOpen { get; private set; }

	/// <summary>
	/// Shown to the player when the store cannot be used.
	/// </summary>
	public string LastIapErrorMessage { get; private set; }

	public bool IsInitialized()
	{
		return _storeController != null;
	}

	/// <summary>
	/// inItems holds product objects, or arrays of them at any depth. A product has an id and is a
	/// pearl or essence pack or a cash decoration (one with UsdEstimate).
	/// </summary>
	public void StartStore(JSONArray inItems)
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		AddProducts(builder, inItems);
		UnityPurchasing.Initialize(this, builder);
	}

	private void AddProducts(ConfigurationBuilder inBuilder, JSONNode inNode)
	{
		if (inNode is JSONArray)
		{
			foreach (JSONNode child in inNode.Children)
			{
				AddProducts(inBuilder, child);
			}
			return;
		}

		string type = inNode["type"].Value;
		bool isProduct = type == ListItemDataPremiumClass.IAP_PEARLS || type == ListItemDataPremiumClass.IAP_ESSENCE || inNode.ContainsKey("UsdEstimate");
		string id = inNode["id"].Value;
		if (isProduct && !string.IsNullOrEmpty(id) && !_productJson.ContainsKey(id))
		{
			_productJson.Add(id, inNode);
			inBuilder.AddProduct(id, ProductType.Consumable);
		}
	}

	public void OnInitialized(IStoreController inController, IExtensionProvider inExtensions)
	{
		_storeController = inController;
		StoreOpen = true;
		LastIapErrorMessage = null;
		if (StoreOpenEvent != null)
		{
			StoreOpenEvent();
		}
	}

	public void OnInitializeFailed(InitializationFailureReason inError)
	{
		LastIapErrorMessage = Loc.T("In App Purchase data not available. Please try again in a few minutes.", "IDS_IAP_DATA_NOT_AVAILABLE_MESSAGE") + " (" + inError + ")";
	}

	/// <summary>
	/// The store's product and its item data, or nulls when the store does not know the id.
	/// </summary>
	public Product GetStoreProduct(string inId, out JSONNode outJson)
	{
		_productJson.TryGetValue(inId, out outJson);
		return _storeController != null ? _storeController.products.WithID(inId) : null;
	}

	public void BuyProduct(string inId, string inProductType)
	{
		Product product = _storeController != null ? _storeController.products.WithID(inId) : null;
		if (product == null || !product.availableToPurchase)
		{
			PurchaseFailed(Loc.T("In App Purchase data not available. Please try again in a few minutes.", "IDS_IAP_DATA_NOT_AVAILABLE_MESSAGE"));
			return;
		}
		_pendingProductTypes[inId] = inProductType;
		AlertManager.ShowWaitingForServerAlert(null, null, 60f);
		_storeController.InitiatePurchase(product);
	}

	/// <summary>
	/// The purchase stays pending in the store until the server has credited it.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs inArgs)
	{
		Product product = inArgs.purchasedProduct;
		string productType;
		if (!_pendingProductTypes.TryGetValue(product.definition.id, out productType))
		{
			JSONNode json;
			_productJson.TryGetValue(product.definition.id, out json);
			productType = json != null && json.ContainsKey("type") ? json["type"].Value : ListItemDataPremiumClass.IAP_DECO;
		}
		_pendingProductTypes.Remove(product.definition.id);

		QueuedServerMessageClass msg = GameClass.Obj.ServerPhp.ValidateReceipt(product.definition.id, productType, product.receipt);
		msg.ServerResponseForQueuedMessage += delegate(object inSender, ServerResponseEventArgs inEvent)
		{
			ReceiptValidated(product, inEvent.data);
		};
		return PurchaseProcessingResult.Pending;
	}

	private void ReceiptValidated(Product inProduct, URLVariables inData)
	{
		_storeController.ConfirmPendingPurchase(inProduct);
		AlertManager.HideWaitingForServerAlert();
		if (inData.getSingleValue("result") != "ok")
		{
			PurchaseFailed(Loc.T("Your purchase could not be verified.", "IDS_IAP_VERIFICATION_FAILED"));
			return;
		}

		GameDataClass gameData = GameClass.Obj.GameData;
		inData.tryGetSingleIntValue("pc", val => gameData.PremiumCurrency = val);
		inData.tryGetSingleIntValue("ec", val => gameData.EssenceCurrency = val);
		GameClass.Obj.FlagPayingPlayer = true;
		gameData.StorePurchaseSuccessful();

		InAppPurchaseStore.FirePurchaseSuccess(inData);
	}

	public void OnPurchaseFailed(Product inProduct, PurchaseFailureReason inReason)
	{
		if (inProduct != null)
		{
			_pendingProductTypes.Remove(inProduct.definition.id);
		}
		AlertManager.HideWaitingForServerAlert();
		if (inReason != PurchaseFailureReason.UserCancelled)
		{
			PurchaseFailed(Loc.T("The purchase could not be completed. Please try again later.", "IDS_IAP_PURCHASE_FAILED") + " (" + inReason + ")");
		}
	}

	private void PurchaseFailed(string inMessage)
	{
		LastIapErrorMessage = inMessage;
		AlertManager.ShowAlertOk(inMessage, Loc.T("In App Purchase not available", "IDS_IAP_UNAVAILABLE_TITLE"), AlertClass.Type.ALERT_ERROR);
	}
}

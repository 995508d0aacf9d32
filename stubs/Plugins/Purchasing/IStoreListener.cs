// Stands in for Unity IAP (the UnityEngine.Purchasing billing service), which answers unpaid: what the game implements to hear from the store.
namespace UnityEngine.Purchasing
{
	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason inError);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs inArgs);
		void OnPurchaseFailed(Product inProduct, PurchaseFailureReason inReason);
		void OnInitialized(IStoreController inController, IExtensionProvider inExtensions);
	}
}

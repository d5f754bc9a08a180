// Stand-in for the Plugin.InAppBilling package: the store's types as the app uses them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
	public interface IInAppBilling
	{
		Task<bool> ConnectAsync(bool enablePendingPurchases = true);
		Task DisconnectAsync();
		Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
		Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
		Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
	}

	public interface IInAppBillingVerifyPurchase
	{
	}

	/// <summary>
	/// Only Subscription here, whereas the package's ItemType also has InAppPurchase.
	/// </summary>
	public enum ItemType
	{
		Subscription,
	}

	public enum PurchaseState
	{
		Purchased,
		PaymentPending,
	}

	public enum PurchaseError
	{
		GeneralError,
		AppStoreUnavailable,
		BillingUnavailable,
		PaymentInvalid,
		PaymentNotAllowed,
		UserCancelled,
	}

	public class InAppBillingProduct
	{
		public string ProductId { get; set; }
		public string Name { get; set; }
		public string LocalizedPrice { get; set; }
		public string CurrencyCode { get; set; }
	}

	public class InAppBillingPurchase
	{
		public string Id { get; set; }
		public string ProductId { get; set; }
		public string PurchaseToken { get; set; }
		public PurchaseState State { get; set; }
		public DateTime TransactionDateUtc { get; set; }
	}

	public class InAppBillingPurchaseException : Exception
	{
		public InAppBillingPurchaseException(PurchaseError error, string message) : base(message) => PurchaseError = error;

		public PurchaseError PurchaseError { get; }
	}
}

// Stand-in for the Plugin.InAppBilling package: the store. Products come from the catalogue below; a purchase answers unpaid;
// purchases are kept in a file in the device folder and only a test's own calls add one: RecordPaidPurchase a paid one (or the
// payment of a pending one clears), RecordPendingPurchase one whose payment is pending.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Plugin.InAppBilling
{
	public static class CrossInAppBilling
	{
		public static IInAppBilling Current { get; } = new InAppBillingImplementation();
	}

	public class InAppBillingImplementation : IInAppBilling
	{
		// The store's catalogue: subscriptions named as Google Play names them, "title (app name)".
		static readonly (string ProductId, string Name, string CurrencyCode, string LocalizedPrice)[] Catalogue =
		{
			("orbiter.premium.1month", "Premium 1 Month (OrbiterApp)", "USD", "$9.99"),
			("orbiter.premium.6months", "Premium 6 Months (OrbiterApp)", "USD", "$44.99"),
			("orbiter.premium.12months", "Premium 12 Months (OrbiterApp)", "USD", "$71.99"),
		};

		static string PurchasesFile => Path.Combine(FileSystem.AppDataDirectory, "store-purchases.json");

		static List<InAppBillingPurchase> ReadPurchases() => File.Exists(PurchasesFile)
			? JsonSerializer.Deserialize<List<InAppBillingPurchase>>(File.ReadAllText(PurchasesFile))
			: new List<InAppBillingPurchase>();

		// Driver: the store records a paid purchase of productId, as when its payment clears; a pending one of it becomes paid.
		public static InAppBillingPurchase RecordPaidPurchase(string productId) => Record(productId, PurchaseState.Purchased);

		// Driver: the store records a purchase of productId whose payment is pending.
		public static InAppBillingPurchase RecordPendingPurchase(string productId) => Record(productId, PurchaseState.PaymentPending);

		static InAppBillingPurchase Record(string productId, PurchaseState state)
		{
			var purchases = ReadPurchases();
			var pending = purchases.LastOrDefault(p => p.ProductId == productId && p.State == PurchaseState.PaymentPending);
			if (pending != null && state == PurchaseState.Purchased)
			{
				pending.State = state;
				File.WriteAllText(PurchasesFile, JsonSerializer.Serialize(purchases));
				return pending;
			}
			var purchase = new InAppBillingPurchase
			{
				Id = $"GPA.{RandomNumberGenerator.GetInt32(10000):D4}-{RandomNumberGenerator.GetInt32(10000):D4}-{RandomNumberGenerator.GetInt32(10000):D4}-{RandomNumberGenerator.GetInt32(100000):D5}",
				ProductId = productId,
				PurchaseToken = Convert.ToHexString(RandomNumberGenerator.GetBytes(32)).ToLowerInvariant(),
				State = state,
				TransactionDateUtc = DateTime.UtcNow,
			};
			purchases.Add(purchase);
			File.WriteAllText(PurchasesFile, JsonSerializer.Serialize(purchases));
			return purchase;
		}

		public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

		public Task DisconnectAsync() => Task.CompletedTask;

		public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
			Task.FromResult<IEnumerable<InAppBillingProduct>>(productIds
				.SelectMany(id => Catalogue.Where(p => p.ProductId == id))
				.Select(p => new InAppBillingProduct { ProductId = p.ProductId, Name = p.Name, CurrencyCode = p.CurrencyCode, LocalizedPrice = p.LocalizedPrice })
				.ToList());

		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null) =>
			Task.FromResult<IEnumerable<InAppBillingPurchase>>(ReadPurchases());

		// A product already paid (or pending) answers with that purchase; any other purchase is not paid.
		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
		{
			if(!Catalogue.Any(p => p.ProductId == productId))
				throw new InAppBillingPurchaseException(PurchaseError.GeneralError, $"The store has no product '{productId}'.");
			var paid = ReadPurchases().LastOrDefault(p => p.ProductId == productId);
			if(paid == null)
				throw new InAppBillingPurchaseException(PurchaseError.PaymentInvalid, "The payment was declined: the store took no payment for this purchase.");
			return Task.FromResult(paid);
		}

		public Task<bool> AcknowledgePurchaseAsync(string purchaseToken) =>
			Task.FromResult(ReadPurchases().Any(p => p.PurchaseToken == purchaseToken));
	}
}

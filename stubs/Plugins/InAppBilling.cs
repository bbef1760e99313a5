// Stand-in for Plugin.InAppBilling: the store lists products with a price, but billing answers unpaid; only a test's own call (AddPurchase) may add a purchase.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Plugin.InAppBilling.Abstractions;

namespace Plugin.InAppBilling.Abstractions
{
	public enum ItemType
	{
		InAppPurchase, Subscription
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
	}

	public interface IInAppBillingVerifyPurchase
	{
	}

	public interface IInAppBilling
	{
		Task<bool> ConnectAsync(ItemType itemType);
		Task DisconnectAsync();

		Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);

		Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase);
		Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase);
	}
}

namespace Plugin.InAppBilling
{
	public static class CrossInAppBilling
	{
		public static IInAppBilling Current { get; } = new InAppBillingImplementation();
	}

	public class InAppBillingImplementation : IInAppBilling
	{
		public const string DefaultPrice = "1.99";
		public const string DefaultCurrency = "USD";
		static readonly List<(ItemType Type, InAppBillingPurchase Purchase)> purchases = new List<(ItemType, InAppBillingPurchase)>();
		static int lastOrder;

		// The store listing, by product id; a product that is not listed sells at the default price.
		public static Dictionary<string, InAppBillingProduct> Products { get; } = new Dictionary<string, InAppBillingProduct>();
		public Task<bool> ConnectAsync(ItemType itemType) => Task.FromResult(true);
		public Task DisconnectAsync() => Task.CompletedTask;

		public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
		{
			lock (Products)
			{
				IEnumerable<InAppBillingProduct> found = productIds
					.Select(id => Products.TryGetValue(id, out InAppBillingProduct listed)
						? listed
						: new InAppBillingProduct { ProductId = id, Name = id, LocalizedPrice = DefaultPrice, CurrencyCode = DefaultCurrency })
					.ToList();
				return Task.FromResult(found);
			}
		}

		public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase)
		{
			lock (purchases)
			{
				IEnumerable<InAppBillingPurchase> owned = purchases.Where(p => p.Type == itemType).Select(p => p.Purchase).ToList();
				return Task.FromResult(owned);
			}
		}

		public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload, IInAppBillingVerifyPurchase verifyPurchase)
		{
			ConsoleHost.Print($"billing: purchase of {productId} not paid");
			return Task.FromResult<InAppBillingPurchase>(null);
		}

		// No purchase flow is ever pending, so there is no result to hand on.
		public static void HandleActivityResult(int requestCode, Result resultCode, Android.Content.Intent data)
		{
		}

		// For tests: the store now holds an owned purchase of productId.
		public static InAppBillingPurchase AddPurchase(ItemType type, string productId)
		{
			var purchase = new InAppBillingPurchase
			{
				Id = "GPA." + Interlocked.Increment(ref lastOrder).ToString("D4"),
				ProductId = productId,
				PurchaseToken = Guid.NewGuid().ToString("N"),
			};
			lock (purchases)
			{
				purchases.Add((type, purchase));
			}
			return purchase;
		}

		// For tests: no purchases held.
		public static void Reset()
		{
			lock (purchases)
			{
				purchases.Clear();
			}
		}
	}
}

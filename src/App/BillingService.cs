/*
 * Wraps the in-app billing plugin to read a product's formatted price, check owned subscriptions
 * against the app's backend, and buy a product. Each method takes the shared
 * CrossInAppBilling.Current instance, connects, does its work, and disconnects in a finally block,
 * so the connection is released whether the method returns or throws. Store purchases are passed
 * to ApiClient.SendKeyedAsync with the current session before they count as valid. Failures
 * surface as exceptions carrying messages from StringResources, except in IsProductPurchasedAsync,
 * which turns errors raised while checking into false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;

namespace App
{
    internal sealed class BillingService
    {
        public static string LastProductId;

        /// <summary>
        /// Only the first product returned is used; an empty, non-null result makes First throw
        /// InvalidOperationException. The result is the localized price, a resource string and the
        /// currency code joined in that order.
        /// </summary>
        public static async Task<string> GetProductPriceAsync(string productId)
        {
            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                // If connecting fails, the exception still passes through finally, so
                // DisconnectAsync runs even when no connection was made.
                bool connected = await billing.ConnectAsync(ItemType.Subscription);
                if (!connected)
                {
                    throw new Exception(StringResources.ReadString(5590));
                }

                var products = await billing.GetProductInfoAsync(ItemType.Subscription, new[] { productId });
                if (products == null)
                {
                    throw new Exception(StringResources.ReadString(12062));
                }

                InAppBillingProduct product = products.First();
                return PriceFormatter.Concat(product.LocalizedPrice, StringResources.ReadString(12115), product.CurrencyCode);
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Returns true only when some owned subscription has a matching ProductId and every owned
        /// purchase, checked in order, is accepted by the backend. For example, with purchases A
        /// (matching) then B (rejected), the loop returns false at B.
        /// </summary>
        public static async Task<bool> IsProductPurchasedAsync(string productId)
        {
            IInAppBilling billing = CrossInAppBilling.Current;
            bool purchased = false;
            try
            {
                try
                {
                    bool connected = await billing.ConnectAsync(ItemType.Subscription);
                    if (!connected)
                    {
                        throw new Exception(StringResources.ReadString(5590));
                    }

                    var purchases = await billing.GetPurchasesAsync(ItemType.Subscription, null);
                    if (purchases == null || purchases.Count() == 0)
                    {
                        return false;
                    }

                    foreach (InAppBillingPurchase purchase in purchases)
                    {
                        // An exception thrown here is caught by the inner catch and becomes a
                        // false result rather than propagating.
                        if (string.IsNullOrEmpty(purchase.Id))
                        {
                            throw new Exception(StringResources.ReadString(12118));
                        }

                        ApiResponse response = await ApiClient.SendKeyedAsync(PageLoader.CurrentSession, purchase.Id, purchase.PurchaseToken, purchase.ProductId);
                        if (!response.Success)
                        {
                            return false;
                        }

                        if (StringEqualityOperator.AreEqual(purchase.ProductId, productId))
                        {
                            purchased = true;
                        }
                    }

                    return purchased;
                }
                catch
                {
                    return false;
                }
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }

        /// <summary>
        /// Connects and buys with the in-app item type, not the subscription type used above, and
        /// passes the session id as the purchase payload.
        /// </summary>
        public static async Task<bool> PurchaseProductAsync(string productId)
        {
            IInAppBilling billing = CrossInAppBilling.Current;
            try
            {
                bool connected = await billing.ConnectAsync(ItemType.InAppPurchase);
                if (!connected)
                {
                    throw new Exception(StringResources.ReadString(5590));
                }

                InAppBillingPurchase purchase = await billing.PurchaseAsync(productId, ItemType.InAppPurchase, PageLoader.CurrentSession.Id.ToString(), null);
                // When no purchase object comes back, the owned items are searched instead. Single
                // throws if zero or several of them match productId, and that exception propagates
                // to the caller.
                if (purchase == null)
                {
                    var purchases = await billing.GetPurchasesAsync(ItemType.InAppPurchase, null);
                    if (purchases == null || purchases.Count() == 0)
                    {
                        throw new Exception(StringResources.ReadString(12163));
                    }

                    purchase = purchases.Single(p => StringEqualityOperator.AreEqual(p.ProductId, productId));
                }

                if (string.IsNullOrEmpty(purchase.Id))
                {
                    throw new Exception(StringResources.ReadString(12118));
                }

                if (string.IsNullOrEmpty(purchase.PurchaseToken))
                {
                    throw new Exception(StringResources.ReadString(12232));
                }

                // Sends the requested productId rather than the purchase's own ProductId.
                ApiResponse response = await ApiClient.SendKeyedAsync(PageLoader.CurrentSession, purchase.Id, purchase.PurchaseToken, productId);
                return response.Success;
            }
            finally
            {
                await billing.DisconnectAsync();
            }
        }
    }
}

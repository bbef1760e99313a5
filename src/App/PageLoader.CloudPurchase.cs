/*
 * Runs a single-product purchase flow through BillingService. After a delay and an opening
 * message, it checks whether the product is already owned. If not, it shows the price, asks the
 * user and attempts the purchase. Each outcome starts either PauseAsync or ClearAsync on the same
 * client without awaiting it. Any exception is reported before ClearAsync is started.
 */
using System;
using System.Threading.Tasks;

namespace App
{
    internal static partial class PageLoader
    {
        internal static async Task CheckPurchaseAsync(IPageLoader client)
        {
            try
            {
                await Task.Delay(EmbeddedData.ReadInt32(4236));
                await client.ShowMessage(StringResources.ReadString(7993), StringResources.ReadString(8036), StringResources.ReadString(4329), null, NullString.Value);
                client.ShowBusy();

                // The string read at 8184 identifies the product for the ownership check, the
                // price lookup and the purchase, so an owned product skips the price prompt
                // entirely.
                if (await BillingService.IsProductPurchasedAsync(StringResources.ReadString(8184)))
                {
                    client.ShowMessage(StringResources.ReadString(8199));
                    client.HideBusy();
                    var task = PageLoader.PauseAsync(client);
                    return;
                }

                var result1 = await BillingService.GetProductPriceAsync(StringResources.ReadString(8184));
                client.HideBusy();
                var message = PriceFormatter.Concat(StringResources.ReadString(8230), result1, StringResources.ReadString(8251));
                var result2 = await client.ShowMessage(StringResources.ReadString(8254), StringResources.ReadString(8303), message, StringResources.ReadString(8398), "");

                // The reply is compared with the string passed as ShowMessage's fourth argument,
                // and a match ends the flow with ClearAsync instead of purchasing.
                if (StringEqualityOperator.AreEqual(result2, StringResources.ReadString(8398)))
                {
                    var task = PageLoader.ClearAsync(client);
                    return;
                }

                // A false result shows the failure message and starts ClearAsync.
                if (await BillingService.PurchaseProductAsync(StringResources.ReadString(8184)))
                {
                    client.ShowMessage(StringResources.ReadString(8199));
                    var task = PageLoader.PauseAsync(client);
                }
                else
                {
                    client.ShowMessage(StringResources.ReadString(8407));
                    var task = PageLoader.ClearAsync(client);
                }
            }
            catch (Exception exception)
            {
                await PageLoader.ReportErrorAsync(client, exception);
                var task = PageLoader.ClearAsync(client);
            }
        }
    }
}

/*
 * Opens an item for the current session by one of several paths. Free items are selected directly,
 * zero-price items are unlocked and then selected, and items already bought through billing are
 * selected with a stored mode. Items within the session's credits are unlocked after a confirm
 * dialog, and the rest go through a store purchase. Every path that selects an item then calls
 * AskForValueAsync and reloads the page, in that order.
 */
using System;
using System.Threading.Tasks;
using EvtaVo;

namespace App
{
    internal static partial class PageLoader
    {
        internal static async Task OpenItemAsync(MainActivity client, SyncParameters requestData)
        {
            // Reopening the item that is already selected returns before the busy indicator is
            // shown.
            if (requestData.Id == CurrentSession.SelectedId)
            {
                return;
            }

            try
            {
                // Each return below still passes through the finally block, so HideBusy runs on
                // every exit.
                client.ShowBusy();

                if (requestData.IsFree)
                {
                    await ApiClient.SelectItemAsync(CurrentSession, requestData.Id, requestData.Mode);
                    await AskForValueAsync(client);
                    await client.LoadPage();
                    return;
                }

                // A zero price is checked only after IsFree, so a free item skips
                // UnlockItemAsync.
                if (requestData.Price == 0)
                {
                    await ApiClient.UnlockItemAsync(CurrentSession, requestData.Id);
                    await ApiClient.SelectItemAsync(CurrentSession, requestData.Id, requestData.Mode);
                    await AskForValueAsync(client);
                    await client.LoadPage();
                    return;
                }

                if (await BillingService.IsProductPurchasedAsync(requestData.ProductId))
                {
                    client.ShowMessage(StringResources.ReadString(10764));
                    // This branch and the two later ones take the mode from EmbeddedData instead
                    // of requestData.Mode.
                    await ApiClient.SelectItemAsync(CurrentSession, requestData.Id, EmbeddedData.ReadInt32(5004));
                    await AskForValueAsync(client);
                    await client.LoadPage();
                    return;
                }

                // A price equal to the credits takes this branch; for example, 50 credits and a
                // price of 50.
                if (CurrentSession.Credits >= requestData.Price)
                {
                    string answer = await client.ShowMessage(
                        StringResources.ReadString(10795),
                        string.Format(StringResources.ReadString(10822), requestData.Title, requestData.Price),
                        StringResources.ReadString(10865),
                        StringResources.ReadString(6248),
                        "");
                    // The dialog result is compared with the confirm button's own label, so any
                    // other answer just returns.
                    if (answer == StringResources.ReadString(10865))
                    {
                        await ApiClient.UnlockItemAsync(CurrentSession, requestData.Id);
                        await ApiClient.SelectItemAsync(CurrentSession, requestData.Id, EmbeddedData.ReadInt32(5048));
                        await AskForValueAsync(client);
                        await client.LoadPage();
                    }
                    return;
                }

                string text = await BillingService.GetProductPriceAsync(requestData.ProductId);
                string choice = await client.ShowMessage(
                    StringResources.ReadString(10795),
                    string.Format(StringResources.ReadString(10878), requestData.Title, text, requestData.Price),
                    text,
                    StringResources.ReadString(6248),
                    "");
                // The store price text is also the confirm button label, and the && means a
                // purchase starts only after that button is chosen.
                if (choice == text && await BillingService.PurchaseProductAsync(requestData.ProductId))
                {
                    await ApiClient.SelectItemAsync(CurrentSession, requestData.Id, EmbeddedData.ReadInt32(5100));
                    await AskForValueAsync(client);
                    await client.LoadPage();
                }
            }
            catch (Exception ex)
            {
                // The report task is discarded, so the busy indicator is hidden without waiting
                // for it.
                _ = ReportErrorAsync(client, ex);
            }
            finally
            {
                client.HideBusy();
            }
        }
    }
}

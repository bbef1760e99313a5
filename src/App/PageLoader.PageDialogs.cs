/*
 * Runs a paged message-dialog flow and its retry and finish handlers. HandleRetry advances the
 * shared RetryCount and, at stored thresholds, either starts device code entry or clears cache
 * files and shows a message; otherwise it resets the count, plays a sound and opens a page without
 * waiting. HandleFinishedAsync saves the session if needed, then offers a purchase check or loads
 * a page. LoadPageAsync shows one page and moves to another by calling itself without awaiting.
 */
using System;
using System.Threading.Tasks;

namespace App {
	internal static partial class PageLoader {
		internal static async void HandleRetry(IPageLoader loader, object sender, EventArgs e) {
			// RetryCount is static, so increments persist across calls until a branch below resets
			// it.
			RetryCount++;
			if (RetryCount == EmbeddedData.ReadInt32(5276)) {
				RetryCount = EmbeddedData.ReadInt32(5280);
				EnterDeviceCode(loader);
				return;
			}

			if (RetryCount == EmbeddedData.ReadInt32(5284)) {
				RetryCount = EmbeddedData.ReadInt32(5288);
				ClearCacheFiles(loader);
				await loader.ShowMessage(
					StringResources.ReadString(11441),
					StringResources.ReadString(11452),
					StringResources.ReadString(4329),
					"",
					"");
				return;
			}

			// Neither threshold matched, so the counter is reset before the sound and page open.
			RetryCount = EmbeddedData.ReadInt32(5300);
			await SoundPlayer.PlayAsync(
				StringResources.ReadString(5813),
				EmbeddedData.ReadInt32(5304) != 0,
				EmbeddedData.ReadSingle(5308));
			// The page is opened without awaiting, so the retry handler does not wait for it.
			_ = loader.OpenPageAsync(
				(PageMode)EmbeddedData.ReadInt32(5320),
				EmbeddedData.ReadInt32(5324) != 0);
		}

		internal static async void HandleFinishedAsync(IPageLoader loader, object sender, EventArgs e) {
			try {
				if (PageHelpers.NeedsSave(CurrentSession)) {
					await PageHelpers.SaveAsync(CurrentSession);
				}

				if (PageHelpers.IsFinished) {
					string answer = await loader.ShowMessage(
						StringResources.ReadString(11481),
						StringResources.ReadString(11490),
						StringResources.ReadString(11684),
						StringResources.ReadString(11695),
						null);
					// Only the first custom button starts the purchase check, which is not
					// awaited.
					if (answer == StringResources.ReadString(11684)) {
						CheckPurchaseAsync(loader);
					}
				}
				else {
					_ = LoadPageAsync(loader, EmbeddedData.ReadInt32(5368));
				}
			}
			catch (Exception exception) {
				await ReportErrorAsync(loader, exception);
			}
		}

		internal static async Task LoadPageAsync(IPageLoader loader, int pageIndex) {
			try {
				// Indices below the stored minimum end the chain with no dialog.
				if (pageIndex < EmbeddedData.ReadInt32(5408)) {
					return;
				}

				if (PageHelpers.NeedsSave(CurrentSession)) {
					await PageHelpers.SaveAsync(CurrentSession);
				}

				string previousButton = pageIndex > EmbeddedData.ReadInt32(5420)
					? StringResources.ReadString(11706)
					: "";
				// For example, with FreePageCount 3 and ShowUpgrade true, page 3 still offers
				// next, which leads to the upgrade prompt on page 4.
				string nextButton = (pageIndex >= PageHelpers.FreePageCount
				                     && (pageIndex != PageHelpers.FreePageCount || !PageHelpers.ShowUpgrade))
					? ""
					: StringResources.ReadString(11725);

				// Pages past the free count show the upgrade prompt instead of content; the
				// previous button steps back one page.
				if (pageIndex > PageHelpers.FreePageCount && PageHelpers.ShowUpgrade) {
					string upgradeAnswer = await loader.ShowMessage(
						StringResources.ReadString(11744),
						PriceFormatter.Concat(
							StringResources.ReadString(11767),
							PageHelpers.PriceText,
							StringResources.ReadString(11854)),
						StringResources.ReadString(11695),
						previousButton,
						NullString.Value);
					if (StringEqualityOperator.AreEqual(upgradeAnswer, StringResources.ReadString(11706))) {
						_ = LoadPageAsync(loader, pageIndex - EmbeddedData.ReadInt32(5432));
					}

					return;
				}

				string pageText = PageHelpers.PageTexts[pageIndex - EmbeddedData.ReadInt32(5436)];
				string answer = await loader.ShowMessage(
					StringResources.ReadString(11481),
					pageText,
					StringResources.ReadString(11695),
					nextButton,
					"");
				if (answer == StringResources.ReadString(11725)) {
					// The next page is a new call, not awaited, so this call ends while it runs.
					_ = LoadPageAsync(loader, pageIndex + EmbeddedData.ReadInt32(5448));
				}
			}
			catch (Exception exception) {
				await ReportErrorAsync(loader, exception);
			}
		}
	}
}

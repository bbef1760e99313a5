using System;

namespace App
{
	internal static partial class PageLoader
	{
		/// <summary>
		/// async void, so exceptions after the first await are not observed by the caller. This
		/// handler has no try/catch, so a failing save or message escapes.
		/// </summary>
		public static async void EnterValue(IPageLoader client)
		{
			string input = await client.ShowPasswordDialog(StringResources.ReadString(9177), StringResources.ReadString(9200));
			// Empty or cancelled input ends the action silently: nothing is stored or sent and no
			// message is shown.
			if (string.IsNullOrEmpty(input))
			{
				return;
			}
			PageLoader.CurrentSession.Value = input;
			// The session is persisted before the confirmation, so the message appears only after
			// a successful save.
			await PageLoader.CurrentSession.SaveAsync();
			await client.ShowMessage(StringResources.ReadString(9440), StringResources.ReadString(9465), StringResources.ReadString(4329), "", "");
		}

		public static async void EnterDeviceCode(IPageLoader client)
		{
			string input = await client.ShowPasswordDialog(StringResources.ReadString(9520), StringResources.ReadString(9541));
			if (string.IsNullOrEmpty(input))
			{
				return;
			}
			try
			{
				ApiResponse response = await ApiClient.RegisterDeviceAsync(PageLoader.CurrentSession, input);
				await client.ShowMessage(StringResources.ReadString(9520), response.GetValue<string>(StringResources.ReadString(6770)), StringResources.ReadString(4329), "", "");
			}
			catch (ResponseException responseException)
			{
				// Only this one error code gets its own message; every other service failure goes
				// through the generic error report.
				if ((int)responseException.ErrorCode == EmbeddedData.ReadInt32(4736))
				{
					await client.ShowMessage(StringResources.ReadString(9574), StringResources.ReadString(9599), StringResources.ReadString(4329), "", "");
				}
				else
				{
					// The error report is not awaited; the handler returns without waiting for it
					// to finish.
					_ = PageLoader.ReportErrorAsync(client, responseException);
				}
			}
			catch (Exception exception)
			{
				_ = PageLoader.ReportErrorAsync(client, exception);
			}
		}

		public static async void EnterNamedMessage(IPageLoader client)
		{
			string input = await client.ShowPasswordDialog(StringResources.ReadString(7097), StringResources.ReadString(9664));
			if (string.IsNullOrEmpty(input))
			{
				return;
			}
			try
			{
				await ApiClient.SendNamedAsync(PageLoader.CurrentSession, input);
				await client.ShowMessage(StringResources.ReadString(7097), StringResources.ReadString(9701), StringResources.ReadString(4329), "", "");
			}
			catch (Exception exception)
			{
				_ = PageLoader.ReportErrorAsync(client, exception);
			}
		}
	}
}

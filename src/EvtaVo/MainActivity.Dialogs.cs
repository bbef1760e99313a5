/*
 * Shows modal prompts and fades the header for the activity. Each dialog method builds an
 * AlertDialog, shows it on the UI thread and awaits a TaskCompletionSource that a button or editor
 * callback completes. The fade methods animate headerLayout alpha, using 0.01 as a marker for a
 * header that has started fading in.
 */
using Android.App;
using Android.Hardware;
using Android.Views;
using Android.Widget;
using App;
using System;
using System.Threading.Tasks;

namespace EvtaVo
{
	public partial class MainActivity : Activity, IPageLoader, IActivityEvents, ISensorEventListener
	{
		public async Task<string> ShowPasswordDialog(string title, string message)
		{
			// The awaiting caller resumes only when one of the callbacks below sets this result.
			var tcs = new TaskCompletionSource<string>();

			var passwordBox = new EditText(this);
			passwordBox.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationPassword;
			passwordBox.ImeOptions = Android.Views.InputMethods.ImeAction.Done;

			var builder = new AlertDialog.Builder(this)
					.SetTitle(title);

			if (!string.IsNullOrEmpty(message))
			{
				builder.SetMessage(message);
			}

			var dlg = builder
					.SetView(passwordBox)
					.SetPositiveButton("Ok", (s, e) =>
					{
						tcs.SetResult(passwordBox.Text);
					})
					.SetNegativeButton("Forgot Password", (s, e) =>
					{
						// Null, not an empty string, tells callers that "Forgot Password" was
						// chosen rather than a blank entry.
						tcs.SetResult(null);
					})
					.SetCancelable(false)
					.Create();

			dlg.Window.SetSoftInputMode(Android.Views.SoftInput.StateAlwaysVisible);
			passwordBox.EditorAction += (s, e) =>
			{
				tcs.SetResult(passwordBox.Text);
				dlg.Dismiss();
			};

			this.RunOnUiThread(() => dlg.Show());
			// Both actions queue on the UI thread in order, so focus is requested after the dialog
			// is shown.
			this.RunOnUiThread(() => passwordBox.RequestFocus());

			return await tcs.Task;
		}

		/// <summary>
		/// Returns the label of the pressed button, for example "Retry" if the neutral button is
		/// labelled "Retry"; an empty label leaves that button out.
		/// </summary>
		public async Task<string> ShowMessage(string title, string message, string okButton, string neutralButton, string cancelButton)
		{
			var tcs = new TaskCompletionSource<string>();

			var builder = new AlertDialog.Builder(this)
					.SetTitle(title);

			if (!string.IsNullOrEmpty(message))
			{
				builder.SetMessage(message);
			}
			if (!string.IsNullOrEmpty(okButton))
			{
				builder.SetPositiveButton(okButton, (s, e) =>
				{
					tcs.SetResult(okButton);
				});
			}
			if (!string.IsNullOrEmpty(neutralButton))
			{
				builder.SetNeutralButton(neutralButton, (s, e) =>
				{
					tcs.SetResult(neutralButton);
				});
			}
			if (!string.IsNullOrEmpty(cancelButton))
			{
				builder.SetNegativeButton(cancelButton, (s, e) =>
				{
					tcs.SetResult(cancelButton);
				});
			}

			// The dialog cannot be dismissed without a button, so only a button press ends the
			// await.
			builder.SetCancelable(false);

			this.RunOnUiThread(() => builder.Show());

			return await tcs.Task;
		}

		public async Task FadeInAsync()
		{
			// Starting at 0.01 rather than 0 lets FadeOutAsync tell that the header has been
			// shown.
			headerLayout.Alpha = 0.01F;
			headerLayout.Animate()
				.Alpha(1)
				.SetDuration(300);
			// Returns after 50 ms while the 300 ms fade keeps running.
			await Task.Delay(50);
		}

		public async Task FadeOutAsync()
		{
			// Alpha of 0.01 or less means no fade-in happened, so there is nothing to fade out.
			if (headerLayout.Alpha > 0.01F)
			{
				headerLayout.Alpha = 1;
				headerLayout.Animate()
					.Alpha(0)
					.SetDuration(300);
				await Task.Delay(50);
			}
		}

		async void ObdefenButtonPressed(object sender, EventArgs e)
		{
			suggestionPanel.Visibility = ViewStates.Invisible;
			await Task.Delay(100);
			HideKeyboard();

			if (!string.IsNullOrEmpty(queryInput.Text))
			{
				// The save is not awaited, so the handler finishes without waiting for it.
				_ = PageLoader.SavePlayerNameAsync(this, queryInput.Text, isPro: true);
			}
		}
	}
}

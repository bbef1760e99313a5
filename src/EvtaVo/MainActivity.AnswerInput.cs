using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Hardware;
using Android.Views;
using App;

namespace EvtaVo
{
	/// <summary>
	/// Puzzle activity.
	/// 
	/// Shows the puzzle and manages puzzle interactions.
	/// </summary>
	public partial class MainActivity : Activity, IPageLoader, IActivityEvents, ISensorEventListener
	{
		/// <summary>
		/// Switches to the answer view, prepares the fade animation and waits for the page loader
		/// before focusing the answer input.
		/// </summary>
		/// <returns>
		/// Task.
		/// </returns>
		private async Task ClearTextAsync()
		{
			// Visibility states, the animator setup and the delays all come from EmbeddedData at
			// fixed offsets, so their values are set there and not in this file.
			this.answerInput2.Visibility       = (ViewStates)EmbeddedData.ReadInt32(8028);
			this.titleText.Visibility          = (ViewStates)EmbeddedData.ReadInt32(8032);
			this.answerInput.Visibility        = (ViewStates)EmbeddedData.ReadInt32(8036);
			this.searchButton.Visibility       = (ViewStates)EmbeddedData.ReadInt32(8040);
			this.gameBoardContainer.Visibility = (ViewStates)EmbeddedData.ReadInt32(8044);
			this.bannerImage.Visibility        = (ViewStates)EmbeddedData.ReadInt32(8048);
			this.submitButton.Visibility       = (ViewStates)EmbeddedData.ReadInt32(8052);

			this.hintText.Text = StringResources.ReadString(16570);
			this.hintText.Visibility = (ViewStates)EmbeddedData.ReadInt32(8056);

			// fade animation
			this.fadeAnimator = new ValueAnimator();
			// The animator keyframe array is built at a length read from data, and one slot is
			// then set. The index read at 8064 must be below that length or the write throws.
			int[] values = new int[EmbeddedData.ReadInt32(8060)];
			values[EmbeddedData.ReadInt32(8064)] = EmbeddedData.ReadInt32(8068);
			this.fadeAnimator.SetIntValues(values);
			// OnFadeUpdate is attached here, but the animator is only configured in this method
			// and never started.
			this.fadeAnimator.Update += OnFadeUpdate;
			this.fadeAnimator.SetDuration(EmbeddedData.ReadInt32(8072));

			// wait for the page loader
			while ((int)PageLoader.Phase != EmbeddedData.ReadInt32(8088))
			{
				// This polls PageLoader.Phase instead of awaiting a signal. If the loader never
				// reaches the target phase, the method never completes and the answer input never
				// gets focus.
				await Task.Delay(EmbeddedData.ReadInt32(8076));
			}

			// Focus is given before ToggleKeyboard, so the keyboard opens for answerInput2.
			this.answerInput2.RequestFocus();
			ToggleKeyboard();
		}

		/// <summary>
		/// Hides the keyboard, resets the input views and focuses the answer input again.
		/// </summary>
		/// <returns>
		/// Task.
		/// </returns>
		private async Task ResetBoardAsync()
		{
			HideKeyboard();

			// The delay after HideKeyboard lets the keyboard close before the views are swapped.
			await Task.Delay(EmbeddedData.ReadInt32(8104));

			this.answerInput2.Visibility = (ViewStates)EmbeddedData.ReadInt32(8116);
			this.titleText.Visibility    = (ViewStates)EmbeddedData.ReadInt32(8120);
			this.answerInput.Visibility  = (ViewStates)EmbeddedData.ReadInt32(8124);
			this.searchButton.Visibility = (ViewStates)EmbeddedData.ReadInt32(8128);

			this.hintText.Text = StringResources.ReadString(7353);

			await Task.Delay(EmbeddedData.ReadInt32(8132));

			this.answerInput.RequestFocus();
			ToggleKeyboard();
		}

		/// <summary>
		/// Trims the entered answer, shows it as the title and switches back to the board.
		/// </summary>
		/// <returns>
		/// Task.
		/// </returns>
		private async Task FormatAnswerAsync()
		{
			await Task.Delay(EmbeddedData.ReadInt32(8152));

			HideKeyboard();

			// Text is trimmed in place, so the stored answer and the title stay identical.
			this.answerInput2.Text = this.answerInput2.Text.Trim();
			this.titleText.Text = this.answerInput2.Text;

			this.titleText.Visibility          = (ViewStates)EmbeddedData.ReadInt32(8164);
			this.answerInput2.Visibility       = (ViewStates)EmbeddedData.ReadInt32(8168);
			this.gameBoardContainer.Visibility = (ViewStates)EmbeddedData.ReadInt32(8172);
			this.answerInput.Visibility        = (ViewStates)EmbeddedData.ReadInt32(8176);
			this.searchButton.Visibility       = (ViewStates)EmbeddedData.ReadInt32(8180);
			this.submitButton.Visibility       = (ViewStates)EmbeddedData.ReadInt32(8184);
		}
	}
}

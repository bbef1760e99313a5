using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using App;

namespace EvtaVo
{
	public partial class MainActivity : Activity, IPageLoader, IActivityEvents, ISensorEventListener
	{
		/// <summary>
		/// A new array on every read; SetButtons only compares its elements, so backButton is the
		/// one footer button left visible.
		/// </summary>
		Button[] GameButtons => new Button[] { backButton };

		/// <summary>
		/// FindViewById searches the current content view, so this runs after it is set; an id
		/// absent from that layout leaves its field null.
		/// </summary>
		void initComps()
		{
			rootContainer = FindViewById<ViewGroup>(Resource.Id.rootContainer);
			headerLayout = FindViewById<RelativeLayout>(Resource.Id.headerLayout);
			menuLayout = FindViewById<RelativeLayout>(Resource.Id.menuLayout);
			menuPanelTop = FindViewById<ViewGroup>(Resource.Id.menuPanelTop);
			menuPanelMiddle = FindViewById<ViewGroup>(Resource.Id.menuPanelMiddle);
			menuPanelBottom = FindViewById<ViewGroup>(Resource.Id.menuPanelBottom);
			imageHolder = FindViewById<ViewGroup>(Resource.Id.imageHolder);
			contentPanel = FindViewById<ViewGroup>(Resource.Id.contentPanel);
			mainScrollView = FindViewById<ScrollView>(Resource.Id.mainScrollView);
			resultPanel = FindViewById<ViewGroup>(Resource.Id.resultPanel);
			hintPanel2 = FindViewById<ViewGroup>(Resource.Id.hintPanel2);
			rulesPanel = FindViewById<ViewGroup>(Resource.Id.rulesPanel);
			solverPanel = FindViewById<ViewGroup>(Resource.Id.solverPanel);
			letterPanel = FindViewById<ViewGroup>(Resource.Id.letterPanel);
			boardPanel = FindViewById<ViewGroup>(Resource.Id.boardPanel);
			keypadPanel = FindViewById<ViewGroup>(Resource.Id.keypadPanel);
			answerInput2 = FindViewById<EditText>(Resource.Id.answerInput2);
			titleText = FindViewById<TextView>(Resource.Id.titleText);
			answerInput = FindViewById<EditText>(Resource.Id.answerInput);
			searchButton = FindViewById<Button>(Resource.Id.searchButton);
			gameBoardContainer = FindViewById<ViewGroup>(Resource.Id.gameBoardContainer);
			puzzleLayout = FindViewById<RelativeLayout>(Resource.Id.puzzleLayout);
			bannerImage = FindViewById<ImageView>(Resource.Id.bannerImage);
			hintText = FindViewById<TextView>(Resource.Id.hintText);
			submitButton = FindViewById<Button>(Resource.Id.submitButton);
			footerLayout = FindViewById<RelativeLayout>(Resource.Id.footerLayout);
			statusText = FindViewById<TextView>(Resource.Id.statusText);
			buttonContainer = FindViewById<ViewGroup>(Resource.Id.buttonContainer);
			clearButton = FindViewById<Button>(Resource.Id.clearButton);
			backButton = FindViewById<Button>(Resource.Id.backButton);
			hintButton = FindViewById<Button>(Resource.Id.hintButton);
			nextButton = FindViewById<Button>(Resource.Id.nextButton);
			helpButton = FindViewById<Button>(Resource.Id.helpButton);
			firstButton = FindViewById<Button>(Resource.Id.firstButton);
			keyButton2 = FindViewById<Button>(Resource.Id.keyButton2);
			keyButton3 = FindViewById<Button>(Resource.Id.keyButton3);
			keyButton4 = FindViewById<Button>(Resource.Id.keyButton4);
			scrollView = FindViewById<ScrollView>(Resource.Id.scrollView);
			wordButton1 = FindViewById<Button>(Resource.Id.wordButton1);
			wordButton2 = FindViewById<Button>(Resource.Id.wordButton2);
			wordButton3 = FindViewById<Button>(Resource.Id.wordButton3);
			wordButton4 = FindViewById<Button>(Resource.Id.wordButton4);
			wordButton5 = FindViewById<Button>(Resource.Id.wordButton5);
			wordButton6 = FindViewById<Button>(Resource.Id.wordButton6);
			wordButton7 = FindViewById<Button>(Resource.Id.wordButton7);
			versionText = FindViewById<TextView>(Resource.Id.versionText);
			cipherButton1 = FindViewById<Button>(Resource.Id.cipherButton1);
			cipherButton2 = FindViewById<Button>(Resource.Id.cipherButton2);
			cipherButton3 = FindViewById<Button>(Resource.Id.cipherButton3);
			cipherButton4 = FindViewById<Button>(Resource.Id.cipherButton4);
			cipherButton5 = FindViewById<Button>(Resource.Id.cipherButton5);
			cipherButton6 = FindViewById<Button>(Resource.Id.cipherButton6);
			cipherButton7 = FindViewById<Button>(Resource.Id.cipherButton7);
			webView = FindViewById<WebView>(Resource.Id.webView);
			queryInput = FindViewById<EditText>(Resource.Id.queryInput);
			suggestionPanel = FindViewById<ViewGroup>(Resource.Id.suggestionPanel);
			contentPanel2 = FindViewById<ViewGroup>(Resource.Id.contentPanel2);
			progressLayout = FindViewById<RelativeLayout>(Resource.Id.progressLayout);
			progressText = FindViewById<TextView>(Resource.Id.progressText);
			progressBar = FindViewById<ProgressBar>(Resource.Id.progressBar);
			notesInput = FindViewById<EditText>(Resource.Id.notesInput);
			optionRadio1 = FindViewById<RadioButton>(Resource.Id.optionRadio1);
			optionRadio2 = FindViewById<RadioButton>(Resource.Id.optionRadio2);
			optionRadio3 = FindViewById<RadioButton>(Resource.Id.optionRadio3);
			optionsPanel = FindViewById<ViewGroup>(Resource.Id.optionsPanel);
			optionsScrollView = FindViewById<ScrollView>(Resource.Id.optionsScrollView);
			optionsText = FindViewById<TextView>(Resource.Id.optionsText);
			historyScrollView = FindViewById<ScrollView>(Resource.Id.historyScrollView);
			historyPanel = FindViewById<ViewGroup>(Resource.Id.historyPanel);
			emailInput = FindViewById<EditText>(Resource.Id.emailInput);
			historyButton1 = FindViewById<Button>(Resource.Id.historyButton1);
			historyButton2 = FindViewById<Button>(Resource.Id.historyButton2);
			infoPanel1 = FindViewById<ViewGroup>(Resource.Id.infoPanel1);
			infoPanel2 = FindViewById<ViewGroup>(Resource.Id.infoPanel2);
			infoPanel3 = FindViewById<ViewGroup>(Resource.Id.infoPanel3);
			infoText = FindViewById<TextView>(Resource.Id.infoText);
			hintPanel = FindViewById<ViewGroup>(Resource.Id.hintPanel);
			imagePanel = FindViewById<ViewGroup>(Resource.Id.imagePanel);
			imageIcon1 = FindViewById<ImageView>(Resource.Id.imageIcon1);
			imageIcon2 = FindViewById<ImageView>(Resource.Id.imageIcon2);
			imageIcon3 = FindViewById<ImageView>(Resource.Id.imageIcon3);
			imageIcon4 = FindViewById<ImageView>(Resource.Id.imageIcon4);
			imageCaption1 = FindViewById<TextView>(Resource.Id.imageCaption1);
			imageCaption2 = FindViewById<TextView>(Resource.Id.imageCaption2);
			imageCaption3 = FindViewById<TextView>(Resource.Id.imageCaption3);
			imageCaption4 = FindViewById<TextView>(Resource.Id.imageCaption4);
			scoreText = FindViewById<TextView>(Resource.Id.scoreText);
			timerText = FindViewById<TextView>(Resource.Id.timerText);
			levelText = FindViewById<TextView>(Resource.Id.levelText);
		}

		/// <summary>
		/// These are the faces later assigned by SetSpeaker, ShowChoices and ReplaceChoiceWithText.
		/// </summary>
		void LoadFonts()
		{
			choiceTypeface = Typeface.Create("sans-serif", TypefaceStyle.Normal);
			secondaryFont = Typeface.Create("serif", TypefaceStyle.Italic);
		}

		/// <summary>
		/// Sets the face on every TextView at or below view, including buttons and edit texts,
		/// which are TextViews.
		/// </summary>
		void ApplyTypeface(View view, Typeface typeface)
		{
			if (view is TextView textView)
			{
				textView.Typeface = typeface;
			}
			else if (view is ViewGroup group)
			{
				for (int i = 0; i < group.ChildCount; i++)
				{
					ApplyTypeface(group.GetChildAt(i), typeface);
				}
			}
		}

		/// <summary>
		/// Sensors are looked up first because RegisterSensors does nothing without a manager.
		/// </summary>
		void StartBackgroundSetup()
		{
			InitializeSensors();
			RegisterSensors();
		}

		void setOnClickActionMap()
		{
			// Several buttons can open one page: Result, Letters and MenuMiddle each appear twice.
			var pages = new (View view, PageMode mode)[]
			{
				(backButton, PageMode.Menu), (wordButton1, PageMode.MenuTop), (wordButton2, PageMode.MenuMiddle),
				(wordButton3, PageMode.MenuBottom), (wordButton4, PageMode.Letters), (wordButton5, PageMode.Content),
				(wordButton6, PageMode.Main), (wordButton7, PageMode.Board), (firstButton, PageMode.Keypad),
				(keyButton2, PageMode.Rules), (keyButton3, PageMode.Solver), (keyButton4, PageMode.Result),
				(hintButton, PageMode.Hint), (nextButton, PageMode.Result), (historyButton1, PageMode.Letters),
				(historyButton2, PageMode.MenuMiddle),
			};
			foreach (var (view, mode) in pages)
			{
				// foreach gives each lambda its own mode. The page task is discarded, so the
				// handler does not observe its failures.
				view.Click += (sender, e) => _ = OpenPageAsync(mode, false);
			}
			clearButton.Click += OnClearClicked;
			hintPanel2.Click += OnContinueClicked;
			submitButton.Click += OnSubmitClicked;
			submitButton.Touch += OnPressFeedback;
			searchButton.Click += ObdefenButtonPressed;
			// Any editor action, Enter included, runs FormatAnswerAsync without awaiting it.
			answerInput2.EditorAction += (sender, e) => _ = FormatAnswerAsync();
			// The returned task is not awaited.
			helpButton.Click += (sender, e) => PageLoader.HandleFinishedAsync(this, sender, e);
		}

		public string GetAndroidVersionName()
		{
			return Build.VERSION.Release;
		}

		/// <summary>
		/// Searches depth first, parent before children, and returns the first match in child
		/// order. Tags match by their ToString value. A tag match of another type returns null at
		/// once without searching below it.
		/// </summary>
		T FindViewByTag<T>(View root, string tag) where T : View
		{
			if (root.Tag?.ToString() == tag)
			{
				return root as T;
			}
			if (root is ViewGroup group)
			{
				for (int i = 0; i < group.ChildCount; i++)
				{
					T found = FindViewByTag<T>(group.GetChildAt(i), tag);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Shows only the given buttons in the footer.
		/// </summary>
		void SetButtons(Button[] buttons)
		{
			for (int i = 0; i < buttonContainer.ChildCount; i++)
			{
				View button = buttonContainer.GetChildAt(i);
				// Contains compares view references. Footer children not listed become Gone and
				// give up their space, and listed buttons outside the container change nothing.
				button.Visibility = buttons.Contains(button) ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		/// <summary>
		/// offset must lie within bytes; everything from offset to the end is decoded.
		/// </summary>
		Bitmap LoadBitmap(byte[] bytes, int offset)
		{
			return BitmapFactory.DecodeByteArray(bytes, offset, bytes.Length - offset);
		}

		void HideKeyboard()
		{
			var manager = (InputMethodManager)GetSystemService(InputMethodService);
			// Hiding uses the root view's window token, so the root must be attached to a window.
			manager.HideSoftInputFromWindow(rootContainer.WindowToken, HideSoftInputFlags.None);
		}

		void ToggleKeyboard()
		{
			var manager = (InputMethodManager)GetSystemService(InputMethodService);
			// Toggling shows the keyboard, forced, when it is hidden and hides it when it is
			// shown.
			manager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.None);
		}

		void StartFadeAnimation()
		{
			fadeAnimator?.Start();
		}

		void ResetFade()
		{
			// Cancel stops the fade where it is, so alpha is set back to full afterwards.
			fadeAnimator?.Cancel();
			submitButton.Alpha = 1;
		}

		void OnFadeUpdate(object sender, ValueAnimator.AnimatorUpdateEventArgs e)
		{
			// Expects an animated value from 0 to 255: 255 gives full opacity and 128 about 0.5.
			submitButton.Alpha = (int)e.Animation.AnimatedValue / 255f;
		}

		void PrepareForPageChange()
		{
			HideKeyboard();
		}

		Task ClearInputAsync()
		{
			// Runs synchronously and returns a completed task.
			emailInput.Text = "";
			return Task.CompletedTask;
		}

		Task ShowHintAsync()
		{
			historyScrollView.ScrollTo(0, 0);
			return Task.CompletedTask;
		}

		/// <summary>
		/// Does nothing when there is no current session.
		/// </summary>
		async Task SaveProgressAsync()
		{
			if (PageLoader.CurrentSession != null)
			{
				await PageLoader.CurrentSession.SaveAsync();
			}
		}

		public void ShowBusy()
		{
			progressLayout.Visibility = ViewStates.Visible;
		}

		public void HideBusy()
		{
			progressLayout.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Opens the app's page in the market, or on the web where no market app takes it.
		/// </summary>
		public void OpenStorePage()
		{
			try
			{
				StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(MarketUrl)));
			}
			catch (ActivityNotFoundException)
			{
				StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(WebStoreUrl)));
			}
		}
	}
}

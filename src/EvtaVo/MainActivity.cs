/*
 * Runs the app's single portrait screen. OnCreate registers the activity as the static Instance,
 * inflates the layout and starts App Center analytics and crash reporting. It then loads assets
 * and fonts, sizes the picture board to the display and wires click handlers, before handing
 * itself to PageLoader to start a session. Lifecycle callbacks pass pause and resume to PageLoader
 * and billing results to the in-app billing plugin. Most sizes, array lengths and indices come
 * from EmbeddedData.ReadInt32 at fixed offsets rather than literals, so changing them means
 * changing that data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.Animation;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;

using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;

using App;

namespace EvtaVo
{
	[Activity(Label = "Obdefen", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait)]
	public partial class MainActivity : Activity, IPageLoader, IActivityEvents, ISensorEventListener
	{
		/// <summary>
		/// Assigned at the start of OnCreate, so static callers reach the most recently created
		/// activity; nothing here ever clears it.
		/// </summary>
		internal static MainActivity Instance;

		private ViewGroup rootContainer;
		private RelativeLayout headerLayout;
		private RelativeLayout menuLayout;
		private ViewGroup menuPanelTop;
		private ViewGroup menuPanelMiddle;
		private ViewGroup menuPanelBottom;
		private ViewGroup imageHolder;
		private ViewGroup contentPanel;
		private ScrollView mainScrollView;
		private ViewGroup resultPanel;
		private ViewGroup hintPanel2;
		private ViewGroup rulesPanel;
		private ViewGroup solverPanel;
		private ViewGroup letterPanel;
		private ViewGroup boardPanel;
		private ViewGroup keypadPanel;
		private View visiblePanel;
		private EditText answerInput2;
		private TextView titleText;
		private EditText answerInput;
		private Button searchButton;
		private ViewGroup gameBoardContainer;
		private RelativeLayout puzzleLayout;
		private ImageView bannerImage;
		private TextView hintText;
		private Button submitButton;
		private RelativeLayout footerLayout;
		private TextView statusText;
		private ViewGroup buttonContainer;
		private Button clearButton;
		private Button backButton;
		private Button hintButton;
		private Button nextButton;
		private Button helpButton;
		private Button firstButton;
		private Button keyButton2;
		private Button keyButton3;
		private Button keyButton4;
		private ScrollView scrollView;
		private Button wordButton1;
		private Button wordButton2;
		private Button wordButton3;
		private Button wordButton4;
		private Button wordButton5;
		private Button wordButton6;
		private Button wordButton7;
		private TextView versionText;
		private Button cipherButton1;
		private Button cipherButton2;
		private Button cipherButton3;
		private Button cipherButton4;
		private Button cipherButton5;
		private Button cipherButton6;
		private Button cipherButton7;
		private WebView webView;
		private EditText queryInput;
		private ViewGroup suggestionPanel;
		private ViewGroup contentPanel2;
		private ViewGroup messageRow;
		private RelativeLayout progressLayout;
		private TextView progressText;
		private ProgressBar progressBar;
		private ValueAnimator fadeAnimator;
		private EditText notesInput;
		private RadioButton optionRadio1;
		private RadioButton optionRadio2;
		private RadioButton optionRadio3;
		private ViewGroup optionsPanel;
		private ScrollView optionsScrollView;
		private TextView optionsText;
		private ScrollView historyScrollView;
		private ViewGroup historyPanel;
		private EditText emailInput;
		private Button historyButton1;
		private Button historyButton2;
		private ViewGroup infoPanel1;
		private ViewGroup infoPanel2;
		private ViewGroup infoPanel3;
		private TextView infoText;
		private ViewGroup hintPanel;
		private ViewGroup imagePanel;
		private ImageView imageIcon1;
		private ImageView imageIcon2;
		private ImageView imageIcon3;
		private ImageView imageIcon4;
		private TextView imageCaption1;
		private TextView imageCaption2;
		private TextView imageCaption3;
		private TextView imageCaption4;
		private string currentPuzzle;
		private bool isSolved;
		private bool isPaused;
		private TextView scoreText;
		private TextView timerText;
		private TextView levelText;
		private SensorManager sensorManager;
		private Sensor accelerometer;
		private Sensor magnetometer;
		private float[] accelerometerReadings;
		private float[] magnetometerReadings;
		private bool isSensorActive;
		private Typeface choiceTypeface;
		private Typeface secondaryFont;
		private FeedItem progressStore;
		private ImageView backgroundImage;
		/// <summary>
		/// Starts as an empty string rather than null, so it can be compared before any orientation
		/// has been recorded.
		/// </summary>
		private string lastOrientation = "";
		/// <summary>
		/// Keyed by int; as with any SortedList, adding a key that is already present throws
		/// ArgumentException.
		/// </summary>
		private SortedList<int, Bitmap> bitmapCache = new SortedList<int, Bitmap>();

		/// <summary>
		/// Hands PageLoader this same activity as its IActivityEvents side, so callbacks return to
		/// the object passed to StartSessionAsync.
		/// </summary>
		IActivityEvents IPageLoader.ActivityEvents => this;
		/// <summary>
		/// Read from the current display metrics on each access; the values are in pixels, and
		/// Density is the pixels-per-dp factor.
		/// </summary>
		int ScreenWidth => Resources.DisplayMetrics.WidthPixels;
		int ScreenHeight => Resources.DisplayMetrics.HeightPixels;
		float Density => Resources.DisplayMetrics.Density;
		/// <summary>
		/// Rebuilt on every read by substituting PackageName into a template from StringResources.
		/// </summary>
		string MarketUrl => string.Format(StringResources.ReadString(3557), PackageName);
		string WebStoreUrl => string.Format(StringResources.ReadString(3650), PackageName);

		/// <summary>
		/// Builds a new array on every get, taking both its length and each slot index from
		/// EmbeddedData. An index at or past the length throws IndexOutOfRangeException. Slots with
		/// no assignment, or fields not yet set, stay null.
		/// </summary>
		View[] PanelViews
		{
			get
			{
				View[] views = new View[EmbeddedData.ReadInt32(1240)];
				views[EmbeddedData.ReadInt32(1244)] = menuLayout;
				views[EmbeddedData.ReadInt32(1248)] = menuPanelTop;
				views[EmbeddedData.ReadInt32(1252)] = menuPanelMiddle;
				views[EmbeddedData.ReadInt32(1256)] = menuPanelBottom;
				views[EmbeddedData.ReadInt32(1260)] = imageHolder;
				views[EmbeddedData.ReadInt32(1264)] = contentPanel;
				views[EmbeddedData.ReadInt32(1268)] = mainScrollView;
				views[EmbeddedData.ReadInt32(1272)] = keypadPanel;
				views[EmbeddedData.ReadInt32(1276)] = resultPanel;
				views[EmbeddedData.ReadInt32(1280)] = hintPanel2;
				views[EmbeddedData.ReadInt32(1284)] = rulesPanel;
				views[EmbeddedData.ReadInt32(1288)] = solverPanel;
				views[EmbeddedData.ReadInt32(1292)] = letterPanel;
				views[EmbeddedData.ReadInt32(1296)] = boardPanel;
				return views;
			}
		}

		/// <summary>
		/// Same pattern as PanelViews, for four buttons.
		/// </summary>
		Button[] KeyButtons
		{
			get
			{
				Button[] buttons = new Button[EmbeddedData.ReadInt32(1300)];
				buttons[EmbeddedData.ReadInt32(1304)] = firstButton;
				buttons[EmbeddedData.ReadInt32(1308)] = keyButton2;
				buttons[EmbeddedData.ReadInt32(1312)] = keyButton3;
				buttons[EmbeddedData.ReadInt32(1316)] = keyButton4;
				return buttons;
			}
		}

		/// <summary>
		/// The order of steps matters. The layout must be inflated before initComps. Fonts must
		/// load before ApplyTypeface walks rootContainer. LayoutGameBoard casts the
		/// LayoutParameters of imagePanel and the image views, so those fields must already be
		/// assigned.
		/// </summary>
		protected override void OnCreate(Bundle savedInstanceState)
		{
			MainActivity.Instance = this;
			base.OnCreate(savedInstanceState);
			this.SetContentView(EmbeddedData.ReadInt32(1320));

			AppCenter.Start("<APPCENTER_APP_SECRET>", typeof(Analytics), typeof(Crashes));

			AssetCache.Load(Assets);
			initComps();
			LoadFonts();
			ApplyTypeface(rootContainer, choiceTypeface);
			StartBackgroundSetup();
			LayoutGameBoard();
			setOnClickActionMap();

			SoundPlayer.SetContext(this);
			// Not awaited, so OnCreate returns at once, and any exception appears on the returned
			// task rather than here.
			PageLoader.StartSessionAsync(this);
		}

		void HideSystemUi()
		{
			View v = this.Window.DecorView;
			// ORs an extra flag mask into the current flags, so flags that are already set are
			// kept.
			v.SystemUiVisibility = (StatusBarVisibility)((int)v.SystemUiVisibility | EmbeddedData.ReadInt32(1336));
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			// Applied again on every focus gain, so the flags come back whenever the window
			// regains focus.
			if (hasFocus)
			{
				HideSystemUi();
			}
		}

		/// <summary>
		/// Takes the board height as a fraction of screen height and derives its width from a fixed
		/// ratio. Each product is computed before dividing, so integer truncation happens only once
		/// per value.
		/// </summary>
		void LayoutGameBoard()
		{
			int width = Resources.DisplayMetrics.WidthPixels;
			int height = Resources.DisplayMetrics.HeightPixels;
			int gridHeight = height * EmbeddedData.ReadInt32(1344) / EmbeddedData.ReadInt32(1348);
			int gridWidth = gridHeight * EmbeddedData.ReadInt32(1352) / EmbeddedData.ReadInt32(1356);
			// When the height-based width is too wide for the screen, both dimensions are
			// recomputed from the screen width instead, so the board fits horizontally.
			if (gridWidth > width * EmbeddedData.ReadInt32(1360) / EmbeddedData.ReadInt32(1364))
			{
				gridWidth = width * EmbeddedData.ReadInt32(1368) / EmbeddedData.ReadInt32(1372);
				gridHeight = width * EmbeddedData.ReadInt32(1376) / EmbeddedData.ReadInt32(1380);
			}
			// The horizontal offset subtracts a share of the board width from a share of the
			// screen width. The vertical offset puts the board's bottom edge a fraction of the
			// screen height above the bottom.
			int gridLeft = width / EmbeddedData.ReadInt32(1384) - gridWidth / EmbeddedData.ReadInt32(1388);
			int gridTop = height - gridHeight - height / EmbeddedData.ReadInt32(1392);

			// Assumes imagePanel sits in a FrameLayout; any other parent type throws
			// InvalidCastException. The params are edited in place, which works here because
			// OnCreate runs before the first layout pass.
			var boardParams = (FrameLayout.LayoutParams)imagePanel.LayoutParameters;
			boardParams.LeftMargin = gridLeft;
			boardParams.Width = gridWidth;
			boardParams.TopMargin = gridTop;
			boardParams.Height = gridHeight;

			// The main icon is square, and its caption's top margin is a fraction of that side
			// length.
			int vsize = gridWidth * EmbeddedData.ReadInt32(1396) / EmbeddedData.ReadInt32(1400);
			var mainIconParams = (RelativeLayout.LayoutParams)imageIcon1.LayoutParameters;
			mainIconParams.Width = vsize;
			mainIconParams.Height = vsize;
			((RelativeLayout.LayoutParams)imageCaption1.LayoutParameters).TopMargin = vsize / EmbeddedData.ReadInt32(1404);

			// The three smaller icons share one square size, and captions 3 and 4 get that same
			// width.
			int visize = gridWidth / EmbeddedData.ReadInt32(1408);
			foreach (View icon in new View[] { imageIcon2, imageIcon3, imageIcon4 })
			{
				var iconParams = (RelativeLayout.LayoutParams)icon.LayoutParameters;
				iconParams.Width = visize;
				iconParams.Height = visize;
			}
			((RelativeLayout.LayoutParams)imageCaption3.LayoutParameters).Width = visize;
			((RelativeLayout.LayoutParams)imageCaption4.LayoutParameters).Width = visize;
		}

		protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);
			// Every result is forwarded after the base call, including ones the billing plugin did
			// not start.
			InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Lets PageLoader record that the activity went to the background.
			PageLoader.MarkPaused();
		}

		protected override void OnResume()
		{
			base.OnResume();
			// PageLoader decides on return whether the session needs refreshing.
			PageLoader.RefreshIfExpired();
		}

		private void ClearState()
		{
		}

		void RunLoadTask()
		{
			// Discarding the task means an exception from ClearTextAsync is never observed here.
			_ = ClearTextAsync();
		}

		private void ShowVersionText()
		{
			// Fills versionText with the report text PageLoader builds for this activity.
			versionText.Text = PageLoader.BuildErrorReport(this);
		}

		private void ResetInputs()
		{
			notesInput.Text = "";
			// Each radio's default state comes from EmbeddedData, and any non-zero value means
			// checked.
			optionRadio1.Checked = EmbeddedData.ReadInt32(1416) != 0;
			optionRadio2.Checked = EmbeddedData.ReadInt32(1420) != 0;
			optionRadio3.Checked = EmbeddedData.ReadInt32(1424) != 0;
		}

		private void ReleaseResources()
		{
		}
	}
}

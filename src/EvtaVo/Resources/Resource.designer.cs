// Written by hand, as Xamarin projects commit it: the resource ids that the code uses.

namespace EvtaVo
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int level = 2130837504;
			public const int level_current = 2130837505;
		}

		public partial class Layout
		{
			public const int main = 2130903040;
			public const int label_layout = 2130903041;
			public const int options_layout = 2130903042;
			public const int option_textView = 2130903043;
			public const int item_button = 2130903044;
			public const int score_button = 2130903045;
		}

		public partial class Array
		{
			public const int guide_pages = 2130968576;
		}

		public partial class Id
		{
			public const int rootContainer = 2131034112;
			public const int headerLayout = 2131034113;
			public const int titleText = 2131034114;
			public const int answerInput2 = 2131034115;
			public const int answerInput = 2131034116;
			public const int queryInput = 2131034117;
			public const int searchButton = 2131034118;
			public const int suggestionPanel = 2131034119;
			public const int gameBoardContainer = 2131034120;
			public const int puzzleLayout = 2131034121;
			public const int bannerImage = 2131034122;
			public const int hintText = 2131034123;
			public const int submitButton = 2131034124;
			public const int scoreText = 2131034125;
			public const int timerText = 2131034126;
			public const int menuLayout = 2131034127;
			public const int wordButton1 = 2131034128;
			public const int wordButton2 = 2131034129;
			public const int wordButton3 = 2131034130;
			public const int wordButton4 = 2131034131;
			public const int wordButton5 = 2131034132;
			public const int wordButton6 = 2131034133;
			public const int wordButton7 = 2131034134;
			public const int helpButton = 2131034135;
			public const int menuPanelTop = 2131034136;
			public const int menuPanelMiddle = 2131034137;
			public const int infoText = 2131034138;
			public const int infoPanel2 = 2131034139;
			public const int infoPanel3 = 2131034140;
			public const int menuPanelBottom = 2131034141;
			public const int emailInput = 2131034142;
			public const int imageHolder = 2131034143;
			public const int scrollView = 2131034144;
			public const int contentPanel2 = 2131034145;
			public const int hintPanel = 2131034146;
			public const int solverPanel = 2131034147;
			public const int webView = 2131034148;
			public const int contentPanel = 2131034149;
			public const int versionText = 2131034150;
			public const int resultPanel = 2131034151;
			public const int historyScrollView = 2131034152;
			public const int historyPanel = 2131034153;
			public const int historyButton1 = 2131034154;
			public const int historyButton2 = 2131034155;
			public const int hintPanel2 = 2131034156;
			public const int mainScrollView = 2131034157;
			public const int notesInput = 2131034158;
			public const int optionRadio1 = 2131034159;
			public const int optionRadio2 = 2131034160;
			public const int optionRadio3 = 2131034161;
			public const int optionsPanel = 2131034162;
			public const int optionsScrollView = 2131034163;
			public const int optionsText = 2131034164;
			public const int keypadPanel = 2131034165;
			public const int cipherButton1 = 2131034166;
			public const int cipherButton2 = 2131034167;
			public const int cipherButton3 = 2131034168;
			public const int cipherButton4 = 2131034169;
			public const int cipherButton5 = 2131034170;
			public const int cipherButton6 = 2131034171;
			public const int cipherButton7 = 2131034172;
			public const int rulesPanel = 2131034173;
			public const int letterPanel = 2131034174;
			public const int levelText = 2131034175;
			public const int infoPanel1 = 2131034176;
			public const int boardPanel = 2131034177;
			public const int imagePanel = 2131034178;
			public const int imageIcon1 = 2131034179;
			public const int imageCaption1 = 2131034180;
			public const int imageIcon2 = 2131034181;
			public const int imageCaption2 = 2131034182;
			public const int imageIcon3 = 2131034183;
			public const int imageCaption3 = 2131034184;
			public const int imageIcon4 = 2131034185;
			public const int imageCaption4 = 2131034186;
			public const int footerLayout = 2131034187;
			public const int buttonContainer = 2131034188;
			public const int clearButton = 2131034189;
			public const int backButton = 2131034190;
			public const int hintButton = 2131034191;
			public const int nextButton = 2131034192;
			public const int firstButton = 2131034193;
			public const int keyButton2 = 2131034194;
			public const int keyButton3 = 2131034195;
			public const int keyButton4 = 2131034196;
			public const int statusText = 2131034197;
			public const int progressLayout = 2131034198;
			public const int progressBar = 2131034199;
			public const int progressText = 2131034200;
		}

		public partial class String
		{
			public const int Cancel = 2131099649;
		}
	}
}

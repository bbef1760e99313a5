/*
 * Switches the activity from one page to another. The old page can be faded out first. Each mode
 * then runs its own preparation step and picks one panel to show and the buttons to offer. The
 * mode is recorded in PageLoader.Phase, every other panel is hidden, and the page either fades in
 * or reappears after a short delay. Any exception on the way is shown in a message dialog instead
 * of being passed on.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Threading.Tasks;
using App;

namespace EvtaVo
{
    public partial class MainActivity : Activity, IPageLoader, IActivityEvents, ISensorEventListener
    {
        /// <summary>
        /// When skipLoad is false, the fade-out finishes before any state or panel changes, so the
        /// old page is never seen being torn down. When skipLoad is true, there is no fade in
        /// either direction.
        /// </summary>
        public async Task OpenPageAsync(PageMode mode, bool skipLoad)
        {
            try
            {
                if (!skipLoad)
                {
                    await FadeOutAsync();
                }
                // Runs for every mode, before the mode-specific step in the switch below.
                PrepareForPageChange();
                // Stays empty for Menu, MenuTop, Image, Board and unknown modes, so SetButtons
                // receives zero buttons for those pages.
                var buttons = new Button[] { };
                switch (mode)
                {
                    case PageMode.Menu:
                        ClearState();
                        visiblePanel = menuLayout;
                        break;
                    case PageMode.MenuTop:
                        // Unlike the awaited steps in other branches, this call is not awaited, so
                        // the panel swap below does not wait on it.
                        RunLoadTask();
                        visiblePanel = menuPanelTop;
                        break;
                    case PageMode.MenuMiddle:
                        // Awaited preparation steps like this one finish before the new panel
                        // becomes visible, so the page appears already filled.
                        await RenderLists();
                        buttons = new Button[] { clearButton, backButton };
                        visiblePanel = menuPanelMiddle;
                        break;
                    case PageMode.MenuBottom:
                        await ClearInputAsync();
                        buttons = KeyButtons;
                        visiblePanel = menuPanelBottom;
                        break;
                    case PageMode.Image:
                        ClearContent();
                        visiblePanel = imageHolder;
                        break;
                    case PageMode.Solver:
                        buttons = new Button[] { hintButton };
                        visiblePanel = solverPanel;
                        break;
                    case PageMode.Content:
                        ShowVersionText();
                        buttons = new Button[] { hintButton, clearButton, nextButton };
                        visiblePanel = contentPanel;
                        break;
                    case PageMode.Result:
                        await ShowHintAsync();
                        buttons = new Button[] { backButton };
                        visiblePanel = resultPanel;
                        break;
                    case PageMode.Hint:
                        buttons = new Button[] { backButton };
                        visiblePanel = hintPanel2;
                        break;
                    case PageMode.Main:
                        ResetInputs();
                        buttons = new Button[] { backButton };
                        visiblePanel = mainScrollView;
                        break;
                    case PageMode.Keypad:
                        await SaveProgressAsync();
                        buttons = new Button[] { backButton };
                        visiblePanel = keypadPanel;
                        break;
                    case PageMode.Rules:
                        ReleaseResources();
                        buttons = new Button[] { backButton };
                        visiblePanel = rulesPanel;
                        break;
                    case PageMode.Letters:
                        await LoadPage();
                        buttons = new Button[] { backButton };
                        visiblePanel = letterPanel;
                        break;
                    case PageMode.Board:
                        await ResetBoardAsync();
                        visiblePanel = boardPanel;
                        break;
                    default:
                        visiblePanel = null;
                        break;
                }
                // Set even when mode falls to the default branch and no panel is chosen.
                PageLoader.Phase = mode;
                // On the skipLoad path this is reset to 1 after the delay below. On the fade path,
                // this method does not restore it itself.
                headerLayout.Alpha = 0;
                var allViews = PanelViews;
                for (var i = 0; i < allViews.Length; i++)
                {
                    var view = allViews[i];
                    // Every view in PanelViews other than visiblePanel is set Invisible, not Gone,
                    // so hidden panels keep their layout space. If mode hits the default branch,
                    // visiblePanel is null and no panel stays visible.
                    view.Visibility = (view == visiblePanel ? ViewStates.Visible : ViewStates.Invisible);
                }
                SetButtons(buttons);
                if (!skipLoad)
                {
                    await FadeInAsync();
                }
                else
                {
                    // Keeps the header hidden for 300 ms before it reappears, since no fade runs
                    // on this path.
                    await Task.Delay(300);
                    headerLayout.Alpha = 1;
                }
            }
            catch (Exception e)
            {
                // Catches failures from any step, including the page preparation work, not only
                // the animations. The remaining steps are skipped, so panels and buttons may be
                // left half switched. The exception is not rethrown, so callers see the task
                // complete normally.
                await ShowMessage("Animation Error", e.Message, "OK", null, null);
            }
        }
    }
}

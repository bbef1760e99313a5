/*
 * Builds the dialogue scene as IActivityEvents calls arrive, placing images, speaker rows, text
 * and choice lists in contentPanel2 or imageHolder. ShowImage clears earlier content and stores
 * its new view in backgroundImage, which ShowContinue later makes clickable. SetSpeaker inflates a
 * row and keeps it in messageRow, and ShowText fills that row, so SetSpeaker must come first.
 * ShowChoices adds option views; tapping one swaps the list's first child for a text view of the
 * choice and then hands the choice to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.Views;
using Android.Widget;
using App;

namespace EvtaVo
{
    public partial class MainActivity : Activity, IPageLoader, IActivityEvents, ISensorEventListener
    {
        void IPageLoader.SetBusyText(string text)
        { 
            progressText.Text = text; 
        }

        public void ShowMessage(string message)
        {
            Toast.MakeText(this, message, ToastLength.Short).Show();
        }

        void ClearContent()
        {
            contentPanel2.RemoveAllViews(); 

            // Keeps the first and last child of imageHolder and removes everything between; with 4
            // children, index 1 is removed twice, leaving 2. ShowImage inserts at index 1, so this
            // removes earlier images.
            while (imageHolder.ChildCount > 2)
            {
                imageHolder.RemoveViewAt(1);
            }

            // Nulled after disposal so a later call does not dispose the same view again.
            if (backgroundImage != null)
            {
                backgroundImage.Dispose();
                backgroundImage = null;
            }
            hintPanel.Visibility = ViewStates.Invisible;
        }

        void ScrollToBottom()
        {
            scrollView.SmoothScrollTo(0, contentPanel2.Bottom);
        }

        void IActivityEvents.ShowImage(byte[] image, bool isFront, bool shrink, float alpha)
        {
            // Any exception is swallowed; if it comes after ClearContent, the old content stays
            // removed and backgroundImage stays null.
            try
            {
                ClearContent();

                ImageView iv = ViewFromBitmap(LoadBitmap(image, 0));
                iv.Alpha = alpha;
                iv.Visibility = ViewStates.Visible;
                iv.Clickable = false;
                // Alignment is used only by the non-shrink branch below.
                GravityFlags alignment = isFront ? GravityFlags.Center : GravityFlags.Top;
                if (shrink)
                {
                    // Top margin centres the bitmap vertically: a 1000 pixel holder and a 600
                    // pixel bitmap give 200. A bitmap taller than the holder gives a negative
                    // margin.
                    int sideMargin = (imageHolder.Height - (iv.Drawable as BitmapDrawable).Bitmap.Height) / 2;
                    iv.LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent) { TopMargin = sideMargin };
                    contentPanel2.AddView(iv, 0);
                }
                else
                {
                    iv.LayoutParameters = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.WrapContent, FrameLayout.LayoutParams.WrapContent, alignment | GravityFlags.FillVertical);
                    // Index 1 is the slot that ClearContent empties on the next image.
                    imageHolder.AddView(iv, 1);
                }
                backgroundImage = iv;
            }
            catch (Exception) { }
        }

        void IActivityEvents.ShowContinue(Action selected)
        {
            backgroundImage.Clickable = true;
            // Each call adds another handler to the same view, so registering twice runs selected
            // twice per tap; it needs ShowImage to have set backgroundImage first.
            backgroundImage.Click += delegate { selected(); };
        }

        void IActivityEvents.SetSpeaker(string speaker)
        {
            // Inflated with attachToRoot false so it gets contentPanel2's layout params but is
            // added explicitly below.
            messageRow = (ViewGroup)LayoutInflater.Inflate(Resource.Layout.label_layout, contentPanel2, false);
            TextView labelView = FindViewByTag<TextView>(messageRow, "label_textView");
            labelView.Typeface = secondaryFont;
            // An empty speaker gets white text; any other speaker gets grey.
            labelView.SetTextColor(speaker == "" ? Color.White : Color.Argb(255, 126, 126, 126));
            contentPanel2.AddView(messageRow);
            ScrollToBottom();
        }

        void IActivityEvents.ShowText(string text)
        {
            // Writes into the row from the most recent SetSpeaker call.
            FindViewByTag<TextView>(messageRow, "label_textView").Text = text;
        }

        void IActivityEvents.Finish()
        {
            SetButtons(new Button[] { clearButton });
        }

        void IActivityEvents.ShowChoices(IEnumerable<string> options, Action<string> selected)
        {
            var optionsLayout = (ViewGroup)LayoutInflater.Inflate(Resource.Layout.options_layout, contentPanel2, false);
            var optionsScrollView = FindViewByTag<ViewGroup>(optionsLayout, "options_layout");
            int index = 1;
            foreach (var item in options)
            {
                var optionView = (TextView)LayoutInflater.Inflate(Resource.Layout.option_textView, optionsScrollView, false);
                optionView.Text = item;
                optionView.Typeface = choiceTypeface;

                // Copied per iteration; when it equals the option count, this is the last option,
                // so with 3 options only the third gets the right margin of 10. Count() enumerates
                // options again on every pass.
                int currentIndex = index;
                index += 1;

                if (currentIndex == options.Count())
                {
                    ((LinearLayout.LayoutParams)optionView.LayoutParameters).RightMargin = 10;
                }
                
                // Each handler captures its own item, so a tap reports the option that was tapped.
                optionView.Click += delegate
                {
                    ReplaceChoiceWithText(item, optionsLayout, selected);
                };

                optionsScrollView.AddView(optionView);
            }
            contentPanel2.AddView(optionsLayout);
            ScrollToBottom();
        }

        void ReplaceChoiceWithText(string selectedOption, ViewGroup layout, Action<string> selected)
        {
            // Removes the layout's first child and inserts the chosen text at the same position
            // before the callback runs.
            layout.RemoveViewAt(0);
            TextView optionView = (TextView)LayoutInflater.Inflate(Resource.Layout.option_textView, layout, false);
            optionView.Text = selectedOption;
            optionView.Typeface = secondaryFont;
            layout.AddView(optionView, 0);

            selected(selectedOption);
        }

        void OnClearClicked(object sender, EventArgs e)
        {
            answerInput.Text = "";
            // The task is discarded, so the handler returns without waiting for formatting.
            _ = FormatAnswerAsync();
        }

        void OnPressFeedback(object sender, View.TouchEventArgs e)
        {
            // Only Down and Up are handled; Move, Cancel and other actions leave the fade as it
            // is.
            if (e.Event.Action == MotionEventActions.Down)
            {
                StartFadeAnimation();
            }
            else if (e.Event.Action == MotionEventActions.Up)
            {
                ResetFade();
            }
        }

        void UpdateBannerHeight(int v)
        {
            bannerImage.Visibility = v == 0 ? ViewStates.Invisible : ViewStates.Visible;
            ViewGroup.LayoutParams layoutParams = bannerImage.LayoutParameters;
            // Height is v ninths of the screen; with a 1800 pixel screen and v = 2 that is 400
            // pixels, and v = 0 gives height 0 with the banner hidden.
            layoutParams.Height = Resources.DisplayMetrics.HeightPixels * v / 9;
            bannerImage.LayoutParameters = layoutParams;
        }
    }
}

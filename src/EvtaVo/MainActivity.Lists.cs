/*
 * Builds the activity's list and level views from the current session's document. LoadPage reads
 * the document state and fills infoPanel1 with one inflated button per fetched item, then adds a
 * grid of level cells whose column count depends on screen width. Any failure in LoadPage is
 * reported through PageLoader and then followed by a retry call. RenderLists clears infoPanel2 and
 * infoPanel3 and refills them from a fetched bundle's top and recent entries, so repeated calls
 * never stack duplicate views.
 */
using System;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Provider;
using Android.Content.PM;
using Newtonsoft.Json.Linq;
using Android.Net;
using Plugin.Clipboard;
using Android.Graphics;
using Java.Interop;
using Android.Hardware;
using Android.Views;
using Android.Content;
using System.Threading.Tasks;
using System.Net.Http;
using App;

namespace EvtaVo
{
    public partial class MainActivity : Activity, IPageLoader, IActivityEvents, ISensorEventListener
	{
		internal async Task LoadPage()
		{
			// One context object is shared by every item and level handler created below, so the
			// Position assigned later is visible to all of them.
			CaptureContext context = new CaptureContext();
			context.Owner = this;

			try
			{
				DocumentRecord document = PageLoader.CurrentSession;
				// Awaited before the items are fetched and before SelectedId, Version and Depth
				// are read below.
				await document.ReadStateAsync();

				ItemRecord[] items = await ItemRecord.FetchItemsAsync(document);

				context.Position = document.SelectedId;
				// Version sets how many level cells are drawn; zero or less produces no grid.
				int levelCount = document.Version;
				int currentLevel = document.Depth;

				infoPanel1.RemoveAllViews();

				levelText.Text = string.Format(StringResources.ReadString(16220), document.Notes, document.Weight);

				foreach (ItemRecord item in items)
				{
					ItemClickContext itemContext = new ItemClickContext();
					itemContext.Context = context;
					itemContext.Item = item;

					string name = item.Name;
					// Only the entry whose Id matches the document's SelectedId gets the extra marker
					// text.
					if (item.Id == context.Position)
					{
						name += StringResources.ReadString(16283);
					}

					// Inflating with attachToRoot false gives the button the panel's layout params
					// without adding it; AddView below attaches it.
					Button itemButton = (Button)LayoutInflater.Inflate(EmbeddedData.ReadInt32(7580), infoPanel1, false);
					itemButton.Text = name;
					ApplyTypeface(itemButton, choiceTypeface);
					itemButton.Click += itemContext.OnPageSelected;
					infoPanel1.AddView(itemButton);
				}

				float density = Resources.DisplayMetrics.Density;
				// Width divided by density gives dp, for example 1080 px at density 3 is 360 dp,
				// and that is compared with the threshold to choose the column count.
				int columnCount = Resources.DisplayMetrics.WidthPixels / density > EmbeddedData.ReadSingle(7592) ? EmbeddedData.ReadInt32(7600) : EmbeddedData.ReadInt32(7596);
				// The density-scaled margin is removed from the full width and the rest is split
				// evenly between columns; each image is cellSize minus spacing on a side.
				float cellSize = (Resources.DisplayMetrics.WidthPixels - density * EmbeddedData.ReadSingle(7604)) / columnCount;
				float spacing = cellSize / EmbeddedData.ReadSingle(7608);

				int column = 0;

				LinearLayout rowLayout = null;

				// Levels are numbered from 1 through levelCount inclusive.
				for (int level = 1; level <= levelCount; level++)
				{
					LevelClickHandler levelHandler = new LevelClickHandler();
					levelHandler.SharedContext = context;
					levelHandler.Level = level;

					// A new row starts whenever column wraps to 0, and the first pass always
					// starts one, so rowLayout is never null at AddView.
					if (column == 0)
					{
						rowLayout = new LinearLayout(this);
						rowLayout.Orientation = Orientation.Horizontal;
						LinearLayout.LayoutParams rowLayoutParams = new LinearLayout.LayoutParams(EmbeddedData.ReadInt32(7624), EmbeddedData.ReadInt32(7628));
						rowLayoutParams.LeftMargin = (int)(density * EmbeddedData.ReadSingle(7632));
						rowLayoutParams.TopMargin = (int)(density * EmbeddedData.ReadSingle(7636));
						rowLayout.LayoutParameters = rowLayoutParams;
						infoPanel1.AddView(rowLayout);
					}

					LinearLayout itemOuterLayout = new LinearLayout(this);
					itemOuterLayout.Orientation = Orientation.Vertical;
					itemOuterLayout.LayoutParameters = new LinearLayout.LayoutParams(EmbeddedData.ReadInt32(7644), EmbeddedData.ReadInt32(7648));
					rowLayout.AddView(itemOuterLayout);

					ImageView levelImage = new ImageView(this);
					// Only the cell matching the document's Depth gets the alternate background.
					levelImage.SetBackgroundResource(level == currentLevel ? EmbeddedData.ReadInt32(7656) : EmbeddedData.ReadInt32(7652));
					levelImage.LayoutParameters = new LinearLayout.LayoutParams((int)(cellSize - spacing), (int)(cellSize - spacing))
					{
						Gravity = (GravityFlags)EmbeddedData.ReadInt32(7660),
						TopMargin = (int)(density * EmbeddedData.ReadSingle(7664)),
						BottomMargin = (int)(density * EmbeddedData.ReadSingle(7668))
					};
					levelImage.Clickable = true;
					// The image and the label share one handler but raise different requests.
					levelImage.Click += levelHandler.OnLoadRequested;
					itemOuterLayout.AddView(levelImage);

					TextView textView = new TextView(this);
					textView.Text = string.Format(StringResources.ReadString(16302), level);
					textView.Typeface = choiceTypeface;
					textView.SetTextColor(Color.White);
					textView.LayoutParameters = new LinearLayout.LayoutParams((int)cellSize, EmbeddedData.ReadInt32(7676));
					textView.Gravity = (GravityFlags)EmbeddedData.ReadInt32(7680);
					textView.Clickable = true;
					textView.Click += levelHandler.OnReloadRequested;
					itemOuterLayout.AddView(textView);

					column++;
					if (column >= columnCount)
					{
						column = 0;
					}
				}

				// Scrolls back to the top so the rebuilt content is shown from its start.
				letterPanel.ScrollTo(0, 0);

			}
			catch (Exception exception)
			{
				await PageLoader.ReportErrorAsync(this, exception);
				// Retry is triggered only after the error report has completed.
				PageLoader.HandleRetry(this, null, EventArgs.Empty);
			}
		}

		private async Task RenderLists()
		{
			infoPanel2.RemoveAllViews();
			infoPanel3.RemoveAllViews();

			ItemBundle bundle = await ItemBundle.FetchBundleAsync(PageLoader.CurrentSession);

			infoText.Text = string.Format(StringResources.ReadString(16321), bundle.TotalCount);

			foreach (ScoredItem topItem in bundle.TopItems)
			{
				Button topButton = (Button)LayoutInflater.Inflate(EmbeddedData.ReadInt32(7744), infoPanel2, false);
				topButton.Text = string.Format(StringResources.ReadString(16346), topItem.Label, topItem.Score);
				infoPanel2.AddView(topButton);
			}

			foreach (ScoredItem recentItem in bundle.RecentItems)
			{
				Button recentButton = (Button)LayoutInflater.Inflate(EmbeddedData.ReadInt32(7760), infoPanel3, false);
				recentButton.Text = string.Format(StringResources.ReadString(16381), recentItem.Label, recentItem.Score);
				infoPanel3.AddView(recentButton);
			}
		}

	}
}

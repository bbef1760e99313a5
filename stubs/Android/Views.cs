// Stand-in for the Android platform (Mono.Android), written for the console host: views, view groups, windows, soft keyboard.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace Android.Views
{
	public enum ViewStates
	{
		Visible = 0, Invisible = 4, Gone = 8
	}

	[Flags]
	public enum GravityFlags
	{
		NoGravity = 0, CenterHorizontal = 0x01, Left = 0x03, Right = 0x05, FillHorizontal = 0x07, CenterVertical = 0x10, Center = 0x11, Top = 0x30, Bottom = 0x50, FillVertical = 0x70, Fill = 0x77, Start = 0x800003, End = 0x800005
	}

	[Flags]
	public enum StatusBarVisibility
	{
		Visible = 0, Hidden = 1
	}

	[Flags]
	public enum SoftInput
	{
		StateUnspecified = 0, StateUnchanged = 1, StateHidden = 2, StateAlwaysHidden = 3, StateVisible = 4, StateAlwaysVisible = 5, MaskState = 0x0f, AdjustResize = 0x10, AdjustPan = 0x20
	}

	public enum MotionEventActions
	{
		Down = 0, Up = 1, Move = 2, Cancel = 3
	}

	public class MotionEvent
	{
		internal MotionEvent(MotionEventActions action)
		{
			Action = action;
		}

		public MotionEventActions Action { get; }
	}

	public class View : IDisposable
	{
		public const int NoId = -1;
		ViewStates visibility;
		EventHandler click;

		public View(Context context)
		{
			Context = context;
		}

		public Context Context { get; }
		public int Id { get; set; } = NoId;
		public object Tag { get; set; }

		public ViewStates Visibility
		{
			get => visibility;
			set
			{
				ViewStates old = visibility;
				visibility = value;
				if (old != ViewStates.Visible && value == ViewStates.Visible && IdName != null)
					ConsoleHost.Print("shown: " + IdName);
			}
		}

		public float Alpha { get; set; } = 1;
		public bool Clickable { get; set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public ViewGroup Parent { get; internal set; }
		public StatusBarVisibility SystemUiVisibility { get; set; }
		internal Window OwnerWindow { get; set; }
		internal int ScrollY { get; private set; }
		internal int BackgroundResource { get; private set; }
		internal string IdName => Id == NoId ? null : Context?.Table.NameOf("id", Id);

		public IBinder WindowToken
		{
			get
			{
				View root = this;
				while (root.Parent != null)
					root = root.Parent;
				return root.OwnerWindow?.Token;
			}
		}

		public event EventHandler Click
		{
			add
			{
				click += value;
				Clickable = true;
			}
			remove => click -= value;
		}

		public event EventHandler<TouchEventArgs> Touch;

		// Heights come from the layout parameters: a size, the parent's height (match_parent,
		// the screen for a root), or the content (wrap_content).
		public int Height
		{
			get
			{
				// Android gives 0 here until a layout pass has run. This stub computes the height
				// from the layout parameters instead.
				int height = LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent;
				if (height >= 0)
					return height;
				if (height == ViewGroup.LayoutParams.MatchParent)
					return Parent?.Height ?? Context.Resources.DisplayMetrics.HeightPixels;
				return ContentHeight;
			}
		}

		internal virtual int ContentHeight => 0;

		internal int Top
		{
			get
			{
				int top = (LayoutParameters as ViewGroup.MarginLayoutParams)?.TopMargin ?? 0;
				if (Parent is LinearLayout linear && linear.Orientation == Orientation.Vertical)
				{
					foreach (View sibling in Parent.Children.TakeWhile(c => c != this).Where(c => c.Visibility != ViewStates.Gone))
					{
						var margins = sibling.LayoutParameters as ViewGroup.MarginLayoutParams;
						top += (margins?.TopMargin ?? 0) + Parent.HeightOfChild(sibling) + (margins?.BottomMargin ?? 0);
					}
				}
				return top;
			}
		}

		public int Bottom => Top + Height;
		/// <summary>
		/// Only y is kept and nothing is redrawn, whereas Android scrolls both axes.
		/// </summary>
		public void ScrollTo(int x, int y) => ScrollY = y;
		public void SetBackgroundResource(int resId) => BackgroundResource = resId;
		public ViewPropertyAnimator Animate() => new ViewPropertyAnimator(this);

		public bool RequestFocus()
		{
			if (Context is Activity activity)
				activity.CurrentFocus = this;
			// Always succeeds, whereas Android returns false for a view that cannot take focus.
			return true;
		}

		public bool PerformClick()
		{
			click?.Invoke(this, EventArgs.Empty);
			return click != null;
		}

		internal void RaiseTouch(MotionEventActions action) => Touch?.Invoke(this, new TouchEventArgs(true, new MotionEvent(action)));
		internal void InitVisibility(ViewStates value) => visibility = value;
		internal virtual View FindById(int id) => id != NoId && Id == id ? this : null;

		public void Dispose()
		{
		}

		public class TouchEventArgs : EventArgs
		{
			public TouchEventArgs(bool handled, MotionEvent e)
			{
				Handled = handled;
				Event = e;
			}

			public bool Handled { get; set; }
			public MotionEvent Event { get; }
		}
	}

	public class ViewPropertyAnimator
	{
		readonly View view;

		internal ViewPropertyAnimator(View view)
		{
			this.view = view;
		}

		public ViewPropertyAnimator Alpha(float value)
		{
			// The value is set at once and the duration is ignored, whereas Android animates it
			// over time.
			view.Alpha = value;
			return this;
		}

		public ViewPropertyAnimator SetDuration(long duration) => this;
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public int ChildCount => children.Count;
		internal IReadOnlyList<View> Children => children;
		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;
		public void AddView(View child) => AddView(child, -1);

		public void AddView(View child, int index)
		{
			if (child.Parent != null)
				throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			if (index > children.Count)
				throw new ArgumentOutOfRangeException(nameof(index), $"index={index} count={children.Count}");
			child.LayoutParameters = Adopt(child.LayoutParameters);
			children.Insert(index < 0 ? children.Count : index, child);
			child.Parent = this;
		}

		public void RemoveViewAt(int index)
		{
			children[index].Parent = null;
			children.RemoveAt(index);
		}

		public void RemoveAllViews()
		{
			children.ForEach(c => c.Parent = null);
			children.Clear();
		}

		internal IEnumerable<View> Descendants() => children.SelectMany(c => new[] { c }.Concat((c as ViewGroup)?.Descendants() ?? Enumerable.Empty<View>()));

		// Layout parameters of this group's kind: kept when they are, converted when they are not.
		internal LayoutParams Adopt(LayoutParams p) => Convert(p ?? new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
		internal virtual LayoutParams Convert(LayoutParams p) => p as MarginLayoutParams ?? new MarginLayoutParams(p);

		// A child that matches its parent does not make a wrapping parent taller.
		internal int HeightOfChild(View child) => child.LayoutParameters?.Height == LayoutParams.MatchParent ? 0 : child.Height;

		internal override int ContentHeight => children
			.Where(c => c.Visibility != ViewStates.Gone)
			.Select(c => c.Top + HeightOfChild(c) + ((c.LayoutParameters as MarginLayoutParams)?.BottomMargin ?? 0))
			.DefaultIfEmpty(0)
			.Max();

		internal override View FindById(int id) => base.FindById(id) ?? children.Select(c => c.FindById(id)).FirstOrDefault(v => v != null);

		public class LayoutParams
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams(LayoutParams source) : this(source.Width, source.Height)
			{
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			public MarginLayoutParams(LayoutParams source) : base(source)
			{
				if (source is MarginLayoutParams margins)
				{
					LeftMargin = margins.LeftMargin;
					TopMargin = margins.TopMargin;
					RightMargin = margins.RightMargin;
					BottomMargin = margins.BottomMargin;
				}
			}

			public int LeftMargin { get; set; }
			public int TopMargin { get; set; }
			public int RightMargin { get; set; }
			public int BottomMargin { get; set; }
		}
	}

	public class Window
	{
		internal Window(Context context)
		{
			Decor = new FrameLayout(context) { OwnerWindow = this };
			Decor.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}

		internal FrameLayout Decor { get; }
		internal IBinder Token { get; } = new WindowToken();
		internal SoftInput SoftInputMode { get; private set; }
		public View DecorView => Decor;
		public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;

		sealed class WindowToken : IBinder
		{
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1, Forced = 2
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0, ImplicitOnly = 1, NotAlways = 2
	}

	public class InputMethodManager
	{
		bool shown;

		internal InputMethodManager()
		{
		}

		/// <summary>
		/// The flags are ignored, and the keyboard state is this stub's own flag.
		/// </summary>
		public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags)
		{
			if (windowToken == null || !shown)
				return false;
			SetShown(false);
			return true;
		}

		public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) => SetShown(!shown);

		internal void SetShown(bool value)
		{
			if (shown != value)
			{
				shown = value;
				ConsoleHost.Print(value ? "keyboard: shown" : "keyboard: hidden");
			}
		}
	}
}

// Stand-in for the Android platform (Mono.Android), written for the console host: widgets, layouts, toasts, web view.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0, Vertical = 1
	}

	public enum LayoutRules
	{
		Above = 2, Below = 3, AlignParentLeft = 9, AlignParentTop = 10, AlignParentRight = 11, AlignParentBottom = 12, CenterInParent = 13, CenterHorizontal = 14, CenterVertical = 15
	}

	public enum ToastLength
	{
		Short = 0, Long = 1
	}

	public class Toast
	{
		readonly string text;

		Toast(string text)
		{
			this.text = text;
		}

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);
		/// <summary>
		/// Prints at once and ignores the duration, whereas Android shows the text on screen for a
		/// short or long time.
		/// </summary>
		public void Show() => ConsoleHost.Print("toast: " + ConsoleHost.OneLine(text));
	}

	public class TextView : View
	{
		string text = "";

		public TextView(Context context) : base(context)
		{
		}

		public string Text
		{
			get => text;
			set => text = value ?? "";
		}

		public Typeface Typeface { get; set; }
		public GravityFlags Gravity { get; set; }
		internal Color TextColor { get; private set; }
		public event EventHandler<EditorActionEventArgs> EditorAction;
		public void SetTextColor(Color color) => TextColor = color;
		internal void RaiseEditorAction(ImeAction action) => EditorAction?.Invoke(this, new EditorActionEventArgs(action));

		// One line of text is about 20dp high.
		internal override int ContentHeight => text == "" ? 0 : (text.Split('\n').Length * (int)(20 * Context.Resources.DisplayMetrics.Density));

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(ImeAction actionId)
			{
				ActionId = actionId;
			}

			public ImeAction ActionId { get; }
			public bool Handled { get; set; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context)
		{
			Clickable = true;
		}

		public InputTypes InputType { get; set; } = InputTypes.ClassText;
		public ImeAction ImeOptions { get; set; }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
			Clickable = true;
		}
	}

	public class RadioButton : Button
	{
		public RadioButton(Context context) : base(context)
		{
		}

		public bool Checked { get; set; }
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context)
		{
		}

		public Drawable Drawable { get; internal set; }
		public void SetImageBitmap(Bitmap bitmap) => Drawable = bitmap == null ? null : new BitmapDrawable(bitmap);
		internal override int ContentHeight => (Drawable as BitmapDrawable)?.Bitmap?.Height ?? 0;
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context) : base(context)
		{
		}
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context)
		{
		}

		public Orientation Orientation { get; set; }
		internal override ViewGroup.LayoutParams Convert(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
			}

			public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}

		internal override ViewGroup.LayoutParams Convert(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height)
			{
				Gravity = gravity;
			}

			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
			}

			public GravityFlags Gravity { get; set; } = GravityFlags.NoGravity;
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}

		internal override ViewGroup.LayoutParams Convert(ViewGroup.LayoutParams p) => p as LayoutParams ?? new LayoutParams(p);

		public new class LayoutParams : MarginLayoutParams
		{
			readonly HashSet<LayoutRules> rules = new HashSet<LayoutRules>();

			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
			}

			/// <summary>
			/// Rules are only stored and never position the child, unlike Android's RelativeLayout.
			/// </summary>
			public void AddRule(LayoutRules verb) => rules.Add(verb);
		}
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context)
		{
		}

		/// <summary>
		/// Jumps at once, with no animation.
		/// </summary>
		public void SmoothScrollTo(int x, int y) => ScrollTo(x, y);
	}
}

namespace Android.Webkit
{
	public interface IValueCallback
	{
		void OnReceiveValue(object value);
	}

	public class WebView : View
	{
		public WebView(Context context) : base(context)
		{
		}

		// A script's result comes back later on the UI loop; the console runs no script, so it is "null".
		public void EvaluateJavascript(string script, IValueCallback resultCallback)
		{
			ConsoleHost.Print("web: " + ConsoleHost.OneLine(script));
			if (resultCallback != null)
				UiLoop.Later(0, () => resultCallback.OnReceiveValue("null"));
		}
	}
}

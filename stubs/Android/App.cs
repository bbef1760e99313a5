// Stand-in for the Android platform (Mono.Android), written for the console host: context, activity, dialogs, intents, OS.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.Content
{
	public class Context
	{
		public const string SensorService = "sensor";
		public const string InputMethodService = "input_method";
		Resources resources;
		AssetManager assets;
		InputMethodManager inputMethods;
		public Resources Resources => resources ??= new Resources(GetType());
		public AssetManager Assets => assets ??= new AssetManager();
		public string PackageName => Android.App.ConsoleHost.PackageName;
		internal ResourceTable Table => Resources.Table;
		internal SensorManager Sensors { get; private set; }
		internal InputMethodManager InputMethods => inputMethods ??= new InputMethodManager();

		public object GetSystemService(string name)
		{
			// Only the sensor and input method services exist here; any other name gives null,
			// while Android returns a manager for each system service it defines.
			switch (name)
			{
				case SensorService:
					return Sensors ??= new SensorManager();
				case InputMethodService:
					return InputMethods;
				default:
					return null;
			}
		}

		public Drawable GetDrawable(int id)
		{
			string name = Table.NameOf("drawable", id);
			string path = name == null ? null : ResourceFiles.PathOf("drawable", name + ".png");
			byte[] bytes = path != null && File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
			return new BitmapDrawable(BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length)
				?? throw new Resources.NotFoundException($"Drawable resource ID #0x{id:x}"));
		}

		public void StartActivity(Intent intent)
		{
			// Only an empty action is refused here; any other intent is printed and nothing is
			// launched, whereas Android throws ActivityNotFoundException when no installed
			// activity handles the intent.
			if (string.IsNullOrEmpty(intent?.Action))
				throw new ActivityNotFoundException("No Activity found to handle " + intent);
			Android.App.ConsoleHost.Print($"intent: {intent.Action} {intent.Data}");
		}
	}

	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW";

		public Intent(string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public string Action { get; }
		public Android.Net.Uri Data { get; }
		public override string ToString() => $"Intent {{ act={Action} dat={Data} }}";
	}

	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message)
		{
		}
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}
}

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public bool MainLauncher { get; set; }
		public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
	}

	public enum Result
	{
		Canceled = 0, Ok = -1
	}

	public class Activity : Context
	{
		Window window;
		LayoutInflater inflater;
		public Window Window => window ??= new Window(this);
		public LayoutInflater LayoutInflater => inflater ??= new LayoutInflater(this);
		public View CurrentFocus { get; internal set; }

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		public virtual void OnWindowFocusChanged(bool hasFocus)
		{
		}

		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
		}

		internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
		internal void PerformResume() => OnResume();
		internal void PerformPause() => OnPause();

		public void SetContentView(int layoutResId)
		{
			Window.Decor.RemoveAllViews();
			LayoutInflater.Inflate(layoutResId, Window.Decor, true);
		}

		public T FindViewById<T>(int id) where T : View => (T)Window.Decor.FindById(id);
		/// <summary>
		/// The action is always queued when a loop exists, even on the UI thread; Android's
		/// runOnUiThread runs it at once when called from the UI thread.
		/// </summary>
		public void RunOnUiThread(Action action) => UiLoop.Later(0, action);
	}

	public class AlertDialog
	{
		readonly Context context;

		AlertDialog(Context context, string title, string message, View view, List<DialogButton> buttons)
		{
			this.context = context;
			Title = title;
			Message = message;
			Buttons = buttons;
			Window = new Window(context);
			if (view != null)
			{
				Window.Decor.AddView(view);
				TextBox = view as EditText ?? (view as ViewGroup)?.Descendants().OfType<EditText>().FirstOrDefault();
			}
		}

		internal string Title { get; }
		internal string Message { get; }
		internal EditText TextBox { get; }
		internal List<DialogButton> Buttons { get; }
		public Window Window { get; }

		public void Show()
		{
			if (ConsoleHost.OpenDialogs.Contains(this))
				return;
			ConsoleHost.OpenDialogs.Add(this);
			ConsoleHost.Print(Describe());
			SoftInput state = Window.SoftInputMode & SoftInput.MaskState;
			if (state == SoftInput.StateVisible || state == SoftInput.StateAlwaysVisible)
				context.InputMethods.SetShown(true);
		}

		public void Dismiss() => ConsoleHost.OpenDialogs.Remove(this);

		internal string Describe()
		{
			var parts = new List<string>();
			if (!string.IsNullOrEmpty(Title))
				parts.Add(ConsoleHost.OneLine(Title));
			if (!string.IsNullOrEmpty(Message))
				parts.Add(ConsoleHost.OneLine(Message));
			if (TextBox != null)
				parts.Add("(text box)");
			if (Buttons.Count > 0)
				parts.Add(string.Join(" ", Buttons.Select(b => "[" + ConsoleHost.OneLine(b.Text) + "]")));
			return "dialog: " + string.Join(" | ", parts);
		}

		internal sealed class DialogButton
		{
			public int Which;
			public string Text;
			public EventHandler<DialogClickEventArgs> Handler;
		}

		public class Builder
		{
			const int Positive = -1, Negative = -2, Neutral = -3;
			readonly Context context;
			readonly Dictionary<int, DialogButton> buttons = new Dictionary<int, DialogButton>();
			string title, message;
			View view;

			public Builder(Context context)
			{
				this.context = context;
			}

			public Builder SetTitle(string title)
			{
				this.title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				this.message = message;
				return this;
			}

			public Builder SetView(View view)
			{
				this.view = view;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(Positive, text, handler);
			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetButton(Positive, context.Resources.GetString(textId), handler);
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(Neutral, text, handler);
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => SetButton(Negative, text, handler);

			public Builder SetCancelable(bool cancelable)
			{
				// The console has no back key, so nothing can cancel a dialog anyway.
				return this;
			}

			Builder SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler)
			{
				buttons[which] = new DialogButton { Which = which, Text = text, Handler = handler };
				return this;
			}

			public AlertDialog Create()
			{
				// Android shows the buttons in this order and hides those without text.
				var shown = new[] { Positive, Neutral, Negative }
					.Where(w => buttons.ContainsKey(w) && !string.IsNullOrEmpty(buttons[w].Text))
					.Select(w => buttons[w])
					.ToList();
				return new AlertDialog(context, title, message, view, shown);
			}

			public AlertDialog Show()
			{
				AlertDialog dialog = Create();
				dialog.Show();
				return dialog;
			}
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation
	{
		Unspecified = -1, Landscape = 0, Portrait = 1
	}
}

namespace Android.OS
{
	public interface IBinder
	{
	}

	public sealed class Bundle
	{
	}

	public static class Build
	{
		public static string Manufacturer => "console";

		public static class VERSION
		{
			public static string Release => "10";
			public static int SdkInt => 29;
		}
	}
}

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}
}

namespace Android.Net
{
	public sealed class Uri
	{
		readonly string text;

		Uri(string text)
		{
			this.text = text;
		}

		public static Uri Parse(string uriString) => new Uri(uriString ?? throw new ArgumentNullException(nameof(uriString)));
		public override string ToString() => text;
	}
}

namespace Android.Text
{
	[Flags]
	public enum InputTypes
	{
		Null = 0, ClassText = 1, ClassNumber = 2, TextVariationEmailAddress = 0x20, TextVariationPassword = 0x80
	}
}

namespace Android.Util
{
	public class DisplayMetrics
	{
		public int WidthPixels { get; set; }
		public int HeightPixels { get; set; }
		public float Density { get; set; }
	}

	public class Size
	{
		public Size(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; }
		public int Height { get; }
		public override string ToString() => $"{Width}x{Height}";
	}
}

namespace Android.Provider
{
	internal static class NamespaceMarker
	{
	}
}

namespace Java.Interop
{
	internal static class NamespaceMarker
	{
	}
}

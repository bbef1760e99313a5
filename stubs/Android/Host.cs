// Stand-in for the Android platform (Mono.Android), written for the console host: the UI loop and the host that runs an activity.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Hardware;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace Android.App
{
	// The main looper: work posted from any thread runs on the thread that pumps it.
	internal sealed class UiLoop : SynchronizationContext
	{
		readonly Queue<(SendOrPostCallback Callback, object State)> queue = new Queue<(SendOrPostCallback, object)>();
		readonly AutoResetEvent signal = new AutoResetEvent(false);
		Thread pumpThread;

		/// <summary>
		/// Unlike the base SynchronizationContext, which hands work to the thread pool, posted work
		/// waits in this queue and runs only while a thread is inside Run.
		/// </summary>
		public override void Post(SendOrPostCallback d, object state)
		{
			lock (queue)
			{
				queue.Enqueue((d, state));
			}
			signal.Set();
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread == pumpThread)
			{
				d(state);
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				Exception error = null;
				Post(_ =>
				{
					try
					{
						d(state);
					}
					catch (Exception e)
					{
						error = e;
					}
					finally
					{
						done.Set();
					}
				}, null);
				done.Wait();
				if (error != null)
					ExceptionDispatchInfo.Capture(error).Throw();
			}
		}

		/// <summary>
		/// The base class returns a new context here; returning this keeps every copy posting to
		/// the same queue.
		/// </summary>
		public override SynchronizationContext CreateCopy() => this;
		internal void Wake() => signal.Set();

		// Runs action on the calling thread as the loop thread, then pumps until done() says so or
		// timeoutMs has passed (0: only what is queued now; negative: no time limit).
		internal void Run(Action action, Func<bool> done = null, int timeoutMs = 0)
		{
			SynchronizationContext previous = Current;
			Thread previousThread = pumpThread;
			SetSynchronizationContext(this);
			pumpThread = Thread.CurrentThread;
			try
			{
				Guard(action);
				Stopwatch clock = Stopwatch.StartNew();
				while (true)
				{
					RunPending();
					if (done == null || done())
						return;
					long left = timeoutMs < 0 ? 50 : timeoutMs - clock.ElapsedMilliseconds;
					if (left <= 0)
						return;
					signal.WaitOne((int)Math.Min(left, 50));
				}
			}
			finally
			{
				pumpThread = previousThread;
				SetSynchronizationContext(previous);
			}
		}

		void RunPending()
		{
			while (true)
			{
				(SendOrPostCallback Callback, object State) item;
				lock (queue)
				{
					if (queue.Count == 0)
						return;
					item = queue.Dequeue();
				}
				Guard(() => item.Callback(item.State));
			}
		}

		/// <summary>
		/// An exception is printed and swallowed so the loop keeps going; on Android an uncaught
		/// exception on the main thread ends the app.
		/// </summary>
		internal static void Guard(Action action)
		{
			try
			{
				action?.Invoke();
			}
			catch (Exception e)
			{
				ConsoleHost.Print($"error: {e.GetType().Name}: {e.Message}");
			}
		}

		// Runs action on the UI loop after ms milliseconds (0: posted now); inline when no loop exists.
		internal static void Later(long ms, Action action)
		{
			SynchronizationContext loop = (SynchronizationContext)ConsoleHost.Current?.Loop ?? Current;
			Action run = () =>
			{
				if (loop == null)
					action();
				else
					loop.Post(_ => action(), null);
			};
			if (ms <= 0)
				run();
			else
				Task.Delay(TimeSpan.FromMilliseconds(ms)).ContinueWith(_ => run(), TaskScheduler.Default);
		}
	}

	public sealed class ConsoleHost
	{
		static readonly object printLock = new object();
		static TextWriter output;
		internal static ConsoleHost Current;
		internal static readonly List<AlertDialog> OpenDialogs = new List<AlertDialog>();
		internal readonly UiLoop Loop = new UiLoop();
		readonly Activity activity;

		public ConsoleHost(Activity activity)
		{
			this.activity = activity;
			Current = this;
			OpenDialogs.Clear();
		}

		public static TextWriter Output
		{
			get => output ?? Console.Out;
			set => output = value;
		}

		public static string PackageName { get; set; } = "com.evtavo.app";

		internal static void Print(string line)
		{
			lock (printLock)
			{
				Output.WriteLine(line);
			}
		}

		internal static string OneLine(string text) => (text ?? "").Replace("\r\n", "\\n").Replace("\n", "\\n");

		public static int Run<TActivity>() where TActivity : Activity, new()
		{
			new ConsoleHost(new TActivity()).Run(Console.In);
			return 0;
		}

		public void Start()
		{
			// Android gives every app its files folder; here that is the Personal folder, made on start.
			Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
			Loop.Run(() =>
			{
				UiLoop.Guard(() => activity.PerformCreate(null));
				UiLoop.Guard(activity.PerformResume);
				UiLoop.Guard(() => activity.OnWindowFocusChanged(true));
			});
		}

		public void Execute(string commandLine) => Loop.Run(() => Dispatch(commandLine ?? ""));

		public void Run(TextReader input)
		{
			Start();
			bool echo = input != Console.In || Console.IsInputRedirected;
			var lines = new ConcurrentQueue<string>();
			bool ended = false;
			var reader = new Thread(() =>
			{
				string read;
				while ((read = input.ReadLine()) != null)
				{
					lines.Enqueue(read);
					Loop.Wake();
				}
				ended = true;
				Loop.Wake();
			});
			reader.IsBackground = true;
			reader.Start();
			while (true)
			{
				string line = null;
				Loop.Run(null, () => lines.TryDequeue(out line) || Volatile.Read(ref ended), -1);
				if (line == null && !lines.TryDequeue(out line))
					return;
				if (echo)
					Print("> " + line);
				if (line.Trim() == "quit")
					return;
				Execute(line);
			}
		}

		void Dispatch(string line)
		{
			line = line.Trim();
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			switch (command)
			{
				case "":
				case "quit":
					return;
				case "screen":
					PrintScreen();
					return;
				case "tap" when rest != "":
					Tap(rest);
					return;
				case "type" when words.Length >= 1:
					WithEditText(words[0], e => e.Text = rest.Substring(words[0].Length).Trim());
					return;
				case "done" when words.Length == 0:
					WithDialogTextBox(e => e.RaiseEditorAction(ImeAction.Done));
					return;
				case "done" when words.Length == 1:
					WithEditText(words[0], e => e.RaiseEditorAction(ImeAction.Done));
					return;
				case "touch" when words.Length == 2 && (words[1] == "down" || words[1] == "up"):
					WithView(words[0], v => v.RaiseTouch(words[1] == "down" ? MotionEventActions.Down : MotionEventActions.Up));
					return;
				case "press" when rest != "":
					Press(rest);
					return;
				case "enter":
					WithDialogTextBox(e => e.Text = rest);
					return;
				case "tilt" when words.Length == 3 && TryFloats(words, out float[] values):
					activity.Sensors?.Dispatch(SensorType.Accelerometer, values);
					return;
				case "pause" when rest == "":
					activity.PerformPause();
					return;
				case "resume" when rest == "":
					activity.PerformResume();
					return;
				case "wait" when words.Length == 1 && int.TryParse(words[0], out int ms) && ms >= 0:
					Loop.Run(null, () => false, ms);
					return;
			}
			Print("unknown command: " + line);
		}

		static bool TryFloats(string[] words, out float[] values)
		{
			values = new float[words.Length];
			for (int i = 0; i < words.Length; i++)
			{
				if (!float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
					return false;
			}
			return true;
		}

		IEnumerable<View> VisibleViews(View view)
		{
			if (view.Visibility != ViewStates.Visible)
				yield break;
			yield return view;
			if (view is ViewGroup group)
			{
				foreach (View child in group.Children.ToArray())
				{
					foreach (View v in VisibleViews(child))
						yield return v;
				}
			}
		}

		View FindVisibleById(string idName) => VisibleViews(activity.Window.Decor).FirstOrDefault(v => v.IdName == idName);

		void WithView(string idName, Action<View> action)
		{
			View view = FindVisibleById(idName);
			if (view == null)
			{
				Print("no view " + idName);
				return;
			}
			action(view);
		}

		void WithEditText(string idName, Action<EditText> action)
		{
			if (FindVisibleById(idName) is EditText edit)
				action(edit);
			else
				Print("no text box " + idName);
		}

		void WithDialogTextBox(Action<EditText> action)
		{
			EditText box = OpenDialogs.Count == 0 ? null : OpenDialogs[OpenDialogs.Count - 1].TextBox;
			if (box == null)
			{
				Print("no dialog text box");
				return;
			}
			action(box);
		}

		void Tap(string target)
		{
			View view = FindVisibleById(target);
			if (view == null)
			{
				int space = target.LastIndexOf(' ');
				int n = 1;
				string text = target;
				if (space > 0 && int.TryParse(target.Substring(space + 1), out int given) && given >= 1)
				{
					n = given;
					text = target.Substring(0, space);
				}
				// A view with no id is found by its text, or by its type (a picture: ImageView).
				var matches = VisibleViews(activity.Window.Decor).ToList();
				view = matches.Where(v => (v as TextView)?.Text == text || v.GetType().Name == text).Skip(n - 1).FirstOrDefault()
					?? matches.OfType<TextView>().FirstOrDefault(t => t.Text == target);
			}
			if (view == null)
				Print("no view " + target);
			else if (view.Clickable)
				view.PerformClick();
		}

		void Press(string text)
		{
			if (OpenDialogs.Count == 0)
			{
				Print("no dialog");
				return;
			}
			AlertDialog dialog = OpenDialogs[OpenDialogs.Count - 1];
			var button = dialog.Buttons.FirstOrDefault(b => b.Text == text);
			if (button == null)
			{
				Print("no button " + text);
				return;
			}
			dialog.Dismiss();
			button.Handler?.Invoke(dialog, new Android.Content.DialogClickEventArgs(button.Which));
		}

		void PrintScreen()
		{
			foreach (View child in activity.Window.Decor.Children)
				PrintTree(child, 0);
			int footerId = activity.Resources.GetIdentifier("buttonContainer", "id", PackageName);
			if (footerId != 0 && activity.Window.Decor.FindById(footerId) is View footer)
			{
				var buttons = VisibleViews(footer).OfType<Button>().Select(b => " [" + OneLine(b.Text) + "]");
				Print("footer:" + string.Concat(buttons));
			}
			if (OpenDialogs.Count > 0)
				Print(OpenDialogs[OpenDialogs.Count - 1].Describe());
		}

		void PrintTree(View view, int depth)
		{
			if (view.Visibility != ViewStates.Visible)
				return;
			string idName = view.IdName;
			if (idName != null || view.Tag != null || !(view is ViewGroup))
			{
				var line = new StringBuilder(new string(' ', depth * 2)).Append(view.GetType().Name);
				if (idName != null)
					line.Append(' ').Append(idName);
				else if (view.Tag != null)
					line.Append(" (").Append(view.Tag).Append(')');
				if (view is TextView text)
					line.Append(" \"").Append(OneLine(text.Text)).Append('"');
				if (view is RadioButton radio && radio.Checked)
					line.Append(" (checked)");
				if (view is ImageView image && image.Drawable is BitmapDrawable drawable && drawable.Bitmap != null)
					line.Append($" [{drawable.Bitmap.Width}x{drawable.Bitmap.Height}]");
				if (view.BackgroundResource != 0)
					line.Append(" {").Append(activity.Table.NameOf("drawable", view.BackgroundResource)).Append('}');
				Print(line.ToString());
				depth++;
			}
			if (view is ViewGroup group)
			{
				foreach (View child in group.Children)
					PrintTree(child, depth);
			}
		}
	}
}

// Stand-in for the Android platform (Mono.Android), written for the console host: graphics, animation, sensors, media.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Graphics
{
	public enum TypefaceStyle
	{
		Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3
	}

	public class Typeface
	{
		Typeface(string familyName, TypefaceStyle style)
		{
			FamilyName = familyName;
			Style = style;
		}

		public static Typeface Default { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
		internal string FamilyName { get; }
		public TypefaceStyle Style { get; }
		public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface(familyName ?? Default.FamilyName, style);
		public override string ToString() => $"{FamilyName} {Style}";
	}

	public struct Color
	{
		public Color(int a, int r, int g, int b)
		{
			A = (byte)a;
			R = (byte)r;
			G = (byte)g;
			B = (byte)b;
		}

		public static Color White => new Color(255, 255, 255, 255);
		public byte A { get; }
		public byte R { get; }
		public byte G { get; }
		public byte B { get; }
		public static Color Argb(int alpha, int red, int green, int blue) => new Color(alpha, red, green, blue);
		public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
	}

	public class Bitmap : IDisposable
	{
		internal Bitmap(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public int Width { get; }
		public int Height { get; }

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (dstWidth <= 0 || dstHeight <= 0)
				throw new ArgumentException("width and height must be > 0");
			// The scaled bitmap carries only the new size; no pixels are copied or filtered, and
			// filter is ignored.
			return new Bitmap(dstWidth, dstHeight);
		}

		public void Dispose()
		{
		}
	}

	public static class BitmapFactory
	{
		static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		public class Options
		{
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

		// Reads the size from the PNG header (signature, then the IHDR chunk); anything else is not an image.
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
		{
			// A bad offset or length gives null here, where Android throws
			// ArrayIndexOutOfBoundsException; only PNG is read, while Android also decodes JPEG,
			// GIF and WebP.
			if (data == null || offset < 0 || length < 24 || offset + length > data.Length)
				return null;
			var png = new ArraySegment<byte>(data, offset, length);
			if (!png.Take(8).SequenceEqual(PngSignature) || System.Text.Encoding.ASCII.GetString(data, offset + 12, 4) != "IHDR")
				return null;
			int width = BigEndian(data, offset + 16);
			int height = BigEndian(data, offset + 20);
			return width > 0 && height > 0 ? new Bitmap(width, height) : null;
		}

		static int BigEndian(byte[] data, int at) => (data[at] << 24) | (data[at + 1] << 16) | (data[at + 2] << 8) | data[at + 3];
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : IDisposable
	{
		public void Dispose()
		{
		}
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; }
	}
}

namespace Android.Animation
{
	public class ValueAnimator
	{
		int[] values = new int[0];
		long duration = 300;
		int run;

		public object AnimatedValue { get; private set; }
		public event EventHandler<AnimatorUpdateEventArgs> Update;
		public void SetIntValues(params int[] values) => this.values = values ?? new int[0];

		public ValueAnimator SetDuration(long duration)
		{
			this.duration = duration;
			return this;
		}

		// The first value at once, the last one when the duration is over (unless cancelled or started again).
		public void Start()
		{
			int current = ++run;
			if (values.Length == 0)
				return;
			Raise(values[0]);
			int last = values[values.Length - 1];
			UiLoop.Later(Math.Max(duration, 1), () =>
			{
				if (run == current)
					Raise(last);
			});
		}

		public void Cancel() => run++;

		void Raise(int value)
		{
			AnimatedValue = value;
			Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
		}

		public class AnimatorUpdateEventArgs : EventArgs
		{
			public AnimatorUpdateEventArgs(ValueAnimator animation)
			{
				Animation = animation;
			}

			public ValueAnimator Animation { get; }
		}
	}
}

namespace Android.Hardware
{
	public enum SensorType
	{
		Accelerometer = 1, MagneticField = 2
	}

	public enum SensorDelay
	{
		Fastest = 0, Game = 1, Ui = 2, Normal = 3
	}

	public enum SensorStatus
	{
		NoContact = -1, Unreliable = 0, AccuracyLow = 1, AccuracyMedium = 2, AccuracyHigh = 3
	}

	public interface ISensorEventListener
	{
		void OnAccuracyChanged(Sensor sensor, SensorStatus accuracy);

		void OnSensorChanged(SensorEvent e);
	}

	public class Sensor
	{
		internal Sensor(SensorType type)
		{
			Type = type;
		}

		public SensorType Type { get; }
	}

	public class SensorEvent
	{
		internal SensorEvent(Sensor sensor, float[] values)
		{
			Sensor = sensor;
			Values = values;
		}

		public Sensor Sensor { get; }
		public IList<float> Values { get; }
	}

	// The console device has an accelerometer and a magnetic field sensor.
	public class SensorManager
	{
		readonly Dictionary<SensorType, Sensor> sensors = Enum.GetValues<SensorType>().ToDictionary(t => t, t => new Sensor(t));
		readonly List<(ISensorEventListener Listener, Sensor Sensor)> registered = new List<(ISensorEventListener, Sensor)>();

		internal SensorManager()
		{
		}

		public Sensor GetDefaultSensor(SensorType type) => sensors.TryGetValue(type, out Sensor sensor) ? sensor : null;

		public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay rateUs)
		{
			if (listener == null || sensor == null)
				return false;
			if (!registered.Contains((listener, sensor)))
				registered.Add((listener, sensor));
			return true;
		}

		public void UnregisterListener(ISensorEventListener listener) => registered.RemoveAll(r => r.Listener == listener);

		internal void Dispatch(SensorType type, float[] values)
		{
			foreach (var (listener, sensor) in registered.Where(r => r.Sensor.Type == type).ToArray())
				listener.OnSensorChanged(new SensorEvent(sensor, (float[])values.Clone()));
		}
	}
}

namespace Android.Media
{
	public class MediaPlayer : IDisposable
	{
		readonly string source;
		bool started, released;

		MediaPlayer(string source)
		{
			this.source = source;
		}

		public bool Looping { get; set; }
		public bool IsPlaying { get; private set; }
		internal float Volume { get; private set; } = 1;

		// Null when the source cannot be played: a missing or empty file, an unknown raw resource,
		// a scheme the console cannot read. Otherwise the player is returned prepared, as on
		// Android.
		public static MediaPlayer Create(Context context, Android.Net.Uri uri)
		{
			string text = uri?.ToString() ?? "";
			const string file = "file://", resource = "android.resource://";
			if (text.StartsWith(file))
			{
				var info = new FileInfo(text.Substring(file.Length));
				if (!info.Exists || info.Length == 0)
					return null;
			}
			else if (text.StartsWith(resource))
			{
				string name = text.Substring(text.LastIndexOf('/') + 1);
				bool known = int.TryParse(name, out int id)
					? context.Table.NameOf("raw", id) != null
					: context.Resources.GetIdentifier(name, "raw", context.PackageName) != 0;
				if (!known)
					return null;
			}
			else if (!text.StartsWith("http://") && !text.StartsWith("https://"))
			{
				return null;
			}
			return new MediaPlayer(text);
		}

		/// <summary>
		/// One volume is kept, the louder of the two channels; Android sets left and right
		/// separately.
		/// </summary>
		public void SetVolume(float leftVolume, float rightVolume) => Volume = Math.Max(leftVolume, rightVolume);

		public void Start()
		{
			if (released || IsPlaying)
				return;
			IsPlaying = started = true;
			ConsoleHost.Print("sound: start " + source + (Looping ? " looping" : ""));
		}

		public void Pause()
		{
			if (IsPlaying)
			{
				IsPlaying = false;
				ConsoleHost.Print("sound: pause " + source);
			}
		}

		public void Stop()
		{
			if (started)
			{
				IsPlaying = started = false;
				ConsoleHost.Print("sound: stop " + source);
			}
		}

		public void Release()
		{
			Stop();
			released = true;
		}

		public void Dispose() => Release();
	}
}

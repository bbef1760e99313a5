/*
 * Handles the continue and submit buttons, device tilt sensing and bitmap sizing for this
 * activity. InitializeSensors looks up the sensors once, and RegisterSensors and UnregisterSensors
 * toggle listening, guarded by isSensorActive. Accelerometer events become an orientation label,
 * which is sent to the web view as a script only when it changes. The sizing helpers scale bitmaps
 * against the screen and build centered image views from them.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Hardware;
using Android.Graphics.Drawables;
using Android.Graphics;
using App;

namespace EvtaVo
{
	public partial class MainActivity : Activity, IPageLoader, IActivityEvents, ISensorEventListener
	{
		private void OnContinueClicked(object sender, System.EventArgs e)
		{
			// Leaves the paused state: hides the hint, restores the game buttons and restarts
			// sound for the current session's title.
			hintPanel.Visibility = ViewStates.Gone;
			SetButtons(GameButtons);

			isPaused = false;
			// Neither call is awaited, so the new playback is started without waiting for the stop
			// to finish.
			_ = SoundPlayer.StopPlayerAsync();
			if (PageLoader.SessionExport != null)
			{
				_ = SoundPlayer.PlayAsync(PageLoader.SessionExport.Title, EmbeddedData.ReadInt32(2300) != 0, EmbeddedData.ReadSingle(2304));
			}
		}

		void InitializeSensors()
		{
			// Each lookup is done only while its field is null. GetDefaultSensor returns null on
			// devices that lack that sensor.
			if (sensorManager == null)
				sensorManager = (SensorManager)GetSystemService(SensorService);
			if (accelerometer == null)
				accelerometer = sensorManager.GetDefaultSensor(SensorType.Accelerometer);
			if (magnetometer == null)
				magnetometer = sensorManager.GetDefaultSensor(SensorType.MagneticField);
		}

		private void RegisterSensors()
		{
			if (sensorManager != null)
			{
				// The flag prevents double registration. It is set even if neither sensor exists.
				if (!isSensorActive)
				{
					if (accelerometer != null)
					{
						sensorManager.RegisterListener(this, accelerometer, SensorDelay.Ui);
					}
					if (magnetometer != null)
					{
						sensorManager.RegisterListener(this, magnetometer, SensorDelay.Ui);
					}
					isSensorActive = true;
				}
			}
		}

		private void UnregisterSensors()
		{
			if (sensorManager != null)
			{
				if (isSensorActive)
				{
					// Removes this listener from every sensor at once.
					sensorManager.UnregisterListener(this);
					isSensorActive = false;
				}
			}
		}

		void ISensorEventListener.OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy)
		{
		}

		void ISensorEventListener.OnSensorChanged(SensorEvent e)
		{
			var description = PageLoader.SessionExport?.Description;
			if (string.IsNullOrEmpty(description))
				return;

			if (e.Sensor == accelerometer)
			{
				accelerometerReadings = e.Values.ToArray();
				var orientation = GetOrientation();
				// These two labels are reported as NotKnown.
				if (orientation == "RightFalse" || orientation == "BottomFalse")
				{
					orientation = "NotKnown";
				}
				// The script runs only on a change of label, not on every reading.
				if (orientation != lastOrientation)
				{
					lastOrientation = orientation;
					RunScript(PageLoader.SessionExport.Description + "StartAnimation" + orientation + "EndAnimation");
				}
			}
			if (e.Sensor == magnetometer)
			{
				magnetometerReadings = e.Values.ToArray();
			}
		}

		void RunScript(string script)
		{
			webView.EvaluateJavascript(script, null);
		}

		private string GetOrientation()
		{
			if (accelerometerReadings != null)
			{
				// Picks the axis with the largest absolute reading, and its sign picks the label.
				// With readings (0.5, 9.7, 1.0), y dominates and is positive, giving "LeftFalse".
				// Ties between the largest values fall through to the z branch.
				var x = Math.Abs(accelerometerReadings[0]); var y = Math.Abs(accelerometerReadings[1]); var z = Math.Abs(accelerometerReadings[2]);
				if (x > y && x > z)
				{
					if (accelerometerReadings[0] < 0)
					{
						return "TopFalse";
					}
					return "BottomFalse";
				}
				else if (y > x && y > z)
				{
					if (accelerometerReadings[1] < 0)
					{
						return "RightFalse";
					}
					return "LeftFalse";
				}
				else
				{
					if (accelerometerReadings[2] < 0)
					{
						return "Between";
					}
					return "NotKnown";
				}
			}
			return "";
		}

		Bitmap BitmapFromDrawableResource(int res, int height, int maxWidth = 0)
		{
			// The drawable must be a BitmapDrawable or the cast throws. It is disposed after the
			// scaled copy is made.
			using (var bitmap = (BitmapDrawable)GetDrawable(res))
			{
				var bitmapImage = bitmap.Bitmap;
				var size = GetSizeFromResolution(bitmapImage.Width, bitmapImage.Height, height, maxWidth);
				return Bitmap.CreateScaledBitmap(bitmapImage, size.Width, size.Height, true);
			}
		}

		Bitmap AnimationBitmapFromBitmap(byte[] bytes, int height)
		{
			var options = new BitmapFactory.Options();
			var bitmapImage = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length, options);
			var size = GetSizeFromResolution(bitmapImage.Width, bitmapImage.Height, height, 0);
			return Bitmap.CreateScaledBitmap(bitmapImage, size.Width, size.Height, true);
		}

		ImageView ViewFromBitmap(Bitmap bitmap)
		{
			var imageView = new ImageView(this);
			imageView.SetImageBitmap(bitmap);
			// The view is sized to the bitmap's pixels and centered horizontally, so it expects a
			// RelativeLayout parent.
			var p = new RelativeLayout.LayoutParams(bitmap.Width, bitmap.Height);
			p.AddRule(LayoutRules.CenterHorizontal);
			imageView.LayoutParameters = p;
			return imageView;
		}

		Android.Util.Size GetSizeFromResolution(int bitmapWidth, int bitmapHeight, int heightFromLayout)
		{
			var maxScreenRatio = (double)ScreenWidth / (double)ScreenHeight;
			var maxImageRatio = (double)bitmapWidth / (double)bitmapHeight;
			// Fits by height when the screen is at least as wide relative to its height as the
			// image, otherwise by width. With a 1080x1920 screen, a 200x100 image and
			// heightFromLayout 100, the width branch gives 1080*100/313 = 345 (integer division)
			// and a height of 172.
			if (maxScreenRatio >= maxImageRatio)
			{
				var lastScreenHeight = ScreenHeight * heightFromLayout / 313;
				return new Android.Util.Size((int)(lastScreenHeight * maxImageRatio), lastScreenHeight);
			}
			var lastScreenWidth = ScreenWidth * heightFromLayout / 313;
			var lastImageHeight = (int)(lastScreenWidth / maxImageRatio);
			return new Android.Util.Size(lastScreenWidth, lastImageHeight);
		}

		Android.Util.Size GetSizeFromResolution(int bitmapWidth, int bitmapHeight, int heightFromLayout, int maxWidth)
		{
			var resolution = GetSizeFromResolution(bitmapWidth, bitmapHeight, heightFromLayout);
			// A maxWidth of 0 means no cap. Otherwise a wider result is shrunk with its aspect
			// kept, so 345x172 capped at 300 becomes 300x149.
			if (maxWidth != 0)
			{
				if (resolution.Width > maxWidth)
				{
					var maxImageRatio = (double)resolution.Height / (double)resolution.Width;
					var lastImageHeight = (int)(maxWidth * maxImageRatio);
					return new Android.Util.Size(maxWidth, lastImageHeight);
				}
			}
			return resolution;
		}

		private void OnSubmitClicked(object sender, System.EventArgs e)
		{
			// The save is started without being awaited.
			_ = PageLoader.SaveAccountNameAsync(answerInput2.Text, this);
		}
	}
}

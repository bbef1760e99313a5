/*
 * Plays a decrypted XML script as a timed sequence of screen, sound and dialog steps. StartAsync
 * fetches the encrypted bytes, loads a key, decrypts them with a passphrase built from that key
 * and the id, and parses the result. RunAsync walks the root element's children in document order
 * and dispatches on each element name; the walk's boolean result decides between finishing the
 * activity and retrying. Steps that wait for the user share the inputSource field:
 * WaitForInputAsync and ShowChoicesAsync replace and await it, and Continue or SetInput complete
 * it. A choice recurses into the chosen option's element.
 */
using System;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using System.Collections.Generic;
using EvtaVo;

namespace App
{
	sealed class ScriptPlayer
	{
		/// <summary>
		/// Parsed script; RunAsync starts at its root, and choice branches re-enter
		/// ProcessElementAsync on option elements inside it.
		/// </summary>
		XmlDocument document;
		/// <summary>
		/// Pending wait for user input, replaced before each wait; completing the same instance
		/// twice makes SetResult throw InvalidOperationException.
		/// </summary>
		TaskCompletionSource<string> inputSource;

		public ScriptPlayer(string xml)
		{
			document = new XmlDocument();
			// With no resolver, LoadXml does not fetch external resources the script refers to.
			document.XmlResolver = null;
			document.LoadXml(xml);
		}

		private IPageLoader Loader
		{
			// Read on every access, so it returns whatever MainActivity.Instance holds at that
			// moment.
			get => MainActivity.Instance;
		}

		private IActivityEvents ActivityEvents
		{
			get => Loader.ActivityEvents;
		}

		public static async Task<ScriptPlayer> StartAsync(Guid id, string path)
		{
			var data = await ApiClient.FetchBytesAsync(path);
			var key = await ScriptKey.LoadTextAsync();
			// If the decrypted text is not well-formed XML, the constructor's LoadXml throws to
			// the caller.
			var script = await CryptoHelpers.DecryptAsync(data, string.Format(StringResources.ReadString(4141), key, id));

			return new ScriptPlayer(script);
		}

		public async Task RunAsync()
		{
			if (await ProcessElementAsync(document.DocumentElement))
			{
				ActivityEvents.Finish();
			}
			else
			{
				Retry();
			}
		}

		void Retry()
		{
			PageLoader.HandleRetry(Loader, null, EventArgs.Empty);
		}

		async Task<bool> ProcessElementAsync(XmlElement element)
		{
			try
			{
				// Names that match no case fall through the switch, so the walk skips them.
				foreach (XmlNode node in element.ChildNodes)
				{
					var name = node.Name;

					switch (name)
					{
						case var _ when name == StringResources.ReadString(4154):
							{
								ShowFrontImage(node as XmlElement);
								break;
							}
						case var _ when name == StringResources.ReadString(4175):
							{
								ShowShrunkImage(node as XmlElement);
								break;
							}
						case var _ when name == StringResources.ReadString(4182):
							{
								await WaitForInputAsync();

								continue;
							}
						case var _ when name == StringResources.ReadString(4193):
							{
								PlayNamedSound(node as XmlElement);
								break;
							}
						case var _ when name == StringResources.ReadString(4204):
							{
								ActivityEvents.Finish();
								break;
							}
						case var _ when name == StringResources.ReadString(4241):
							{
								// InnerText is a delay in milliseconds; non-numeric text throws
								// FormatException, which the catch below handles.
								await Task.Delay(int.Parse(node.InnerText));
								break;
							}
						case var _ when name == StringResources.ReadString(4252):
							{
								await SpeakAsync(node as XmlElement);
								await Task.Delay(EmbeddedData.ReadInt32(2560));

								break;
							}
						case var _ when name == StringResources.ReadString(4259):
							{
								await ShowMessageAsync(node as XmlElement);
								break;
							}
						case var _ when name == StringResources.ReadString(4270):
							{
								// A successful branch lets this walk continue with the next
								// sibling; otherwise the walk ends here with the configured
								// result.
								if (await ShowChoicesAsync(node as XmlElement)) continue;

								return EmbeddedData.ReadInt32(2588) != 0;
							}
						case var _ when name == StringResources.ReadString(4285):
							{
								return EmbeddedData.ReadInt32(2592) != 0;
							}
					}
				}

				// Result once every child has been handled without an early return.
				return EmbeddedData.ReadInt32(2616) != 0;
			}
			catch (Exception ex)
			{
				// Any failure in a step is reported here; returning false lets RunAsync offer the
				// retry instead of finishing the script.
				await PageLoader.ReportErrorAsync(Loader, ex);

				return EmbeddedData.ReadInt32(2588) != 0;
			}
		}

		void ShowFrontImage(XmlElement element)
		{
			// Invalid Base64 throws FormatException, which ProcessElementAsync catches and
			// reports.
			var data = Convert.FromBase64String(element.InnerText);
			ActivityEvents.ShowImage(data, EmbeddedData.ReadInt32(32) != 0, EmbeddedData.ReadInt32(36) != 0, EmbeddedData.ReadSingle(40));
		}

		void ShowShrunkImage(XmlElement element)
		{
			var data = Convert.FromBase64String(element.InnerText);
			ActivityEvents.ShowImage(data, EmbeddedData.ReadInt32(44) != 0, EmbeddedData.ReadInt32(48) != 0, EmbeddedData.ReadSingle(52));
		}

		async Task WaitForInputAsync()
		{
			inputSource = new TaskCompletionSource<string>();
			// The continue control gets Continue as its callback, which completes this wait with
			// an empty string.
			ActivityEvents.ShowContinue(Continue);

			await inputSource.Task;
		}

		void PlayNamedSound(XmlElement element)
		{
			// The returned task is discarded, so the script moves on without waiting for playback.
			_ = SoundPlayer.PlayAsync(element.InnerText, EmbeddedData.ReadInt32(56) != 0, EmbeddedData.ReadSingle(60));
		}

		async Task<bool> ShowChoicesAsync(XmlElement element)
		{
			// SortedList orders choices by key, not by document order; a duplicate key makes Add
			// throw ArgumentException, which the caller reports.
			var choices = new SortedList<string, XmlElement>();

			// GetElementsByTagName also matches nested descendants, not only direct children.
			foreach (XmlElement option in element.GetElementsByTagName(StringResources.ReadString(4294)))
			{
				choices.Add(option.GetAttribute(StringResources.ReadString(3764)), option);
			}

			ActivityEvents.ShowChoices(choices.Keys, SetInput);

			inputSource = new TaskCompletionSource<string>();
			var choice = await inputSource.Task;

			// A result that is not one of the keys throws KeyNotFoundException.
			return await ProcessElementAsync(choices[choice]);
		}

		async Task SpeakAsync(XmlElement element)
		{
			ActivityEvents.SetSpeaker(element.GetAttribute(StringResources.ReadString(4307)));

			var text = ApplyFormatting(ApplyPlaceholders(element.InnerText));
			var length = EmbeddedData.ReadInt32(2676);

			// Reveals the text in steps: each pass waits, shows a prefix of the current length,
			// then grows it, and the loop stops once the length exceeds the text.
			while (length <= text.Length)
			{
				await Task.Delay(EmbeddedData.ReadInt32(2680));

				ActivityEvents.ShowText(GetVisibleText(text, length));

				length += EmbeddedData.ReadInt32(2692);
			}
		}

		async Task ShowMessageAsync(XmlElement element)
		{
			await Loader.ShowMessage(StringResources.ReadString(4318), ApplyPlaceholders(element.InnerText), StringResources.ReadString(4329), "", "");
		}

		public void SetInput(string input)
		{
			inputSource.SetResult(input);
		}

		string ApplyFormatting(string text)
		{
			return text.Replace(StringResources.ReadString(45), StringResources.ReadString(48));
		}

		string ApplyPlaceholders(string text)
		{
			// The replacements run in this order; the last one inserts the current session's
			// player name.
			return text.Replace(StringResources.ReadString(61), StringResources.ReadString(66)).Replace(StringResources.ReadString(69), StringResources.ReadString(74)).Replace(StringResources.ReadString(77), PageLoader.CurrentSession.PlayerName);
		}

		string GetVisibleText(string text, int length)
		{
			// Substring throws ArgumentOutOfRangeException if start plus length runs past the
			// text.
			var visible = text.Substring(EmbeddedData.ReadInt32(80), length);
			visible = visible.Replace(StringResources.ReadString(90), "");

			while (true)
			{
				var index = visible.IndexOf((char)EmbeddedData.ReadInt32(84));
				if (index == EmbeddedData.ReadInt32(88)) break;
				// Splices out the text around the found marker, and repeats until IndexOf returns
				// the value checked on the line above.
				visible = visible.Substring(EmbeddedData.ReadInt32(92), index - EmbeddedData.ReadInt32(96)) + (index < visible.Length ? visible.Substring(index + EmbeddedData.ReadInt32(100)) : "");
			}

			return visible;
		}

		void Continue()
		{
			inputSource.SetResult("");
		}
	}
}

/*
 * Turns a JSON reply into an ApiResponse and, when the reply's success flag is false, throws a
 * ResponseException carrying the reply's message. That exception maps the message text to an
 * ErrorCode by comparing it against a fixed set of resource strings, each paired with an integer
 * read from embedded data. Because a failed reply throws inside the constructor, callers only get
 * an instance, and read its data through GetValue, when the reply succeeded.
 */
using System;

namespace App
{
	internal sealed class ResponseException : Exception
	{
		public ErrorCode ErrorCode;

		/// <summary>
		/// Comparison is exact, case-sensitive string equality checked in order, and the first
		/// match wins. A message that matches none, including null, falls through to the final
		/// default code. The embedded-data offsets step by four, one entry per message.
		/// </summary>
		public ResponseException(string message) : base(message)
		{
			if (message == StringResources.ReadString(2207))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(920);
			}
			else if (message == StringResources.ReadString(2236))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(924);
			}
			else if (message == StringResources.ReadString(2267))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(928);
			}
			else if (message == StringResources.ReadString(2296))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(932);
			}
			else if (message == StringResources.ReadString(2327))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(936);
			}
			else if (message == StringResources.ReadString(2360))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(940);
			}
			else if (message == StringResources.ReadString(2385))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(944);
			}
			else if (message == StringResources.ReadString(2412))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(948);
			}
			else if (message == StringResources.ReadString(2431))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(952);
			}
			else if (message == StringResources.ReadString(2462))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(956);
			}
			else if (message == StringResources.ReadString(2487))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(960);
			}
			else if (message == StringResources.ReadString(2508))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(964);
			}
			else if (message == StringResources.ReadString(2549))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(968);
			}
			else if (message == StringResources.ReadString(2578))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(972);
			}
			else if (message == StringResources.ReadString(2601))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(976);
			}
			else if (message == StringResources.ReadString(2628))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(980);
			}
			else if (message == StringResources.ReadString(2661))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(984);
			}
			else if (message == StringResources.ReadString(2684))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(988);
			}
			else if (message == StringResources.ReadString(2713))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(992);
			}
			else if (message == StringResources.ReadString(2744))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(996);
			}
			else if (message == StringResources.ReadString(2765))
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(1000);
			}
			else
			{
				ErrorCode = (ErrorCode)EmbeddedData.ReadInt32(1004);
			}
		}

		/// <summary>
		/// Uses the code's name as the message, so this path skips the text lookup entirely.
		/// </summary>
		public ResponseException(ErrorCode code) : base(code.ToString())
		{
			ErrorCode = code;
		}
	}

	internal sealed class ApiResponse
	{
		public bool Success;
		public string Message;
		public Newtonsoft.Json.Linq.JObject Data;

		public ApiResponse(string json)
		{
			// Both fields get defaults that parsing overwrites at once. If Parse throws on
			// malformed JSON, no instance is produced.
			Success = EmbeddedData.ReadInt32(1008) != 0;
			Message = "";
			Newtonsoft.Json.Linq.JObject reply = Newtonsoft.Json.Linq.JObject.Parse(json);
			// Value<T> yields the default for an absent key, so a reply without the success key
			// counts as failure and throws.
			Success = reply.Value<bool>(StringResources.ReadString(2800));
			Message = reply.Value<string>(StringResources.ReadString(2815));
			// Data is null when the reply has no such key.
			Data = reply.Value<Newtonsoft.Json.Linq.JObject>(StringResources.ReadString(2834));
			if (!Success)
			{
				throw new ResponseException(Message);
			}
		}

		public T GetValue<T>(string key)
		{
			// Looks the key up only in the data object, not at the reply's top level.
			return Data.Value<T>(key);
		}
	}
}

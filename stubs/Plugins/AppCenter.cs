// Stand-in for Microsoft.AppCenter: Start has nothing to connect to; Analytics.TrackEvent prints the event.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace Microsoft.AppCenter
{
	public static class AppCenter
	{
		public static void Start(string appSecret, params Type[] services)
		{
		}
	}
}

namespace Microsoft.AppCenter.Analytics
{
	public static class Analytics
	{
		public static void TrackEvent(string name, IDictionary<string, string> properties = null)
		{
			string details = properties == null || properties.Count == 0
				? ""
				: " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
			ConsoleHost.Print(ConsoleHost.OneLine("analytics: " + name + details));
		}
	}
}

namespace Microsoft.AppCenter.Crashes
{
	/// <summary>
	/// Empty here. The real class has crash-reporting members.
	/// </summary>
	public static class Crashes
	{
	}
}

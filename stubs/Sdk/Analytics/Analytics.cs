// Stand-in for the analytics plugin (namespace UnityEngine.AnalyticsDLL, class Analytics): events and page
// views are logged, nothing is sent. The class sits in UnityEngine so that scripts importing only UnityEngine
// find it too; the plugin's namespace holds the log line's format.
using System.Linq;

namespace UnityEngine
{
	public static class Analytics
	{
		public static void logEvent(params object[] fields) { Debug.Log(AnalyticsDLL.Entry.Line("event", fields)); }
		public static void logPageView(string page, string detail) { Debug.Log(AnalyticsDLL.Entry.Line("page view", page, detail)); }
	}
}

namespace UnityEngine.AnalyticsDLL
{
	static class Entry
	{
		internal static string Line(string kind, params object[] fields) { return "Analytics " + kind + ": " + string.Join(" / ", fields.Select(f => f.ToString())); }
	}
}

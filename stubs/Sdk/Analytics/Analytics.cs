// Stand-in for the analytics plugin (namespace UnityEngine.AnalyticsDLL, class Analytics): events and page
// views are logged, nothing is sent. The class sits in UnityEngine so that scripts importing only UnityEngine
// find it too; the plugin's namespace holds only what makes its import resolve.
using System.Linq;

namespace UnityEngine
{
	public static class Analytics
	{
		public static void logEvent(params object[] fields) { Debug.Log("Analytics event: " + string.Join(" / ", fields.Select(f => f.ToString()))); }
		public static void logPageView(string page, string detail) { Debug.Log("Analytics page view: " + page + " / " + detail); }
	}
}

namespace UnityEngine.AnalyticsDLL { static class Imported { } }

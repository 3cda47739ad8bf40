// Stand-in for the LmMob offer wall's Java class com.lmmob.wall.sdk.demo.LmmobUnity, which
// LmMobAndroidConnector reaches through AndroidJavaClass/AndroidJavaObject: an ad service holding the points
// offers earned. It credits none unless a test's own call (Credit) gives some.
using UnityEngine;

namespace com.lmmob.wall.sdk.demo
{
	public class LmmobUnity
	{
		static int points;

		/// <summary>Test only: the wall credits points, as a completed offer would.</summary>
		public static void Credit(int earned) { points += earned; }

		public static LmmobUnity getInstance(string secret)
		{
			Debug.Log("LmMob: wall for app " + secret);
			return new LmmobUnity();
		}

		public void showOfferWall() { Debug.Log("LmMob: offer wall shown, " + points + " points earned"); }
		public void showMessageByDeveloper() { Debug.Log("LmMob: developer ad shown"); }
		public int getPoints() { return points; }

		public bool substractPoints(int spent)
		{
			if (spent > points) return false;
			points -= spent;
			return true;
		}
	}
}

// Area "sdk": job 31 (PlayHaven badge, LmMob offer wall points) through the first commit's own scripts on
// the main menu the start builds; the ad and social services are the stand-ins under stubs/Sdk.
using System.Collections;
using UnityEngine;
using Xunit;

public class SdkTests : GameTest
{
	/// <summary>A notifier whose count sits on a badge of its own.</summary>
	static PlayHavenNotifierView Notifier(out GameObject badge)
	{
		badge = SceneKit.Make("Badge", null);
		PlayHavenNotifierView view = SceneKit.Add<PlayHavenNotifierView>("PlayHaven");
		view.badgeText = SceneKit.Add<TextMesh>("Count", badge.transform);
		view.hideBadge();
		return view;
	}

	static Hashtable Notification(string type, string value)
	{
		Hashtable n = new Hashtable { { "type", type } };
		if (value != null) n["value"] = value;
		return new Hashtable { { "notification", n } };
	}

	static int Points() { return PrefsWriter.GetValueCS<int>("L.U.P.", 0); }

	[Fact]
	public void Job31_PlayHavenBadge_ShowsTheCountWhileItsButtonIsShown()
	{
		MainMenuView menu = OpenMainMenu();
		GameObject badge;
		PlayHavenNotifierView view = Notifier(out badge);
		GameObject host = menu.buttonSinglePlayer.gameObject;

		host.active = true;
		view.HandleSuccess(Notification("badge", "3"));
		Assert.True(badge.active);
		Assert.Equal("3", view.badgeText.text);
		Assert.True(view.ValueSet);

		// behind another screen the count is kept for later, the badge hidden
		host.active = false;
		view.HandleSuccess(Notification("badge", "4"));
		Assert.False(badge.active);
		Assert.Equal("4", view.badgeText.text);
		Assert.True(view.ValueSet);

		host.active = true;
		view.HandleSuccess(Notification("badge", "0"));
		Assert.False(badge.active);
		Assert.False(view.ValueSet);
	}

	[Fact]
	public void PlayHavenBadge_OtherOrBrokenResponsesHideIt()
	{
		MainMenuView menu = OpenMainMenu();
		GameObject badge;
		PlayHavenNotifierView view = Notifier(out badge);
		menu.buttonSinglePlayer.gameObject.active = true;

		view.HandleSuccess(Notification("badge", "2"));
		view.HandleSuccess(Notification("badge", null));
		Assert.False(badge.active);
		Assert.True(view.ValueSet); // the error handler leaves it as it was

		view.HandleSuccess(Notification("badge", "2"));
		view.HandleSuccess(Notification("more_games", "5"));
		Assert.False(badge.active);
		Assert.False(view.ValueSet);

		view.HandleSuccess(Notification("badge", "2"));
		view.HandleSuccess(new Hashtable());
		Assert.False(badge.active);
		Assert.False(view.ValueSet);
	}

	[Fact]
	public void Job31_LmMobOfferWall_PointsOnlyFromTheWallsOwnReport()
	{
		MainMenuView menu = OpenMainMenu();
		LmMobAndroidConnector wall = SceneKit.Add<LmMobAndroidConnector>("LmMob");
		LmmobAdapter adapter = SceneKit.Add<LmmobAdapter>("LmmobAdapter");
		menu.popUpWindow.gameObject.SetActiveRecursively(false);
		int before = Points();

		// this build has the wall off: it reports -1 and nothing is credited
		wall.ShowOfferWall();
		wall.Check4Points();
		Engine.Step(105);
		Assert.Equal(-1, wall.GetPoints());
		Assert.Equal(before, Points());
		Assert.False(menu.popUpWindow.gameObject.active);

		// the test's own call: the wall reports a score of 2.6, credited rounded
		adapter.ImmobViewQueryScore("2.6");
		Engine.Step(1);
		Assert.Equal(before + 3, Points());
		Assert.Equal((before + 3).ToString(), menu.availablePoints.text);
		Assert.True(menu.popUpWindow.gameObject.active);
	}

	[Fact]
	public void LmMobScoreReport_OneOrLessOrUnreadableCreditsNothing()
	{
		OpenMainMenu();
		LmmobAdapter adapter = SceneKit.Add<LmmobAdapter>("LmmobAdapter");
		int before = Points();
		adapter.ImmobViewQueryScore("1");
		adapter.ImmobViewQueryScore("lots");
		Assert.Equal(before, Points());
	}

	[Fact]
	public void LmMobScoreReport_OnADeviceWithCommaDecimals_CreditsTheScoreRounded()
	{
		OpenMainMenu();
		LmmobAdapter adapter = SceneKit.Add<LmmobAdapter>("LmmobAdapter");
		int before = Points();
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try { adapter.ImmobViewQueryScore("2.6"); }
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		Assert.Equal(before + 3, Points());
	}
}

// Area "sdk": job 31 (PlayHaven badge, LmMob offer wall points) through the first commit's own scripts on
// the main menu the start builds; the ad and social services are the stand-ins under stubs/Sdk.
using System.Collections;
using com.lmmob.wall.sdk.demo;
using UnityEngine;
using Xunit;

public class SdkTests : GameTest
{
	static MainMenuView BootMenu()
	{
		Program.Boot(null);
		Engine.LoadLevelNow(0, false);
		Engine.Step(1);
		return MainMenuView.Instance;
	}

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
		MainMenuView menu = BootMenu();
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
		MainMenuView menu = BootMenu();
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
	public void Job31_LmMobOfferWall_CreditsOnlyThePointsTheWallGave()
	{
		MainMenuView menu = BootMenu();
		bool wasOn = GConst.UseChineseLmMob;
		GConst.UseChineseLmMob = true;
		try
		{
			LmMobAndroidConnector wall = SceneKit.Add<LmMobAndroidConnector>("LmMob");
			menu.popUpWindow.gameObject.SetActiveRecursively(false);
			int before = Points();

			wall.ShowOfferWall();
			Engine.Step(105);
			Assert.Equal(before, Points());
			Assert.False(menu.popUpWindow.gameObject.active);

			// the test's own offer completed: 5 points on the wall
			LmmobUnity.Credit(5);
			wall.ShowOfferWall();
			Engine.Step(105);
			Assert.Equal(before + 5, Points());
			Assert.True(menu.popUpWindow.gameObject.active);
			Assert.Equal(0, wall.GetPoints()); // taken off the wall, so never paid twice
		}
		finally { GConst.UseChineseLmMob = wasOn; }
	}

	[Fact]
	public void LmMobScoreCallback_CreditsOnlyReadableScoresAboveOne()
	{
		MainMenuView menu = BootMenu();
		LmmobAdapter adapter = SceneKit.Add<LmmobAdapter>("LmmobAdapter");
		int before = Points();

		adapter.ImmobViewQueryScore("1");
		adapter.ImmobViewQueryScore("lots");
		Assert.Equal(before, Points());

		adapter.ImmobViewQueryScore("2.6");
		Assert.Equal(before + 3, Points());
		Assert.Equal((before + 3).ToString(), menu.availablePoints.text);
	}
}

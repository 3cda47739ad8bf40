// Job 32: the small scripts, each on its own objects as a scene holds them.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests each small scene script by building just the objects it reads, adding the script, and
/// stepping the engine a counted number of frames before reading back what it changed. Most tests
/// use Make, which creates a named object with the listed extra components and adds the script
/// last. The radar test instead boots the program and loads a level, since the dot needs a real
/// camera and a spawned muffin. The counted frames are the timing under test: each check sits just
/// before or just after the moment a script should act.
/// </summary>
public class SmallScriptsTests : GameTest
{
	/// <summary>
	/// The extra components are added with the object and T only afterwards, so T finds them on its
	/// object as soon as it is added.
	/// </summary>
	static T Make<T>(string name, params System.Type[] more) where T : Component
	{
		GameObject go = SceneKit.Make(name, null, more);
		return go.AddComponent<T>();
	}

	[Fact]
	public void Job32_AutoAnimationPlayer_PlaysOnEnableAndHidesAtTheClipsEnd()
	{
		GameObject go = SceneKit.Make("Effect", null, typeof(Animation));
		// The clip lasts 0.5 seconds; the object must still be active after 20 steps and inactive
		// after 30, which brackets the moment the script hides it at the clip's end.
		go.animation.clip = new AnimationClip { name = "Pop", length = 0.5f };
		go.AddComponent<AutoAnimationPlayer>();
		Assert.True(go.animation.IsPlaying("Pop"));
		Engine.Step(20);
		Assert.True(go.active);
		Engine.Step(10);
		Assert.False(go.active);
	}

	[Fact]
	public void Job32_ConstantWorldRotation_IgnoresTheParentsRotation()
	{
		Transform parent = SceneKit.Make("Parent", null).transform;
		// A plain child would take on this 90 degree turn about z; after one frame the child must
		// be within 0.1 degree of a half turn about y, whatever the parent does.
		parent.rotation = Quaternion.Euler(0, 0, 90);
		ConstantWorldRotation c = Make<ConstantWorldRotation>("Child");
		c.transform.parent = parent;
		Engine.Step(1);
		Assert.True(Quaternion.Angle(Quaternion.Euler(0, 180, 0), c.transform.rotation) < 0.1f);
	}

	[Fact]
	public void Job32_UVoffset_ScrollsOnlyWhileVisible()
	{
		// A camera is made so the renderer can count as visible; without one the offset would
		// never move.
		MakeCamera();
		UVoffset uv = Make<UVoffset>("Water", typeof(MeshRenderer));
		Material m = uv.renderer.material;
		Engine.Step(10);
		Vector2 seen = m.GetTextureOffset("_MainTex");
		Assert.True(seen.x > 0);
		// Moving to x = 500 takes the object out of view; the two steps let that register before
		// the offset is sampled, and the unchanged value after ten more shows scrolling stopped,
		// however far it had moved.
		uv.transform.position = new Vector3(500, 0, 0);
		Engine.Step(2);
		Vector2 hidden = m.GetTextureOffset("_MainTex");
		Engine.Step(10);
		Assert.Equal(hidden, m.GetTextureOffset("_MainTex"));
	}

	[Fact]
	public void Job32_DestroyOnLowEndDevice_KeepsTheObjectOnThisFastDevice()
	{
		DestroyOnLowEndDevice d = Make<DestroyOnLowEndDevice>("Decor");
		Engine.Step(1);
		// A destroyed Unity object converts to false, so true after a frame means the script left
		// it in place.
		Assert.True(d.gameObject);
	}

	[Fact]
	public void Job32_RadarDot_ShowsTheMuffinOffScreenAtTheBorderOnItsSide()
	{
		Program.Boot();
		new PrefsKeeper().SetValueCS<bool>("noob at device", false);
		Engine.LoadLevelNow(3, false);
		UntilPlaying();
		// The first pooled muffin is used once the game has made it active, so the dot found for
		// it follows a live target.
		Transform muffin = Instantiator.Instance.muffinPools[0][0].transform;
		Until(() => muffin.gameObject.active);
		RadarDot dot = UnityEngine.Object.FindObjectsOfType<RadarDot>().Single(d => d.target == muffin);
		Camera cam = Camera.main;
		// Twenty units to the right at a depth of twenty puts the muffin out of view, so the dot
		// must show beyond 0.9 of the screen width; straight ahead it is in view and the dot
		// hides.
		muffin.position = cam.transform.position + new Vector3(20, 0, 20);
		Engine.Step(2);
		Assert.True(dot.renderer.enabled);
		Assert.True(cam.WorldToViewportPoint(dot.transform.position).x > 0.9f);
		muffin.position = cam.transform.position + new Vector3(0, 0, 20);
		Engine.Step(2);
		Assert.False(dot.renderer.enabled);
	}

	[Fact]
	public void Job32_DoubleRainbow_SweepsBothRainbowsThenHides()
	{
		DoubleRainbow r = Make<DoubleRainbow>("Rainbow");
		r.RainbowRenderer = new Renderer[] { SceneKit.Add<MeshRenderer>("R0", r.transform), SceneKit.Add<MeshRenderer>("R1", r.transform) };
		r.CloudAnimation = new Animation[] { SceneKit.Add<Animation>("C0", r.transform), SceneKit.Add<Animation>("C1", r.transform) };
		// After 30 steps the second cloud is already shown and the first rainbow's offset is below
		// 0.48; by 95 steps the whole object and its first cloud are hidden.
		r.Animate();
		Engine.Step(30);
		Assert.True(r.CloudAnimation[1].gameObject.active);
		Assert.True(r.RainbowRenderer[0].material.GetTextureOffset("_MainTex").x < 0.48f);
		Engine.Step(65);
		Assert.False(r.gameObject.active);
		Assert.False(r.CloudAnimation[0].gameObject.active);
	}

	[Fact]
	public void Job32_Thunderstrike_FlashesAndReturnsToTheInitialColours()
	{
		Thunderstrike t = SceneKit.Make("Sky", null, typeof(Animation)).AddComponent<Thunderstrike>();
		Material dark = new Material(), light = new Material();
		t.materials2Darken = new[] { dark }; t.materials2Lighten = new[] { light };
		t.targetDarkColor = new Color(0.2f, 0.2f, 0.2f); t.targetLightColor = Color.white;
		t.soundThunder = new AudioClip { name = "Thunder" };
		Engine.Load(() => { }); // Awake ran at AddComponent with empty arrays: set the colours as a scene would
		t.ResetLightningMaterials();
		// The colour is read after the reset, so the last check compares against the initial
		// colour rather than whatever the new material held.
		Color before = dark.color;
		t.StartLightShow();
		Assert.True(t.animation.IsPlaying("Lightning"));
		t.ShowLightningEffect();
		// Nine steps into the flash the dark material's blue has dropped and the light one's has
		// passed 0.44; twenty steps later the dark colour must equal its initial value exactly.
		Engine.Step(9);
		Assert.True(dark.color.b < before.b && light.color.b > 0.44f);
		Engine.Step(20);
		Assert.Equal(before, dark.color);
	}

	[Fact]
	public void Job32_StickyFireTrails_FollowsTheEnemyUntilItIsGone()
	{
		Transform enemy = SceneKit.Make("Enemy", null).transform;
		StickyFireTrails fire = Make<StickyFireTrails>("Fire", typeof(ParticleEmitter));
		fire.SpawnFireEffect(enemy);
		// The enemy moves after the effect is attached, so the match after one frame shows the
		// fire tracks it each frame rather than only at spawn.
		enemy.position = new Vector3(3, 1, 0);
		Engine.Step(1);
		Assert.Equal(enemy.position + fire.spawnOffset, fire.transform.position);
		enemy.gameObject.active = false;
		Engine.Step(1);
		Assert.False(fire.gameObject.active);
	}

	[Fact]
	public void Job32_LevelStars_FillsTheFirstCountStars()
	{
		LevelStars s = Make<LevelStars>("Stars");
		s.stars = Enumerable.Range(0, 5).Select(i => (Renderer)SceneKit.Add<MeshRenderer>("Star" + i, s.transform)).ToArray();
		s.starFullMaterial = new Material { name = "full" }; s.starEmptyMaterial = new Material { name = "empty" };
		s.SetStarsCount(3);
		Assert.Equal(new[] { "full", "full", "full", "empty", "empty" }, s.stars.Select(r => r.sharedMaterial.name));
		// Six is more than the five stars: the call must not throw, and the third star stays full.
		s.SetStarsCount(6);
		Assert.Equal("full", s.stars[2].sharedMaterial.name);
	}

	[Fact]
	public void Job32_LoadWWWAudioClip_PlaysTheLocalFile()
	{
		string dir = Path.Combine(Path.GetTempPath(), "www-test");
		Directory.CreateDirectory(dir);
		byte[] wav = new byte[44 + 8000];
		"RIFF"u8.CopyTo(wav);
		// The buffer is otherwise zero; the two-second clip length asserted at the end depends on
		// these header values.
		System.BitConverter.GetBytes(8000).CopyTo(wav, 24);
		System.BitConverter.GetBytes(4000).CopyTo(wav, 28);
		File.WriteAllBytes(Path.Combine(dir, "MenuTheme.wav"), wav);
		Application.dataPath = dir;
		LoadWWWAudioClip l = Make<LoadWWWAudioClip>("Music", typeof(AudioSource));
		// The name starts with a slash because it is appended straight to the data path, as the
		// file URL checked in the log shows.
		l.audioFileName = "/MenuTheme.wav";
		Engine.Step(2);
		// the data path's first folder stays in the path, not taken for a host
		Assert.Contains("Log: file://" + dir + "/MenuTheme.wav", Log);
		Assert.Contains("WWW Ok!", string.Join("\n", Log));
		Assert.True(l.audio.isPlaying);
		Assert.Equal(2f, l.audio.clip.length, 2);
	}

	[Fact]
	public void Job32_CurrencyTable_MapsOneSymbolToItsCode()
	{
		// The euro sign maps to its code, while the dollar sign and a two-character string come
		// back unchanged.
		Assert.Equal("EUR", CurrencyTable.GetSymbolStringforCurrency("\u20ac"));
		Assert.Equal("$", CurrencyTable.GetSymbolStringforCurrency("$"));
		Assert.Equal("\u00a3\u00a3", CurrencyTable.GetSymbolStringforCurrency("\u00a3\u00a3"));
	}
}

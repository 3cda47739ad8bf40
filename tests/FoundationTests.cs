// Foundation (settings, prefs, texts, sound, helpers, pools): the jobs that rest on them (jobs.md numbers).
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Tests of the helpers that the menu and gameplay rest on: texts, prefs keys, IP checks, timed
/// messages, pools and sound. Each test starts from the engine and prefs that GameTest's
/// constructor resets.
/// </summary>
public class FoundationTests : GameTest
{
	[Fact]
	public void Job6_LanguageSwitch_ShowsTheKeptTextsInTheNewLanguage()
	{
		// These are declared outside the load lambda so that the asserts after Engine.Load can
		// reach the objects it made.
		TextMesh popupText = null, status = null, count = null;
		Engine.Load(() =>
		{
			popupText = SceneKit.Add<TextMesh>("popupText");
			popupText.text = "TAP_TO_START";
			status = SceneKit.Add<TextMesh>("status");
			count = SceneKit.Add<TextMesh>("count");
		});
		// As PopUpSystem registers a popup it made; SetText with a key, and with a text of the caller's.
		popupText.gameObject.AddNewTextMeshesToLanguageUpdates();
		// "SERVER_FULL" is a key, so status shows its translation. The true flag on count makes
		// "3" stay as given in both languages below, rather than being looked up.
		status.SetText("SERVER_FULL");
		count.SetText("3", true);
		Assert.Equal("Tap to start", popupText.text);
		Assert.Equal("The server is full.", status.text);
		Assert.Equal("3", count.text);

		int sender = -1;
		// The handler casts the sender to int, and the assert further down expects the numeric
		// value of the SystemLanguage that was just loaded.
		Language.Instance.onFinishedUpdatingTexts += (s, e) => sender = (int)s;
		Language.Instance.LoadLanguage(SystemLanguage.German);
		Assert.Equal("Tippe zum Starten", popupText.text);
		Assert.Equal("Der Server ist voll.", status.text);
		Assert.Equal("3", count.text);
		Assert.Equal((int)SystemLanguage.German, sender);

		// The choice is kept for the next start; a language with no texts falls back to English.
		Object.DestroyImmediate(Language.Instance.gameObject);
		// Reading Language.Instance after its object was destroyed still reports German, so the
		// choice outlives the object that made it.
		Assert.Equal(SystemLanguage.German, Language.Instance.CurrentLanguage);
		// French has no texts here, so CurrentLanguage falls back to English, and GetText of
		// "Purchase failed" returns that same string.
		Language.Instance.LoadLanguage(SystemLanguage.French);
		Assert.Equal(SystemLanguage.English, Language.Instance.CurrentLanguage);
		Assert.Equal("Purchase failed", Language.Instance.GetText("Purchase failed"));
	}

	[Fact]
	public void Job22_Progress_KeptPerSlotAndPlayerMode_SharedByPrefsWriterAndPrefsKeeper()
	{
		// The slot has to be written first, because the CS and CSPM keys below are built from it.
		// For example, TOTAL_COUNT in slot 1 and mode 2 lands on "TOTAL_COUNTSlot_1_Mode_2".
		PrefsWriter.SetValue("CharacterSlot", 1);
		// PlayerMode is itself stored per slot, so it belongs to slot 1.
		PrefsWriter.SetValueCS("PlayerMode", 2);
		PrefsWriter.SetValueCSPM("TOTAL_COUNT", 42);
		PrefsWriter.SetValueCS("L.U.P.", 5);
		PrefsKeeper keeper = new PrefsKeeper();
		Assert.Equal(42, keeper.MuffinCount);
		Assert.Equal(5, keeper.LevelUpPoints);
		// Nothing was written for the player level, so the keeper reports the default of 1.
		Assert.Equal(1, keeper.PlayerLevel);
		// The key the slot summary in the options reads.
		Assert.Equal(42, PrefsWriter.GetValue("TOTAL_COUNTSlot_1_Mode_2", 0));

		// The keeper's setters write through to the same CSPM keys that PrefsWriter reads back
		// below.
		keeper.PlayerLevel = 7;
		keeper.SetLevelUnlock("LevelUnlocked3", true);
		Assert.Equal(7, PrefsWriter.GetValueCSPM("PLAYER_LEVEL", 1));
		Assert.True(PrefsWriter.GetValueCSPM("LevelUnlocked3", false));
		Assert.True(keeper.GetLevelUnlock("LevelUnlocked3"));

		// Another player mode and another slot start from nothing.
		PrefsWriter.SetValueCS("PlayerMode", 0);
		// Mode 0 in slot 1 has no TOTAL_COUNT. L.U.P. is kept per slot and not per mode, so moving
		// to slot 0 is what empties it.
		Assert.Equal(0, PrefsWriter.GetValueCSPM("TOTAL_COUNT", 0));
		PrefsWriter.SetValue("CharacterSlot", 0);
		Assert.Equal(0, PrefsWriter.GetValueCS("L.U.P.", 0));

		// A mode's progress is the share of levels 1 to 7 open in it.
		for (int i = 1; i <= 7; i++) PrefsWriter.SetValue(PrefsWriter.KeyCS("LevelUnlocked" + i) + "_Mode_3", true);
		Assert.Equal(100, PlayerModeTools.GetGameModeProgress(3));
		Assert.Equal(0, PlayerModeTools.GetGameModeProgress(0));
	}

	[Fact]
	public void Job22_CharacterUnlock_TheWritersKeyIsTheKeyTheThumbsAndTipsRead()
	{
		// GamePlayController writes "CharacterUnlocked" + the type; the loading tips read CHARACTER_NAMES by index.
		for (int i = 0; i < 16; i++) Assert.Equal(((PlayerType.CharacterType)i).ToString(), GConst.CHARACTER_NAMES[i]);
		// The thumbs below expect the unlock written here to open Mage and to leave Knight locked.
		new PrefsKeeper().SetCharacterUnlock("CharacterUnlocked" + GConst.UNLOCK_ORDER[2], true);

		CharacterThumb unlocked = null, locked = null;
		Engine.Load(() =>
		{
			unlocked = Thumb(PlayerType.CharacterType.Mage);
			locked = Thumb(PlayerType.CharacterType.Knight);
		});
		// An unlocked thumb shows its colored renderer with the texture named after the type. A
		// locked one shows the sketch, whose texture is the type name followed by "_Sketch".
		Assert.True(unlocked.thumbColored.renderer.enabled);
		Assert.False(unlocked.thumbSketch.renderer.enabled);
		Assert.Equal("Mage", unlocked.thumbColored.renderer.material.mainTexture.name);
		Assert.True(locked.thumbSketch.renderer.enabled);
		Assert.Equal("Knight_Sketch", locked.thumbSketch.renderer.material.mainTexture.name);
	}

	/// <summary>
	/// Builds a CharacterThumb with two MeshRenderer children, one colored and one sketch. Both
	/// callers run it inside Engine.Load.
	/// </summary>
	static CharacterThumb Thumb(PlayerType.CharacterType type)
	{
		CharacterThumb thumb = SceneKit.Add<CharacterThumb>("thumb" + type);
		thumb.characterType = type;
		thumb.thumbColored = SceneKit.Make("colored", thumb.transform, typeof(MeshRenderer));
		thumb.thumbSketch = SceneKit.Make("sketch", thumb.transform, typeof(MeshRenderer));
		return thumb;
	}

	[Fact]
	public void Job11_IsValidIP_TakesOnlyFourNumbersUpTo255()
	{
		Assert.True("192.168.255.0".IsValidIP());
		// The list covers three fields, 256, an empty field, letters and 1000. Passing bad as the
		// assert message makes a failure name the string that slipped through.
		foreach (string bad in new[] { "1.2.3", "256.1.1.1", "1..2.3", "a.b.c.d", "1.2.3.1000" })
			Assert.False(bad.IsValidIP(), bad);
	}

	[Fact]
	public void Job10_DisplayTextMessage_ClearsAfterItsTimeUnlessReplaced()
	{
		TextMesh message = null;
		Engine.Load(() => message = SceneKit.Add<TextMesh>("message"));
		// DisplayTextMessage takes a MonoBehaviour owner. An IndexedPoolItem added to the same
		// object serves as that owner.
		MonoBehaviour owner = message.gameObject.AddComponent<IndexedPoolItem>();
		message.DisplayTextMessage(owner, 1f, "SERVER_FULL");
		Assert.Equal("The server is full.", message.text);
		// At 50 frames a second, 45 frames is 0.9 s, which is still inside the 1 s given. The 10
		// more frames after it reach 1.1 s, and the text is emptied.
		Engine.Step(45);
		Assert.Equal("The server is full.", message.text);
		Engine.Step(10);
		Assert.Equal("", message.text);

		message.DisplayTextMessage(owner, 1f, "SERVER_FULL");
		// The newer SetText replaces the message, and 55 frames (1.1 s) later it is still there,
		// so the timed clear does not wipe a text it did not set.
		message.SetText("WAITING_FOR_CLIENT");
		Engine.Step(55);
		Assert.Equal("Waiting for a player to join...", message.text);
	}

	[Fact]
	public void Job15_ObjectPool_GivesTheInactiveItemsInTurnThenNull()
	{
		Transform parent = null;
		Engine.Load(() =>
		{
			parent = SceneKit.Make("pool", null).transform;
			// Three children are made inactive inside the load, before the pool is built over the
			// parent below.
			foreach (Transform t in SceneKit.Children(parent, "item", 3, typeof(IndexedPoolItem))) t.gameObject.active = false;
		});
		ObjectPool<IndexedPoolItem> pool = new ObjectPool<IndexedPoolItem>(parent);
		Assert.Equal(3, pool.Items.Count);
		// PoolIndex equals each item's position in the pool.
		Assert.Equal(2, pool[2].PoolIndex);
		for (int i = 0; i < 3; i++)
		{
			// Each call hands out the first inactive item. Activating it is what makes the next
			// call move on to the following one.
			IndexedPoolItem item = pool.GetNextObject();
			Assert.Same(pool[i], item);
			item.gameObject.active = true;
		}
		// With every item active the pool has nothing to give. Deactivating item 1 makes it the
		// next one handed out.
		Assert.Null(pool.GetNextObject());
		pool[1].gameObject.active = false;
		Assert.Same(pool[1], pool.GetNextObject());
	}

	[Fact]
	public void Job5_SoundOption_SilencesEffectsAndLoops()
	{
		AudioClip clip = AudioClip.Create("hit", 1f), loop = AudioClip.Create("loop", 1f);
		AudioSource source = null;
		Engine.Load(() => source = SceneKit.Add<AudioSource>("source"));
		try
		{
			AudioUtils.SfxOn = false;
			AudioUtils.PlayClipAtPoint(clip, Vector3.zero);
			AudioUtils.PlayLoopingSound(source, loop);
			// With SfxOn false, no one-shot object is created and the loop source never starts.
			Assert.DoesNotContain(Engine.Objects, g => g.name == "One shot audio");
			Assert.False(source.isPlaying);

			AudioUtils.SfxOn = true;
			AudioUtils.PlayClipAtPoint(clip, Vector3.zero);
			Assert.Contains(Engine.Objects, g => g.name == "One shot audio");
			AudioUtils.PlayLoopingSound(source, loop);
			AudioUtils.PlayLoopingSound(source, loop);
			// A second PlayLoopingSound with the same clip on a playing source adds no second
			// play.
			Assert.Single(source.played);
			// Stopping with a clip other than the one looping leaves the source playing; only the
			// matching clip stops it.
			AudioUtils.StopLoopingSound(source, clip);
			Assert.True(source.isPlaying);
			AudioUtils.StopLoopingSound(source, loop);
			Assert.False(source.isPlaying);
		}
		finally
		{
			// SfxOn is static, so it is restored here; otherwise later tests would start silent.
			AudioUtils.SfxOn = true;
		}
	}

	[Fact]
	public void Job21_Music_FadesOnRealTimeWhilePaused_AndStaysOffWhenSwitchedOff()
	{
		MusicManager music = null;
		Engine.Load(() =>
		{
			music = SceneKit.Add<MusicManager>("music");
			music.music = music.gameObject.AddComponent<AudioSource>();
			music.music.clip = AudioClip.Create("theme", 60f);
		});
		try
		{
			music.StartMusic();
			// With timeScale 0, the fade still reaches pauseVolume within 60 frames, which shows
			// that it runs on real time.
			Time.timeScale = 0;
			music.StartCoroutine("FadePauseMusic");
			Engine.Step(60);
			Assert.Equal(music.pauseVolume, music.music.volume);
			// Resume: started by name as GamePlayController does, back to full volume on real time.
			music.StopCoroutine("FadePauseMusic");
			// StopCoroutine by name only stops coroutines that were started by name, which is why
			// the string forms are used on both sides.
			music.StartCoroutine("FadeGameplayMusic", true);
			Engine.Step(60);
			Assert.Equal(1f, music.music.volume);
			Assert.True(music.music.isPlaying);

			// With MusicOn false, stopping the music and fading in with false leaves the source
			// silent.
			MusicManager.MusicOn = false;
			music.StopMusic();
			music.StartCoroutine("FadeGameplayMusic", false);
			Engine.Step(5);
			Assert.False(music.music.isPlaying);
		}
		finally
		{
			// MusicOn is static and is restored here for the tests that follow.
			MusicManager.MusicOn = true;
		}
	}
}

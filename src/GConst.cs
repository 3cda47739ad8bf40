using System;
using UnityEngine;

/// <summary>
/// Build flags and game data. These are the values of the plain full desktop build: no demo, no
/// Chinese, Korean or third-party store build, PC/Mac input without touch.
/// </summary>
public static class GConst {
	
	#region build flags
	public static bool DemoBuild = false;
	public static bool KoreanOnlyBuild = false;
	public static bool ChineseOnlyBuild = false;
	public static bool ChinaMobile = false;
	public static bool UseChineseLmMob = false;
	public static bool Use3rdPartyAppStores = false;
	public static bool UseAmazonIAP = false;
	public static bool UseTheAppsInKoreanBuild = false;
	public static bool UseNearMe = false;
	public static bool UseOpenfeint = true;
	public static bool UseFacebookIntegration = false;
	public static bool UseCoopMultiplayer = true;
	public static bool IsTouch = false;
	public static bool IsPcMac = true;
	
	/// <summary>
	/// Demo limits hold in a demo build until the matching purchase clears the pref.
	/// </summary>
	public static bool DemoModeLevels {
		get { return DemoBuild && PrefsWriter.GetValue("DEMO_MODE_LVLS", true); }
	}
	
	public static bool DemoModeCharacters {
		get { return DemoBuild && PrefsWriter.GetValue("DEMO_MODE_CHARACTERS", true); }
	}
	
	/// <summary>
	/// "R.I.P." is written by ConditionalCompile.CheckSecurity: set while the licence is refused.
	/// </summary>
	public static bool DemoOrPirated {
		get { return DemoBuild || PrefsWriter.GetValue("R.I.P.", false); }
	}
	#endregion
	
	#region game data
	/// <summary>
	/// By level index; level index i is scene i + 2 and the scene carries this name.
	/// </summary>
	public static readonly string[] LEVEL_NAMES = { "Bridge", "Forest", "Graveyard", "WindMill", "Castle", "GhostTown", "Christmas", "LavaPit", "Beanstalk" };
	public static readonly float[] LEVEL_DIFFICULTY_XP_MULTIPLIER = { 0.5f, 1f, 1.25f, 1.5f, 1.75f, 2f, 1.5f, 2.5f, 1f };
	/// <summary>
	/// By level index: the player level that unlocks the level (the first is open from the start).
	/// </summary>
	public static readonly int[] LEVELS_UNLOCK_AT_PLAYERLEVEL = { 1, 3, 5, 8, 11, 14, 17, 20, 25 };
	/// <summary>
	/// Monsters each level adds to the loading tips, for levels 1 to 8 (level 0 has MonsterType 0 and 1).
	/// </summary>
	public static readonly int[] TIP_MONSTER_COUNT_ON_LEVELS = { 2, 2, 1, 1, 2, 1, 2, 0 };
	/// <summary>
	/// By prestige mode - 1 (Prince, King, Dark Lord, Emperor).
	/// </summary>
	public static readonly float[] PRESTIGE_MODE_MULTIPLIER = { 1.5f, 2f, 2.5f, 3f };
	/// <summary>
	/// By difficulty, as DifficultyManager.GetCurrentDifficulty gives it (0 to 9).
	/// </summary>
	public static readonly int[] MAX_ENEMIES_ON_SCREEN_PER_DIFFICULTY = { 4, 5, 6, 7, 8, 9, 10, 11, 12, 12 };
	
	/// <summary>
	/// By CharacterType value: the pref keys "CharacterUnlocked" + name use these names.
	/// </summary>
	public static readonly string[] CHARACTER_NAMES = Enum.GetNames(typeof(PlayerType.CharacterType));
	/// <summary>
	/// The order characters unlock in as the muffin count grows.
	/// </summary>
	public static readonly PlayerType.CharacterType[] UNLOCK_ORDER = {
		PlayerType.CharacterType.Knight, PlayerType.CharacterType.Gnome, PlayerType.CharacterType.Mage,
		PlayerType.CharacterType.Archer, PlayerType.CharacterType.Cyclops, PlayerType.CharacterType.NinjaKitty,
		PlayerType.CharacterType.Dragon, PlayerType.CharacterType.Monkey, PlayerType.CharacterType.Unicorn,
		PlayerType.CharacterType.Zombie, PlayerType.CharacterType.Grizzly, PlayerType.CharacterType.Bird,
		PlayerType.CharacterType.Frog, PlayerType.CharacterType.RainbowMan, PlayerType.CharacterType.Bull,
		PlayerType.CharacterType.PumpKing, PlayerType.CharacterType.Panda, PlayerType.CharacterType.Yeti,
		PlayerType.CharacterType.Bear };
	/// <summary>
	/// A demo plays the characters before this position in UNLOCK_ORDER.
	/// </summary>
	public const int DEMO_MAX_UNLOCKED_CHARACTER_ORDER_INDEX = 4;
	
	public const int LIGHTING_HALF_FRAME_COUNT = 10;
	public const int PORTAL_DISTANCE_FRAMECOUNT = 30;
	public const float PORTAL_DEACTIVATION_TIMEOUT = 3f;
	#endregion
	
	/// <summary>
	/// The scene of a level, by its scene index (2 to 10).
	/// </summary>
	public static string LevelByNumber(int sceneIndex) {
		return LEVEL_NAMES[sceneIndex - 2];
	}
	
	#region texts
	/// <summary>
	/// Registers the texts of the owner's scene (every root object seen active, with its hidden
	/// children) for translation and language switches.
	/// </summary>
	public static void AddLanguageListeners(MonoBehaviour owner) {
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform))) {
			if (t.parent == null) {
				t.gameObject.AddNewTextMeshesToLanguageUpdates();
			}
		}
	}
	
	public static void SetRequiredText(TextMesh requiredText, TextMesh costText, int muffinsRequired) {
		requiredText.SetText("REQUIRED");
		costText.SetText(muffinsRequired.ToString(), true);
	}
	
	public static void SetRequiredTextLarge(TextMesh nextUnlockText, TextMesh requiredText, int muffinsRequired) {
		nextUnlockText.SetText(Language.Instance.GetText("NEXT_UNLOCK") + " : ", true);
		requiredText.SetText(Language.Instance.GetText("REQUIRED") + " " + muffinsRequired, true);
	}
	#endregion
	
	#region Korean build
	/// <summary>
	/// The Korean store sells no full version: the popup drops that button and the unlock button
	/// takes its place at x.
	/// </summary>
	public static void PrepForKorean(Transform fullVersionGroup, GameObject unlockGroup, float x) {
		if (KoreanOnlyBuild) {
			UnityEngine.Object.Destroy(fullVersionGroup.gameObject);
			Vector3 pos = unlockGroup.transform.localPosition;
			pos.x = x;
			unlockGroup.transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Korean builds show their own full-version button in place of restore purchases; other
	/// builds drop it.
	/// </summary>
	public static void HandleRestorePurchasesAndFullVersionButtonKorean(MainMenuView menu) {
		if (KoreanOnlyBuild) {
			if (menu.buttonRestorePurchases) {
				UnityEngine.Object.Destroy(menu.buttonRestorePurchases.gameObject);
			}
		}
		else if (menu.buttonPurchaseFullVersionKorean) {
			UnityEngine.Object.Destroy(menu.buttonPurchaseFullVersionKorean.gameObject);
		}
	}
	#endregion
}

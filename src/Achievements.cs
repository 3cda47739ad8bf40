/*
 * Achievements is a static catalog that maps each achievement to three values: a numeric service
 * ID, a string ID ending in _GC, and a display name. It sends achievement and leaderboard posts to
 * OpenFeintController or NearMeHandler, depending on GConst flags. A post enters through
 * PostAchievement, which switches on the numeric ID to find the matching name. PostAchievementByID
 * then shows a first-unlock banner, submits the post, and sets a per-ID EPP flag.
 * SocialNetworkRefreshAchievements later reads that flag to submit unlocked achievements again.
 * Leaderboard posts go from an enum member to a level number, then through LeaderboardIDForLevel,
 * then through PostLeaderboardResultByID, which picks the service.
 */
using JsonFx.Json;
using UnityEngine;

public class Achievements
{
	/// <summary>
	/// Numeric service IDs. PostAchievementByID and TryToRePostAchievement pass these values
	/// through int.Parse before calling OpenFeintController, so each one must stay a plain integer
	/// string or the submit throws. They are also case labels in the string switch of
	/// PostAchievement, so two constants with the same value stop the class from compiling. Each
	/// one also forms part of the EPP flag key "PP_AchievementUnlocked_For_Real" + ID. For example,
	/// ID_BEAT_DIABLO gives the key "PP_AchievementUnlocked_For_Real1196752".
	/// </summary>
	public const string ID_KILL_NR_KNIGHT                     = "1196512";
	public const string ID_KILL_NR_MAGE                       = "1196522";
	public const string ID_KILL_NR_GNOME                      = "1196532";
	public const string ID_KILL_NR_ARCHER                     = "1196542";
	public const string ID_KILL_NR_CYCLOPS                    = "1196552";
	public const string ID_KILL_NR_NINJAKITTY                 = "1196562";
	public const string ID_KILL_NR_DRAGON                     = "1196572";
	public const string ID_KILL_NR_MONKEY                     = "1196582";
	public const string ID_KILL_NR_UNICORN					  = "1196592";
    public const string ID_KILL_NR_ZOMBIE                     = "1196602";
	public const string ID_KILL_NR_GRIZZLY                    = "1196612";
	public const string ID_KILL_NR_BIRD                       = "1196622";
	public const string ID_KILL_NR_FROG                       = "1196632";
	public const string ID_KILL_NR_RAINBOWMAN				  = "1196642";
	public const string ID_KILL_NR_BULL                       = "1196652";
    public const string ID_KILL_NR_PUMPKING                   = "1290802";
    public const string ID_KILL_NR_PANDA                      = "1322332";
    public const string ID_FREEZE_NR_YETI                     = "1397872";
    public const string ID_KILL_NR_MONSTERHOPPER              = "1196662";
	public const string ID_COLLECT_NR_MUFFIN_CHRISTMAS        = "1430542";
	public const string ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK    = "1430552";
	public const string ID_SUCK_NR_BALCKHOLE                  = "1196672";
	public const string ID_KILL_NR_FROGTONGUE                 = "1196682";
    public const string ID_KILL_NR_PUMPKIN_STRIKE             = "1290812";
    public const string ID_KILL_NR_UNICRONPOOP                = "1196692";
	public const string ID_KILL_NR_NUKE                       = "1196702";
	public const string ID_COLLECT_NR_MUFFIN_FOREST           = "1196712";
	public const string ID_COLLECT_NR_MUFFIN_WINDMILL         = "1196722";
	public const string ID_COLLECT_NR_MUFFIN_CASTLE           = "1196732";
	public const string ID_COLLECT_NR_MUFFIN_GHOSTTOWN        = "1196742";
	public const string ID_COLLECT_NR_MUFFIN_GRAVEYARD        = "1295242";
	public const string ID_BEAT_DIABLO                        = "1196752";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L1        = "1196762";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L2        = "1196772";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L3        = "1196782";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L1          = "1196792";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L2          = "1196802";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L3          = "1196812";
	public const string ID_KILL_NR_SMALL_MONSTERS             = "1196822";
	public const string ID_KILL_NR_FLYING_MONSTER             = "1196832";
	public const string ID_KILL_NR_LARGE_MONSTER              = "1196842";
	public const string ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS   = "0";
    public const string ID_WIN_NR_ONLINE_VERSUS_TOTAL         = "1196852";
    public const string ID_COLLECT_NR_MUFFINS_IN_ONE_COOP     = "1";
    public const string ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL   = "2";
	public const string ID_PLAY_NR_ONLINE_MATCHES             = "5";
	public const string ID_UPGRADE_ALL_CHARACTERS             = "1196862";
    public const string ID_REACH_CHARACTERLEVEL_NR            = "1196872";
    public const string ID_PRESTIGE_MODE                      = "1196882";
    public const string ID_DIE_NR_IN_FIRE                     = "1196892";
    public const string ID_REVIVE_NR_COOP                     = "3";
	public const string ID_DROP_POOP_ENEMY_HEAD               = "1196902";
	public const string ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS = "1196912";
	public const string ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS  = "1196922";
	public const string ID_DO_NR_DOUBLE_JUMPS                 = "1196932";
	
	// iOS IDs
	
	public const string ID_KILL_NR_KNIGHT_GC                     = "Champion";
	public const string ID_KILL_NR_MAGE_GC                       = "BattleMage";
	public const string ID_KILL_NR_GNOME_GC					     = "HomeMade";
	public const string ID_KILL_NR_ARCHER_GC					 = "RobbingHood";
	public const string ID_KILL_NR_CYCLOPS_GC                    = "KillerLook";
	public const string ID_KILL_NR_NINJAKITTY_GC                 = "NinjaStyle";
	public const string ID_KILL_NR_DRAGON_GC                     = "Barbeque";
	public const string ID_KILL_NR_MONKEY_GC                     = "MadJungle";
	public const string ID_KILL_NR_UNICORN_GC					 = "CandyMountains";
    public const string ID_KILL_NR_ZOMBIE_GC                     = "CandyRivers";
	public const string ID_KILL_NR_GRIZZLY_GC                    = "TheChopper";
	public const string ID_KILL_NR_BIRD_GC                       = "MightyEggs";
	public const string ID_KILL_NR_FROG_GC                       = "SwampThing";
	public const string ID_KILL_NR_RAINBOWMAN_GC				 = "HappyLand";
	public const string ID_KILL_NR_BULL_GC                       = "ElToro";
    public const string ID_KILL_NR_PUMPKING_GC                   = "Bowler";
    public const string ID_KILL_NR_PANDA_GC                      = "Wrestlemania";
	public const string ID_FREEZE_NR_YETI_GC                     = "Frosty";
	public const string ID_KILL_NR_MONSTERHOPPER_GC              = "ItsAMe";
	public const string ID_SUCK_NR_BALCKHOLE_GC                  = "OtherRealm";
	public const string ID_KILL_NR_FROGTONGUE_GC                 = "QuadPrey";
    public const string ID_KILL_NR_PUMPKIN_STRIKE_GC             = "Rollin";
    public const string ID_KILL_NR_UNICRONPOOP_GC                = "StinkyBusiness";
	public const string ID_KILL_NR_NUKE_GC                       = "Pyrotechnics";
	public const string ID_COLLECT_NR_MUFFIN_FOREST_GC           = "ForestRanger";
	public const string ID_COLLECT_NR_MUFFIN_WINDMILL_GC         = "BlowingWind";
	public const string ID_COLLECT_NR_MUFFIN_CASTLE_GC           = "CastleCrasher";
	public const string ID_COLLECT_NR_MUFFIN_GHOSTTOWN_GC        = "GhostBuster";
	public const string ID_COLLECT_NR_MUFFIN_GRAVEYARD_GC        = "TrickOrTreat";
	public const string ID_COLLECT_NR_MUFFIN_CHRISTMAS_GC        = "HoHoHo";
	public const string ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK_GC    = "NightSky";
	public const string ID_BEAT_DIABLO_GC                        = "LordDestruction";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L1_GC        = "KitchenHelper";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L2_GC        = "MasterChef";
	public const string ID_COLLECT_NR_MUFFINS_TOTAL_L3_GC        = "HardcoreCook";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L1_GC          = "WeekendHunter";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L2_GC          = "TheBigHunt";
	public const string ID_KILL_NR_MONSTERS_TOTAL_L3_GC          = "HeavyIndustry";
	public const string ID_KILL_NR_SMALL_MONSTERS_GC             = "SerialKiller";
	public const string ID_KILL_NR_FLYING_MONSTER_GC             = "Airstrike";
	public const string ID_KILL_NR_LARGE_MONSTER_GC              = "BloodyMary";
	public const string ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS_GC   = "HardKill";
	public const string ID_WIN_NR_ONLINE_VERSUS_TOTAL_GC         = "KingHill";
	public const string ID_COLLECT_NR_MUFFINS_IN_ONE_COOP_GC     = "TagTeam";
	public const string ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL_GC   = "DivisionLabor";
    public const string ID_PLAY_NR_ONLINE_MATCHES_GC			 = "Mercenary";
	public const string ID_UPGRADE_ALL_CHARACTERS_GC             = "FullHouse";
    public const string ID_REACH_CHARACTERLEVEL_NR_GC            = "Legend";
    public const string ID_PRESTIGE_MODE_GC                      = "Dynasty";
    public const string ID_DIE_NR_IN_FIRE_GC                     = "ConsolationPrize";
    public const string ID_REVIVE_NR_COOP_GC                     = "PlayDoctor";
	public const string ID_DROP_POOP_ENEMY_HEAD_GC               = "DeathFromAbove";
	public const string ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS_GC = "FlawlessVictory";
	public const string ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS_GC  = "FirstBlood";
	public const string ID_DO_NR_DOUBLE_JUMPS_GC                 = "JackRabbit";  
	
	//Achievement Names
	public const string NAME_KILL_NR_KNIGHT                     = "Champion";
	public const string NAME_KILL_NR_MAGE                       = "BattleMage";
	public const string NAME_KILL_NR_GNOME                      = "Home-made Shotgun";
	public const string NAME_KILL_NR_ARCHER						= "Robbing Hood";
	public const string NAME_KILL_NR_CYCLOPS                    = "Killer Look";
	public const string NAME_KILL_NR_NINJAKITTY                 = "NinjaStyle";
	public const string NAME_KILL_NR_DRAGON                     = "Barbeque";
	public const string NAME_KILL_NR_MONKEY                     = "Mad in the Jungle";
	public const string NAME_KILL_NR_UNICORN					= "Candy Mountains";
    public const string NAME_KILL_NR_ZOMBIE                     = "Candy Rivers";
	public const string NAME_KILL_NR_GRIZZLY                    = "The Chopper";
	public const string NAME_KILL_NR_BIRD                       = "Mighty Eggs";
	public const string NAME_KILL_NR_FROG                       = "Swamp Thing";
	public const string NAME_KILL_NR_RAINBOWMAN					= "HappyLand";
	public const string NAME_KILL_NR_BULL                       = "El Toro";
    public const string NAME_KILL_NR_PUMPKING                   = "Bowler";
    public const string NAME_KILL_NR_PANDA                      = "Wrestlemania";
    public const string NAME_FREEZE_NR_YETI                     = "Frosty";
	public const string NAME_COLLECT_NR_MUFFIN_CHRISTMAS        = "Ho Ho Ho";
	public const string NAME_REACH_NIGHTSKY_HEIGHT_BEANSTALK    = "Night Sky";
	public const string NAME_KILL_NR_MONSTERHOPPER              = "It's a me";
	public const string NAME_SUCK_NR_BALCKHOLE                  = "Other Realm";
	public const string NAME_KILL_NR_FROGTONGUE                 = "Quad Prey";
    public const string NAME_KILL_NR_PUMPKIN_STRIKE             = "Rollin";
    public const string NAME_KILL_NR_UNICRONPOOP                = "Stinky Business";
	public const string NAME_KILL_NR_NUKE                       = "Pyrotechnics";
	public const string NAME_COLLECT_NR_MUFFIN_FOREST           = "Forest Ranger";
	public const string NAME_COLLECT_NR_MUFFIN_WINDMILL         = "Blowing in the Wind";
	public const string NAME_COLLECT_NR_MUFFIN_CASTLE           = "Castle Crasher";
	public const string NAME_COLLECT_NR_MUFFIN_GHOSTTOWN        = "Ghost Buster";
	public const string NAME_COLLECT_NR_MUFFIN_GRAVEYARD        = "Trick or Treat";
	public const string NAME_BEAT_DIABLO                        = "Lord of Destruction";
	public const string NAME_COLLECT_NR_MUFFINS_TOTAL_L1        = "Kitchen Helper";
	public const string NAME_COLLECT_NR_MUFFINS_TOTAL_L2        = "Master Chef";
	public const string NAME_COLLECT_NR_MUFFINS_TOTAL_L3        = "Hardcore Cook";
	public const string NAME_KILL_NR_MONSTERS_TOTAL_L1          = "Weekend Hunter";
	public const string NAME_KILL_NR_MONSTERS_TOTAL_L2          = "The Big Hunt";
	public const string NAME_KILL_NR_MONSTERS_TOTAL_L3          = "Heavy Industry";
	public const string NAME_KILL_NR_SMALL_MONSTERS             = "Serial Killer";
	public const string NAME_KILL_NR_FLYING_MONSTER             = "Airstrike";
	public const string NAME_KILL_NR_LARGE_MONSTER              = "Bloody Mary";
	public const string NAME_WIN_NR_CONSECUTIVE_ONLINE_VERSUS   = "Hard to Kill";
	public const string NAME_WIN_NR_ONLINE_VERSUS_TOTAL         = "King of the Hill";
	public const string NAME_COLLECT_NR_MUFFINS_IN_ONE_COOP     = "Tag Team";
	public const string NAME_COLLECT_NR_MUFFINS_IN_COOP_TOTAL   = "Divisionof Labor";
    public const string NAME_PLAY_NR_ONLINE_MATCHES				= "Mercenary";
	public const string NAME_UPGRADE_ALL_CHARACTERS             = "Full House";
    public const string NAME_REACH_CHARACTERLEVEL_NR            = "Legend";
    public const string NAME_PRESTIGE_MODE                      = "Dynasty";
    public const string NAME_DIE_NR_IN_FIRE                     = "Consolation Prize";
    public const string NAME_REVIVE_NR_COOP                     = "Play Doctor";
	public const string NAME_DROP_POOP_ENEMY_HEAD               = "Death from Above"; 
	public const string NAME_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS = "Flawless Victory";
	public const string NAME_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS  = "First Blood";
	public const string NAME_DO_NR_DOUBLE_JUMPS                 = "JackRabbit";  

	private const string NAME_UNLOCK_LEVEL_FOREST               = "UnlockLevelForest";
	private const string NAME_UNLOCK_LEVEL_WIND_MILL            = "UnlockLevelWindMill";
	private const string NAME_UNLOCK_LEVEL_CASTLE               = "UnlockLevelCastle";
	private const string NAME_UNLOCK_LEVEL_GHOST_TOWN           = "UnlockLevelGhostTown";
	private const string NAME_UNLOCK_LEVEL_LAVA_PIT             = "UnlockLevelLavaPit";
		
   	#region LEADERBOARDS
	
	/// <summary>
	/// One member per leaderboard the game posts to. PostLeaderboardResult has a case for each of
	/// the eleven members, so adding a member also requires a new case there, or posts for it are
	/// dropped silently.
	/// </summary>
	public enum Leaderboard {
		TotalMuffins,
		TotalMuffinsOnLevelBridge,
		TotalMuffinsOnLevelForest,
		TotalMuffinsOnLevelWindMill,
		TotalMuffinsOnLevelCastle,
		TotalMuffinsOnLevelGhostTown,
		TotalMuffinsOnLevelGraveyard,
		TotalMuffinsOnLevelLavaPit,
		TotalMuffinsOnLevelBeanstalk,
		TotalMuffinsOnLevelChristmas,
		TotalOnlineVersusWins
	}
	
	/// <summary>
	/// Leaderboard IDs passed to OpenFeintController.SubmitScore or
	/// NearMeHandler.PostLeaderboardScore as strings. Unlike the achievement IDs, they are never
	/// parsed, so the format int.Parse needs does not apply to them. The per-level values are
	/// reached through LeaderboardIDForLevel, while TotalMuffins and the online-wins ID are used
	/// directly by PostLeaderboardResult.
	/// </summary>
	private const string ID_LEADERBOARD_TOTAL_ONLINE_VERSUS_MATCHES_WON 				= "4";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS                   				= "885957";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE                   = "885887";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST                   = "885897";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL                = "885907";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE                   = "885917";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN               = "885927";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD                = "945826";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT                    = "885937";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK                = "1005957";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS                = "1025347";
	
	//Game Center
	private const string ID_LEADERBOARD_TOTAL_ONLINE_VERSUS_MATCHES_WON_GC  = "OnlineMatchesWon";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_GC                    = "MuffinsTotal";

	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE_GC        = "BridgeMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST_GC        = "ForestMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL_GC     = "WindmillMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE_GC        = "CastleMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN_GC    = "GhostTownMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD_GC     = "GraveyardMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT_GC         = "LavaMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK_GC     = "BeanstalkMuffins";
	private const string ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS_GC     = "SantaVille";

	/// <summary>
	/// Co-op Game Center leaderboard IDs, chosen in LeaderboardIDForLevel only when useOpenfeint is
	/// false and coop is true. No co-op counterpart exists for the OpenFeint-style numeric IDs, so
	/// the coop flag has no effect on the numeric branch.
	/// </summary>
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BRIDGE_GC        = "COOPBridge";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_FOREST_GC        = "COOPForest";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_WIND_MILL_GC     = "COOPWindmill";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CASTLE_GC        = "COOPCastle";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GHOST_TOWN_GC    = "COOPGhostTown";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GRAVEYARD_GC     = "COOPGraveyard";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_LAVA_PIT_GC         = "COOPLavaLand";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BEANSTALK_GC     = "COOPBeanstalk";
	private const string ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CHRISTMAS_GC     = "COOPSantaVille";
	
	/// <summary>
	/// Maps a level number to a leaderboard ID string. The mapping is 2 bridge, 3 forest, 4
	/// graveyard, 5 windmill, 6 castle, 7 ghost town, 8 christmas, 9 lava pit and 10 beanstalk, so
	/// the numbers do not follow the order of the Leaderboard enum. Any other number, such as 0, 1,
	/// 11 or a negative value, takes the default and returns the bridge ID. PostLeaderboardResult
	/// supplies these numbers, so a change to the mapping here must also be made there.
	/// </summary>
	public static string LeaderboardIDForLevel(int level, bool coop = false){
		// The flag is a local set to true, so every case returns the numeric non-_GC ID. The coop
		// argument and the _GC constants only decide the result when this value is false. For
		// example, LeaderboardIDForLevel(6, true) returns
		// ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE, not the co-op castle ID.
		bool useOpenfeint = true;
	    switch (level)
	    {
			// Each case uses the same nested conditional. The outer test picks the numeric ID when
			// useOpenfeint is true; otherwise coop picks between the co-op and total _GC IDs.
			case 2: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BRIDGE_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE_GC;
			case 3: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_FOREST_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_FOREST_GC;
			case 8: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CHRISTMAS_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CHRISTMAS_GC;
			case 4: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GRAVEYARD_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GRAVEYARD_GC;
			case 5: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_WIND_MILL_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_WIND_MILL_GC;
			case 6: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_CASTLE_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_CASTLE_GC;
			case 7: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_GHOST_TOWN_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_GHOST_TOWN_GC;
			case 9: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_LAVA_PIT_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_LAVA_PIT_GC;
			case 10: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BEANSTALK_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BEANSTALK_GC;
			// An unknown level number does not throw or return null; it falls back to the bridge
			// leaderboard. A bad level number therefore posts its score to the bridge board rather
			// than failing.
			default: return (useOpenfeint) ? ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE : (coop) ? ID_LEADERBOARD_COOP_MUFFINS_ON_LEVEL_BRIDGE_GC : ID_LEADERBOARD_TOTAL_MUFFINS_ON_LEVEL_BRIDGE_GC;
	    }
	}

	#endregion

    #region METHODS

	/// <summary>
	/// Submits an achievement again only if this device has already recorded it as unlocked. It
	/// reads the same EPP key that PostAchievementByID writes after a 100 percent submission, with
	/// 0 as the default for keys never written. It always submits at full completion, never with
	/// partial progress. Nothing is written back, so calling it repeatedly submits the same
	/// achievements each time.
	/// </summary>
	private static void TryToRePostAchievement(string achievementID, string achievementIDGC){
        // Only the exact value 1 counts as unlocked. That value is set by PostAchievementByID
        // after a 100 percent submission through either OpenFeintController or NearMeHandler.
        if (EPP.GetInt ("PP_AchievementUnlocked_For_Real" + achievementID, 0) == 1) {
			// The resubmission goes only to OpenFeintController. When GConst.UseOpenfeint is false
			// this method does nothing, even for flags that the NearMe path set.
			if(GConst.UseOpenfeint){
				// int.Parse converts the numeric ID, so this call relies on the string being an
				// integer. OpenFeintController.Instance is used here without the existence check
				// that PostAchievementByID performs.
				OpenFeintController.Instance.SubmitAchievement(int.Parse(achievementID));
			}
		}
	}

	//Post all achievements that were posted while user is not logged in
	public static void SocialNetworkRefreshAchievements(){
		// Walks a fixed list of nineteen achievements through TryToRePostAchievement. Achievements
		// not listed here, such as the per-monster kill ones, are never resubmitted by this
		// method, whatever their flag. The call order does not matter, because each call reads and
		// submits only its own ID.
		TryToRePostAchievement(Achievements.ID_SUCK_NR_BALCKHOLE, Achievements.ID_SUCK_NR_BALCKHOLE_GC);
		TryToRePostAchievement(Achievements.ID_KILL_NR_FROGTONGUE, Achievements.ID_KILL_NR_FROGTONGUE_GC);
		TryToRePostAchievement(Achievements.ID_KILL_NR_PUMPKIN_STRIKE, Achievements.ID_KILL_NR_PUMPKIN_STRIKE_GC);
		TryToRePostAchievement(Achievements.ID_KILL_NR_UNICRONPOOP, Achievements.ID_KILL_NR_UNICRONPOOP_GC);
		TryToRePostAchievement(Achievements.ID_KILL_NR_NUKE, Achievements.ID_KILL_NR_NUKE_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_FOREST, Achievements.ID_COLLECT_NR_MUFFIN_FOREST_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL, Achievements.ID_COLLECT_NR_MUFFIN_WINDMILL_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_CASTLE, Achievements.ID_COLLECT_NR_MUFFIN_CASTLE_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN, Achievements.ID_COLLECT_NR_MUFFIN_GHOSTTOWN_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD, Achievements.ID_COLLECT_NR_MUFFIN_GRAVEYARD_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS, Achievements.ID_COLLECT_NR_MUFFIN_CHRISTMAS_GC);
		TryToRePostAchievement(Achievements.ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS, Achievements.ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS_GC);
		TryToRePostAchievement(Achievements.ID_REACH_CHARACTERLEVEL_NR, Achievements.ID_REACH_CHARACTERLEVEL_NR_GC);	
		TryToRePostAchievement(Achievements.ID_DROP_POOP_ENEMY_HEAD, Achievements.ID_DROP_POOP_ENEMY_HEAD_GC);
		TryToRePostAchievement(Achievements.ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS, Achievements.ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS_GC);
		TryToRePostAchievement(Achievements.ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS, Achievements.ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS_GC);
		TryToRePostAchievement(Achievements.ID_BEAT_DIABLO, Achievements.ID_BEAT_DIABLO_GC);
        TryToRePostAchievement(Achievements.ID_PRESTIGE_MODE, Achievements.ID_PRESTIGE_MODE_GC);
        TryToRePostAchievement(Achievements.ID_UPGRADE_ALL_CHARACTERS, Achievements.ID_UPGRADE_ALL_CHARACTERS_GC);
	}

	/// <summary>
	/// Shared worker behind both PostAchievement overloads. It takes a percentage where exactly
	/// 100f means unlocked; anything else, including 99.9f or values above 100, counts as progress.
	/// The method does three things in order: an optional banner, a submission to the service
	/// chosen by GConst, and setting the EPP flag on full completion. The flag records the unlock
	/// per device and per numeric ID.
	/// </summary>
	private static void PostAchievementByID(string achievementID, string achievementIDGC, string achievementName, float achievementPercentCompleted, int counter) {
		// The first unlock on this device shows the achievement's banner in the game.
		if (achievementPercentCompleted == 100f && EPP.GetInt("PP_AchievementUnlocked_For_Real" + achievementID, 0) == 0 && GamePlayController.Exists()) {
			GamePlayController.Instance.popUpSystem.AddAchivementMessage(achievementName);
			GamePlayController.Instance.popUpSystem.ShowAllAchievementMessages();
		}
		// OpenFeint takes priority. The NearMe branch runs only when GConst.UseOpenfeint is false,
		// so at most one service receives a given post.
		if (GConst.UseOpenfeint) {
			// If the controller instance is missing, nothing is submitted and the unlock flag is
			// not set. A later 100 percent post will then show the banner again and retry the
			// submission.
			if (OpenFeintController.Instance) {
				// This is an exact float comparison. Callers must pass 100f itself to unlock,
				// because a computed ratio such as 3f / 3f * 100f that does not equal 100f exactly
				// is sent as progress instead.
				if (achievementPercentCompleted == 100f) {
					OpenFeintController.Instance.SubmitAchievement(int.Parse(achievementID));
					// The flag is set right after the submit call returns, whether or not the
					// service accepted it. TryToRePostAchievement later uses this flag to submit
					// the achievement again.
					EPP.SetInt("PP_AchievementUnlocked_For_Real" + achievementID, 1);
				}
				else {
					// Partial progress is forwarded with its percentage and never sets the unlock
					// flag, so progress posts can repeat freely.
					OpenFeintController.Instance.SubmitAchievement(int.Parse(achievementID), achievementPercentCompleted);
				}
			}
		}
		else if(GConst.UseNearMe && NearMeHandler.Instance){
			if (achievementPercentCompleted == 100f) {
				NearMeHandler.Instance.UnlockAchievement(achievementID);
				// This sets the same flag as the OpenFeint path, so the first-unlock banner is
				// suppressed on later posts for either service.
				EPP.SetInt("PP_AchievementUnlocked_For_Real" + achievementID, 1);
			}
		}
	}

	/// <summary>
	/// Posts the achievement by achievement ID (can be 0-100%)
	/// </summary>
	/// <param name="achievementID">Achievement I.</param>
	/// <param name="achievementPercentCompleted">Achievement percent completed.</param>
	public static void PostAchievement(string achievementID, float achievementPercentCompleted, int counter){
        // Routes a numeric achievement ID to PostAchievementByID together with its _GC partner and
        // display name. There is no default case, so an ID that is not listed, including any _GC
        // string, does nothing and raises no error. For example,
        // PostAchievement(ID_KILL_NR_DRAGON, 50f, 3) reaches PostAchievementByID with
        // ID_KILL_NR_DRAGON_GC, "Barbeque" and 50f. That percentage is below 100f, so it shows no
        // banner and, under OpenFeint, submits progress.
        switch (achievementID)
        {
			case ID_BEAT_DIABLO: PostAchievementByID(achievementID, ID_BEAT_DIABLO_GC, NAME_BEAT_DIABLO, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFIN_CASTLE: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_CASTLE_GC, NAME_COLLECT_NR_MUFFIN_CASTLE, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFIN_FOREST: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_FOREST_GC, NAME_COLLECT_NR_MUFFIN_FOREST, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFIN_GHOSTTOWN: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_GHOSTTOWN_GC, NAME_COLLECT_NR_MUFFIN_GHOSTTOWN, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFIN_GRAVEYARD: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_GRAVEYARD_GC, NAME_COLLECT_NR_MUFFIN_GRAVEYARD, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFIN_CHRISTMAS: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_CHRISTMAS_GC, NAME_COLLECT_NR_MUFFIN_CHRISTMAS, achievementPercentCompleted, counter); break;
			case ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK: PostAchievementByID(achievementID, ID_REACH_NIGHTSKY_HEIGHT_BEANSTALK_GC, NAME_REACH_NIGHTSKY_HEIGHT_BEANSTALK, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFIN_WINDMILL: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFIN_WINDMILL_GC, NAME_COLLECT_NR_MUFFIN_WINDMILL, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_IN_COOP_TOTAL_GC, NAME_COLLECT_NR_MUFFINS_IN_COOP_TOTAL, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFINS_IN_ONE_COOP: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_IN_ONE_COOP_GC, NAME_COLLECT_NR_MUFFINS_IN_ONE_COOP, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFINS_TOTAL_L1: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_TOTAL_L1_GC, NAME_COLLECT_NR_MUFFINS_TOTAL_L1, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFINS_TOTAL_L2: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_TOTAL_L2_GC, NAME_COLLECT_NR_MUFFINS_TOTAL_L2, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFINS_TOTAL_L3: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_TOTAL_L3_GC, NAME_COLLECT_NR_MUFFINS_TOTAL_L3, achievementPercentCompleted, counter); break;
			case ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS: PostAchievementByID(achievementID, ID_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS_GC, NAME_COLLECT_NR_MUFFINS_WITHOUT_ENEMY_KILLS, achievementPercentCompleted, counter); break;
			case ID_DIE_NR_IN_FIRE: PostAchievementByID(achievementID, ID_DIE_NR_IN_FIRE_GC, NAME_DIE_NR_IN_FIRE, achievementPercentCompleted, counter); break;
			case ID_DO_NR_DOUBLE_JUMPS: PostAchievementByID(achievementID, ID_DO_NR_DOUBLE_JUMPS_GC, NAME_DO_NR_DOUBLE_JUMPS, achievementPercentCompleted, counter); break;
			case ID_DROP_POOP_ENEMY_HEAD: PostAchievementByID(achievementID, ID_DROP_POOP_ENEMY_HEAD_GC, NAME_DROP_POOP_ENEMY_HEAD, achievementPercentCompleted, counter); break;
			case ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS: PostAchievementByID(achievementID, ID_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS_GC, NAME_GET_FIRST_MUFFIN_IN_ONLINE_VERSUS, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_ARCHER: PostAchievementByID(achievementID, ID_KILL_NR_ARCHER_GC, NAME_KILL_NR_ARCHER, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_BIRD: PostAchievementByID(achievementID, ID_KILL_NR_BIRD_GC, NAME_KILL_NR_BIRD, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_BULL: PostAchievementByID(achievementID, ID_KILL_NR_BULL_GC, NAME_KILL_NR_BULL, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_CYCLOPS: PostAchievementByID(achievementID, ID_KILL_NR_CYCLOPS_GC, NAME_KILL_NR_CYCLOPS, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_PUMPKING: PostAchievementByID(achievementID, ID_KILL_NR_PUMPKING_GC, NAME_KILL_NR_PUMPKING, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_PANDA: PostAchievementByID(achievementID, ID_KILL_NR_PANDA_GC, NAME_KILL_NR_PANDA, achievementPercentCompleted, counter); break;
			case ID_FREEZE_NR_YETI: PostAchievementByID(achievementID, ID_FREEZE_NR_YETI_GC, NAME_FREEZE_NR_YETI, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_DRAGON: PostAchievementByID(achievementID, ID_KILL_NR_DRAGON_GC, NAME_KILL_NR_DRAGON, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_FLYING_MONSTER: PostAchievementByID(achievementID, ID_KILL_NR_FLYING_MONSTER_GC, NAME_KILL_NR_FLYING_MONSTER, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_FROG: PostAchievementByID(achievementID, ID_KILL_NR_FROG_GC, NAME_KILL_NR_FROG, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_FROGTONGUE: PostAchievementByID(achievementID, ID_KILL_NR_FROGTONGUE_GC, NAME_KILL_NR_FROGTONGUE, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_PUMPKIN_STRIKE: PostAchievementByID(achievementID, ID_KILL_NR_PUMPKIN_STRIKE_GC, NAME_KILL_NR_PUMPKIN_STRIKE, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_GNOME: PostAchievementByID(achievementID, ID_KILL_NR_GNOME_GC, NAME_KILL_NR_GNOME, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_GRIZZLY: PostAchievementByID(achievementID, ID_KILL_NR_GRIZZLY_GC, NAME_KILL_NR_GRIZZLY, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_KNIGHT: PostAchievementByID(achievementID, ID_KILL_NR_KNIGHT_GC, NAME_KILL_NR_KNIGHT, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_LARGE_MONSTER: PostAchievementByID(achievementID, ID_KILL_NR_LARGE_MONSTER_GC, NAME_KILL_NR_LARGE_MONSTER, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_MAGE: PostAchievementByID(achievementID, ID_KILL_NR_MAGE_GC, NAME_KILL_NR_MAGE, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_MONKEY: PostAchievementByID(achievementID, ID_KILL_NR_MONKEY_GC, NAME_KILL_NR_MONKEY, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_MONSTERS_TOTAL_L1: PostAchievementByID(achievementID, ID_KILL_NR_MONSTERS_TOTAL_L1_GC, NAME_KILL_NR_MONSTERS_TOTAL_L1, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_MONSTERS_TOTAL_L2: PostAchievementByID(achievementID, ID_KILL_NR_MONSTERS_TOTAL_L2_GC, NAME_KILL_NR_MONSTERS_TOTAL_L2, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_MONSTERS_TOTAL_L3: PostAchievementByID(achievementID, ID_KILL_NR_MONSTERS_TOTAL_L3_GC, NAME_KILL_NR_MONSTERS_TOTAL_L3, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_MONSTERHOPPER: PostAchievementByID(achievementID, ID_KILL_NR_MONSTERHOPPER_GC, NAME_KILL_NR_MONSTERHOPPER, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_NINJAKITTY: PostAchievementByID(achievementID, ID_KILL_NR_NINJAKITTY_GC, NAME_KILL_NR_NINJAKITTY, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_NUKE: PostAchievementByID(achievementID, ID_KILL_NR_NUKE_GC, NAME_KILL_NR_NUKE, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_RAINBOWMAN: PostAchievementByID(achievementID, ID_KILL_NR_RAINBOWMAN_GC, NAME_KILL_NR_RAINBOWMAN, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_SMALL_MONSTERS: PostAchievementByID(achievementID, ID_KILL_NR_SMALL_MONSTERS_GC, NAME_KILL_NR_SMALL_MONSTERS, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_UNICORN: PostAchievementByID(achievementID, ID_KILL_NR_UNICORN_GC, NAME_KILL_NR_UNICORN, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_UNICRONPOOP: PostAchievementByID(achievementID, ID_KILL_NR_UNICRONPOOP_GC, NAME_KILL_NR_UNICRONPOOP, achievementPercentCompleted, counter); break;
			case ID_KILL_NR_ZOMBIE: PostAchievementByID(achievementID, ID_KILL_NR_ZOMBIE_GC, NAME_KILL_NR_ZOMBIE, achievementPercentCompleted, counter); break;
			case ID_PLAY_NR_ONLINE_MATCHES: PostAchievementByID(achievementID, ID_PLAY_NR_ONLINE_MATCHES_GC, NAME_PLAY_NR_ONLINE_MATCHES, achievementPercentCompleted, counter); break;
            case ID_PRESTIGE_MODE: PostAchievementByID(achievementID, ID_PRESTIGE_MODE_GC, NAME_PRESTIGE_MODE, achievementPercentCompleted, counter); break;
            case ID_REACH_CHARACTERLEVEL_NR: PostAchievementByID(achievementID, ID_REACH_CHARACTERLEVEL_NR_GC, NAME_REACH_CHARACTERLEVEL_NR, achievementPercentCompleted, counter); break;
            case ID_REVIVE_NR_COOP: PostAchievementByID(achievementID, ID_REVIVE_NR_COOP_GC, NAME_REVIVE_NR_COOP ,achievementPercentCompleted, counter); break;
			case ID_SUCK_NR_BALCKHOLE: PostAchievementByID(achievementID, ID_SUCK_NR_BALCKHOLE_GC, NAME_SUCK_NR_BALCKHOLE, achievementPercentCompleted, counter); break;
			case ID_UPGRADE_ALL_CHARACTERS: PostAchievementByID(achievementID, ID_UPGRADE_ALL_CHARACTERS_GC, NAME_UPGRADE_ALL_CHARACTERS, achievementPercentCompleted, counter); break;
			case ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS: PostAchievementByID(achievementID, ID_WIN_NR_CONSECUTIVE_ONLINE_VERSUS_GC, NAME_WIN_NR_CONSECUTIVE_ONLINE_VERSUS, achievementPercentCompleted, counter); break;
			case ID_WIN_NR_ONLINE_VERSUS_TOTAL: PostAchievementByID(achievementID, ID_WIN_NR_ONLINE_VERSUS_TOTAL_GC, NAME_WIN_NR_ONLINE_VERSUS_TOTAL, achievementPercentCompleted, counter); break;
        }
	}

	/// <summary>
	/// Posts the achievement by achievement ID (100% final)
	/// </summary>
	/// <param name="achievementID">Achievement I.</param>
	public static void PostAchievement(string achievementID){
        // Posts a full unlock by forwarding exactly 100f with a counter of 0.
        // PostAchievement(ID_BEAT_DIABLO) follows the unlock path, which may show "Lord of
        // Destruction" and then calls SubmitAchievement(int.Parse("1196752")) when OpenFeint is
        // active.
        PostAchievement(achievementID, 100f, 0);
	}

	/// <summary>
	/// Opens the OpenFeintController dashboard only when an instance exists and GConst.UseOpenfeint
	/// is set. In every other configuration the call does nothing.
	/// </summary>
	public static void SocialNetworkShowAchievements(){
		if (OpenFeintController.Instance && GConst.UseOpenfeint) {
			OpenFeintController.Instance.OpenDashboard();
		}			
	}

	public static void SocialNetworkShowLeaderboards(){
		
	}

	/// <summary>
	/// Reports only ConditionalCompile.IsNetworkReachable, meaning network reachability, not
	/// whether a service instance exists or the player is signed in.
	/// </summary>
	public static bool SocialNetworkIsAvailable()
    {
		return ConditionalCompile.IsNetworkReachable;
	}

	public static void SocialNetworkInitialize(){
		
	}

	/// <summary>
	/// Sends a score to one service, chosen by GConst.ChineseOnlyBuild rather than by the UseNearMe
	/// flag that the achievement path checks. On a normal build, scores go to OpenFeintController
	/// only when UseOpenfeint is set and an instance exists; otherwise they are dropped. The score
	/// is passed through unchanged, and nothing is stored locally, so a failed or skipped post is
	/// never retried.
	/// </summary>
	private static void PostLeaderboardResultByID(string leaderboardID, int score){
		if(!GConst.ChineseOnlyBuild){
			if (OpenFeintController.Instance && GConst.UseOpenfeint) {
				OpenFeintController.Instance.SubmitScore(leaderboardID, score);
			}
		}
		else if(NearMeHandler.Instance){
			// On a ChineseOnlyBuild, scores go to NearMeHandler whenever its instance exists,
			// whatever the value of GConst.UseOpenfeint.
			NearMeHandler.Instance.PostLeaderboardScore(leaderboardID, score);
		}
	}

	/// <summary>
	/// Translates a Leaderboard member into an ID and posts the score through
	/// PostLeaderboardResultByID. The level-based members pass a fixed level number to
	/// LeaderboardIDForLevel, so Castle becomes 6 and then the castle ID. An enum value outside the
	/// eleven members matches no case and posts nothing.
	/// </summary>
	public static void PostLeaderboardResult(Leaderboard leaderboard, int score, bool coop = false){
		switch (leaderboard){
			// TotalMuffins and TotalOnlineVersusWins use their numeric IDs directly, so they
			// ignore coop and have no _GC alternative.
			case Leaderboard.TotalMuffins: PostLeaderboardResultByID(ID_LEADERBOARD_TOTAL_MUFFINS, score); break;
            case Leaderboard.TotalOnlineVersusWins: PostLeaderboardResultByID(ID_LEADERBOARD_TOTAL_ONLINE_VERSUS_MATCHES_WON, score); break;
			// Each level number here must match the case in LeaderboardIDForLevel for the same
			// board. A wrong number does not fail; it posts the score to another level's
			// leaderboard, or to the bridge leaderboard through the default case.
			case Leaderboard.TotalMuffinsOnLevelBridge: PostLeaderboardResultByID(LeaderboardIDForLevel(2, coop), score); break;
            case Leaderboard.TotalMuffinsOnLevelCastle: PostLeaderboardResultByID(LeaderboardIDForLevel(6, coop), score); break;
            case Leaderboard.TotalMuffinsOnLevelForest: PostLeaderboardResultByID(LeaderboardIDForLevel(3, coop), score); break;
            case Leaderboard.TotalMuffinsOnLevelGhostTown: PostLeaderboardResultByID(LeaderboardIDForLevel(7, coop), score); break;
            case Leaderboard.TotalMuffinsOnLevelGraveyard: PostLeaderboardResultByID(LeaderboardIDForLevel(4, coop), score); break;
            case Leaderboard.TotalMuffinsOnLevelLavaPit: PostLeaderboardResultByID(LeaderboardIDForLevel(9, coop), score); break;
            case Leaderboard.TotalMuffinsOnLevelWindMill: PostLeaderboardResultByID(LeaderboardIDForLevel(5, coop), score); break;
            case Leaderboard.TotalMuffinsOnLevelBeanstalk: PostLeaderboardResultByID(LeaderboardIDForLevel(10, coop), score); break;
			case Leaderboard.TotalMuffinsOnLevelChristmas: PostLeaderboardResultByID(LeaderboardIDForLevel(8, coop), score); break;
		}
	}

    #endregion
}

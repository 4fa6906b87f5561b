/// <summary>
/// Holds shared names and keys as constants. MENU_SCENE_UNLOADS and GAME_SCENE_UNLOADS list scene
/// names, mixing the scene constants declared below with literal names, and PopupScene appears in
/// both. Both are static readonly arrays, so their elements can still be changed at run time. The
/// other string constants are scene names, lookup keys, audio names and short reward prefixes such
/// as "PACK_". C_MAX_FASTESTTIME_FOR_UNLOCK and the two multiplayer limits are plain numbers.
/// Renaming a scene through its constant keeps both lists in step.
/// </summary>
public class Constants
{    
    public static readonly string[] MENU_SCENE_UNLOADS = new string[]
    {
        C_SCENE_MAINMENU,		
        "GUI",
        "PopupScene",
        "CharacterRideInMenu",
        C_SCENE_LEVELSELECTION,
		C_SCENE_LEVELSELECTION_WORLD_1,
		C_SCENE_LEVELSELECTION_WORLD_2,
		C_SCENE_LEVELSELECTION_WORLD_3,
	};

    public static readonly string[] GAME_SCENE_UNLOADS = new string[]
    {
        C_SCENE_EDITOR,
		C_SCENE_GAMETEST,
		C_SCENE_GAMEENDLESS,
		C_SCENE_GAMEUSERCREATED,
		"IngameGUI",
        "PopupScene",
        "GameBackground_World_1",
        "GameBackground_World_2",
        "GameBackground_World_3",
        "GameBackground_World_1_lowend",
        "GameBackground_World_2_lowend",
        "GameBackground_World_3_lowend",
        "IngameGUI_Endless",
        "IngameGUI_Normal",
        "IngameGUI_UserCreated"
    };

    public const float C_MAX_FASTESTTIME_FOR_UNLOCK = 3600f;

    public const string C_SCENE_LAUNCHSCENE = "LaunchScene";
    public const string C_SCENE_MAINMENU = "MainMenu";
    public const string C_SCENE_LEVELSELECTION = "Level_selection";
    public const string C_SCENE_LEVELSELECTION_WORLD_1 = "Level_selection_world1";
    public const string C_SCENE_LEVELSELECTION_WORLD_2 = "Level_selection_world2";
    public const string C_SCENE_LEVELSELECTION_WORLD_3 = "Level_selection_world3";
    public const string C_SCENE_EDITOR = "LevelEditor";
    public const string C_SCENE_EDITOR_TEST = "EditorTest";
    public const string C_SCENE_GAMETEST = "GameTest";
    public const string C_SCENE_GAMEENDLESS = "GameEndless";
    public const string C_SCENE_GAMEUSERCREATED = "GameUserCreated";

    public const int C_MAX_MULTIPLAYER_RETRIES = 3;
    public const int C_MAX_MULTIPLAYER_MATCHES_SHOWN = 32;

    public const string C_DATASHEET_INITIAL = "datasheet_initial";
    public const string C_DIAMONDS_LIMITED_OFFER_KEY = "limited_offer_diamonds";

    public const string C_PACK_LIMITED_OFFER_KEY_1 = "limited_offer_pack_1";
    public const string C_PACK_LIMITED_OFFER_KEY_2 = "limited_offer_pack_2";
    public const string C_MULTIPLAYER_LEVEL = "multiplayer_level";
    public const string C_USER_CREATED_LEVEL = "user_created_level";

    public const string C_LIMITED_TIME_OFFER_IS_OVER = "limited_time_is_over_pack_id";
    public const string C_WORLDMAP_PACK_AFTER_ONE_DAY = "worldmap_pack_after_one_day";
    public const string C_ADS_UNLOCK_ON_LEVEL_COMPLETE = "ads_unlock_on_level_complete";
    public const string C_SINGLE_STUNTS_REWARD = "single_stunt_reward";

    public const string C_DAILYCHALLENGE_MAX_RACES_PER_DAY = "dailychallenge_race_max_per_day";
    public const string C_DAILYCHALLENGE_DIAMONDS_COST = "dailychallenge_race_diamonds";

    public const string C_GHOST_OVERRIDE_ENABLED = "ghost_override_charride_enabled";
    public const string C_GHOST_OVERRIDE_CHARACTERS = "ghost_override_characters";
    public const string C_GHOST_OVERRIDE_RIDES = "ghost_override_rides";

    public const string C_COOLDOWN_WORLDMAP_PACK_TEASE = "worldmap_pack_tease";

    public const string C_CHEST_BRONZE_DIAMOND_COST = "chest_bronze_diamond_amount";
    public const string C_CHEST_SILVER_DIAMOND_COST = "chest_silver_diamond_amount";
    public const string C_CHEST_GOLD_DIAMOND_COST = "chest_gold_diamond_amount";
    public const string C_POWERUPS_ACTIVATE_RANDOM_REWARDING_FEATURE = "powerups_activate_random_rewarding_video";
    public const string C_SHOW_AD_WHEN_RETURNING_TO_MAIN_MENU = "show_ad_when_returning_to_menu";
    public const string C_SHOW_BUTTON_WATCH_AD_FOR_FREE_DIAMONDS = "show_watch_ad_for_free_diamonds_button_mainmenu_and_shop";

    public const string C_AUDIO_LEVEL_COMPLETE = "sfx_game_levelcompleted";
    public const string C_AUDIO_MUSIC_LEVEL_COMPLETE = "music_LevelComplete";


    public const string C_REWARD_DAILYCHALLENGELEAGUE_PREFIX = "DCL_";
    public const string C_REWARD_PACK_PREFIX = "PACK_";
    public const string C_REWARD_PRIZEWHEEL_PREFIX = "PW_";

    public const string C_REWARD_RIDE_PREFIX = "RI_";
    public const string C_REWARD_CHARACTER_PREFIX = "CH_";
}

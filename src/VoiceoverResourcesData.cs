/// <summary>
/// Holds string constants whose values repeat their own identifiers character for character, so
/// callers can use compile-checked names instead of bare literals. Most keys follow per-character
/// patterns over ten tokens: CRIMSON, LILY, MAPLE, MINT, OAKHEART, ORCHID, ROSE, STARFLOWER, THORN
/// and VIOLET. Alongside them sit shared keys for tutorial steps, energy, runs, rewards and store
/// prompts. Up to WHEEL_HINT the entries are in ordinal string order, and the last thirteen are
/// appended after it. Because the members are const, their values are copied into each calling
/// assembly at compile time, so changing a value means rebuilding every assembly that reads it.
/// </summary>
public static class VoiceoverResourcesData
{
	/// <summary>
	/// Each value equals its identifier; editing only the identifier leaves the string as it was,
	/// and the two then stop matching.
	/// </summary>
	public const string ACHIEVEMENTS_SCREEN = "ACHIEVEMENTS_SCREEN";
	/// <summary>
	/// The four armor keys use the suffixes EMBER, HEART, PETAL and POWERUP, and the same four
	/// suffixes recur under the ENHANCEMENT_ prefix further down.
	/// </summary>
	public const string ARMOR_EMBER = "ARMOR_EMBER";
	public const string ARMOR_HEART = "ARMOR_HEART";
	public const string ARMOR_PETAL = "ARMOR_PETAL";
	public const string ARMOR_POWERUP = "ARMOR_POWERUP";
	public const string BRUSH_SPARKLES = "BRUSH_SPARKLES";
	/// <summary>
	/// One name key per character token. This group spells Starflower as STARFLOWER, while its
	/// decor, store and bio-voiceover keys spell it STAR_FLOWER, so the two spellings are not
	/// interchangeable.
	/// </summary>
	public const string CHARACTER_NAME_CRIMSON = "CHARACTER_NAME_CRIMSON";
	public const string CHARACTER_NAME_LILY = "CHARACTER_NAME_LILY";
	public const string CHARACTER_NAME_MAPLE = "CHARACTER_NAME_MAPLE";
	public const string CHARACTER_NAME_MINT = "CHARACTER_NAME_MINT";
	public const string CHARACTER_NAME_OAKHEART = "CHARACTER_NAME_OAKHEART";
	public const string CHARACTER_NAME_ORCHID = "CHARACTER_NAME_ORCHID";
	public const string CHARACTER_NAME_ROSE = "CHARACTER_NAME_ROSE";
	public const string CHARACTER_NAME_STARFLOWER = "CHARACTER_NAME_STARFLOWER";
	public const string CHARACTER_NAME_THORN = "CHARACTER_NAME_THORN";
	public const string CHARACTER_NAME_VIOLET = "CHARACTER_NAME_VIOLET";
	public const string COMPLETED_BRANCH = "COMPLETED_BRANCH";
	/// <summary>
	/// Each character has a block of BIO, ENDING, INTRO, LEVEL2 through LEVEL6, and STORE.
	/// Numbering starts at LEVEL2, and no character has a LEVEL1 key. The other nine tokens repeat
	/// this block under their own prefixes, with two differences: Starflower's store key is
	/// STAR_FLOWER_STORE, and Mint adds MINT_STORE_ALT.
	/// </summary>
	public const string CRIMSON_BIO = "CRIMSON_BIO";
	public const string CRIMSON_ENDING = "CRIMSON_ENDING";
	public const string CRIMSON_INTRO = "CRIMSON_INTRO";
	public const string CRIMSON_LEVEL2 = "CRIMSON_LEVEL2";
	public const string CRIMSON_LEVEL3 = "CRIMSON_LEVEL3";
	public const string CRIMSON_LEVEL4 = "CRIMSON_LEVEL4";
	public const string CRIMSON_LEVEL5 = "CRIMSON_LEVEL5";
	public const string CRIMSON_LEVEL6 = "CRIMSON_LEVEL6";
	public const string CRIMSON_STORE = "CRIMSON_STORE";
	public const string DAILY_BONUS_1 = "DAILY_BONUS_1";
	public const string DAILY_BONUS_2 = "DAILY_BONUS_2";
	/// <summary>
	/// Decor descriptions give ten characters eight entries each, 01 through 08, for eighty keys in
	/// all. The zero-padded two-digit suffix keeps them in numeric order under ordinal sorting. A
	/// key built from an item number needs that leading zero: Rose's third item is
	/// DECOR_ROSE_03_DESC, not DECOR_ROSE_3_DESC.
	/// </summary>
	public const string DECOR_CRIMSON_01_DESC = "DECOR_CRIMSON_01_DESC";
	public const string DECOR_CRIMSON_02_DESC = "DECOR_CRIMSON_02_DESC";
	public const string DECOR_CRIMSON_03_DESC = "DECOR_CRIMSON_03_DESC";
	public const string DECOR_CRIMSON_04_DESC = "DECOR_CRIMSON_04_DESC";
	public const string DECOR_CRIMSON_05_DESC = "DECOR_CRIMSON_05_DESC";
	public const string DECOR_CRIMSON_06_DESC = "DECOR_CRIMSON_06_DESC";
	public const string DECOR_CRIMSON_07_DESC = "DECOR_CRIMSON_07_DESC";
	public const string DECOR_CRIMSON_08_DESC = "DECOR_CRIMSON_08_DESC";
	public const string DECOR_LILY_01_DESC = "DECOR_LILY_01_DESC";
	public const string DECOR_LILY_02_DESC = "DECOR_LILY_02_DESC";
	public const string DECOR_LILY_03_DESC = "DECOR_LILY_03_DESC";
	public const string DECOR_LILY_04_DESC = "DECOR_LILY_04_DESC";
	public const string DECOR_LILY_05_DESC = "DECOR_LILY_05_DESC";
	public const string DECOR_LILY_06_DESC = "DECOR_LILY_06_DESC";
	public const string DECOR_LILY_07_DESC = "DECOR_LILY_07_DESC";
	public const string DECOR_LILY_08_DESC = "DECOR_LILY_08_DESC";
	public const string DECOR_MAPLE_01_DESC = "DECOR_MAPLE_01_DESC";
	public const string DECOR_MAPLE_02_DESC = "DECOR_MAPLE_02_DESC";
	public const string DECOR_MAPLE_03_DESC = "DECOR_MAPLE_03_DESC";
	public const string DECOR_MAPLE_04_DESC = "DECOR_MAPLE_04_DESC";
	public const string DECOR_MAPLE_05_DESC = "DECOR_MAPLE_05_DESC";
	public const string DECOR_MAPLE_06_DESC = "DECOR_MAPLE_06_DESC";
	public const string DECOR_MAPLE_07_DESC = "DECOR_MAPLE_07_DESC";
	public const string DECOR_MAPLE_08_DESC = "DECOR_MAPLE_08_DESC";
	public const string DECOR_MINT_01_DESC = "DECOR_MINT_01_DESC";
	public const string DECOR_MINT_02_DESC = "DECOR_MINT_02_DESC";
	public const string DECOR_MINT_03_DESC = "DECOR_MINT_03_DESC";
	public const string DECOR_MINT_04_DESC = "DECOR_MINT_04_DESC";
	public const string DECOR_MINT_05_DESC = "DECOR_MINT_05_DESC";
	public const string DECOR_MINT_06_DESC = "DECOR_MINT_06_DESC";
	public const string DECOR_MINT_07_DESC = "DECOR_MINT_07_DESC";
	public const string DECOR_MINT_08_DESC = "DECOR_MINT_08_DESC";
	public const string DECOR_OAKHEART_01_DESC = "DECOR_OAKHEART_01_DESC";
	public const string DECOR_OAKHEART_02_DESC = "DECOR_OAKHEART_02_DESC";
	public const string DECOR_OAKHEART_03_DESC = "DECOR_OAKHEART_03_DESC";
	public const string DECOR_OAKHEART_04_DESC = "DECOR_OAKHEART_04_DESC";
	public const string DECOR_OAKHEART_05_DESC = "DECOR_OAKHEART_05_DESC";
	public const string DECOR_OAKHEART_06_DESC = "DECOR_OAKHEART_06_DESC";
	public const string DECOR_OAKHEART_07_DESC = "DECOR_OAKHEART_07_DESC";
	public const string DECOR_OAKHEART_08_DESC = "DECOR_OAKHEART_08_DESC";
	public const string DECOR_ORCHID_01_DESC = "DECOR_ORCHID_01_DESC";
	public const string DECOR_ORCHID_02_DESC = "DECOR_ORCHID_02_DESC";
	public const string DECOR_ORCHID_03_DESC = "DECOR_ORCHID_03_DESC";
	public const string DECOR_ORCHID_04_DESC = "DECOR_ORCHID_04_DESC";
	public const string DECOR_ORCHID_05_DESC = "DECOR_ORCHID_05_DESC";
	public const string DECOR_ORCHID_06_DESC = "DECOR_ORCHID_06_DESC";
	public const string DECOR_ORCHID_07_DESC = "DECOR_ORCHID_07_DESC";
	public const string DECOR_ORCHID_08_DESC = "DECOR_ORCHID_08_DESC";
	public const string DECOR_ROSE_01_DESC = "DECOR_ROSE_01_DESC";
	public const string DECOR_ROSE_02_DESC = "DECOR_ROSE_02_DESC";
	public const string DECOR_ROSE_03_DESC = "DECOR_ROSE_03_DESC";
	public const string DECOR_ROSE_04_DESC = "DECOR_ROSE_04_DESC";
	public const string DECOR_ROSE_05_DESC = "DECOR_ROSE_05_DESC";
	public const string DECOR_ROSE_06_DESC = "DECOR_ROSE_06_DESC";
	public const string DECOR_ROSE_07_DESC = "DECOR_ROSE_07_DESC";
	public const string DECOR_ROSE_08_DESC = "DECOR_ROSE_08_DESC";
	/// <summary>
	/// This character's decor keys write STAR_FLOWER with an underscore, unlike
	/// CHARACTER_NAME_STARFLOWER and STARFLOWER_BIO.
	/// </summary>
	public const string DECOR_STAR_FLOWER_01_DESC = "DECOR_STAR_FLOWER_01_DESC";
	public const string DECOR_STAR_FLOWER_02_DESC = "DECOR_STAR_FLOWER_02_DESC";
	public const string DECOR_STAR_FLOWER_03_DESC = "DECOR_STAR_FLOWER_03_DESC";
	public const string DECOR_STAR_FLOWER_04_DESC = "DECOR_STAR_FLOWER_04_DESC";
	public const string DECOR_STAR_FLOWER_05_DESC = "DECOR_STAR_FLOWER_05_DESC";
	public const string DECOR_STAR_FLOWER_06_DESC = "DECOR_STAR_FLOWER_06_DESC";
	public const string DECOR_STAR_FLOWER_07_DESC = "DECOR_STAR_FLOWER_07_DESC";
	public const string DECOR_STAR_FLOWER_08_DESC = "DECOR_STAR_FLOWER_08_DESC";
	public const string DECOR_THORN_01_DESC = "DECOR_THORN_01_DESC";
	public const string DECOR_THORN_02_DESC = "DECOR_THORN_02_DESC";
	public const string DECOR_THORN_03_DESC = "DECOR_THORN_03_DESC";
	public const string DECOR_THORN_04_DESC = "DECOR_THORN_04_DESC";
	public const string DECOR_THORN_05_DESC = "DECOR_THORN_05_DESC";
	public const string DECOR_THORN_06_DESC = "DECOR_THORN_06_DESC";
	public const string DECOR_THORN_07_DESC = "DECOR_THORN_07_DESC";
	public const string DECOR_THORN_08_DESC = "DECOR_THORN_08_DESC";
	public const string DECOR_VIOLET_01_DESC = "DECOR_VIOLET_01_DESC";
	public const string DECOR_VIOLET_02_DESC = "DECOR_VIOLET_02_DESC";
	public const string DECOR_VIOLET_03_DESC = "DECOR_VIOLET_03_DESC";
	public const string DECOR_VIOLET_04_DESC = "DECOR_VIOLET_04_DESC";
	public const string DECOR_VIOLET_05_DESC = "DECOR_VIOLET_05_DESC";
	public const string DECOR_VIOLET_06_DESC = "DECOR_VIOLET_06_DESC";
	public const string DECOR_VIOLET_07_DESC = "DECOR_VIOLET_07_DESC";
	public const string DECOR_VIOLET_08_DESC = "DECOR_VIOLET_08_DESC";
	public const string DOUBLE_EMBERS = "DOUBLE_EMBERS";
	/// <summary>
	/// This is a pair that differs only by the _ALT suffix, the same pairing used by
	/// FAILED_RUN_NEW_ITEMS_ALT and MINT_STORE_ALT.
	/// </summary>
	public const string EMBER_STORE_NOT_ENOUGH = "EMBER_STORE_NOT_ENOUGH";
	public const string EMBER_STORE_NOT_ENOUGH_ALT = "EMBER_STORE_NOT_ENOUGH_ALT";
	/// <summary>
	/// ENDLESS_MODE_F and ENDLESS_MODE_M differ only in their final letter. The ordinal ordering
	/// places ENDLESS_MODE_FAILED and ENDLESS_MODE_HIGH_SCORE between them.
	/// </summary>
	public const string ENDLESS_MODE_F = "ENDLESS_MODE_F";
	public const string ENDLESS_MODE_FAILED = "ENDLESS_MODE_FAILED";
	public const string ENDLESS_MODE_HIGH_SCORE = "ENDLESS_MODE_HIGH_SCORE";
	public const string ENDLESS_MODE_M = "ENDLESS_MODE_M";
	/// <summary>
	/// ENERGY_LOW_INGAME is its own key rather than a variant built from ENERGY_LOW, and it sorts
	/// right after it because it shares that prefix.
	/// </summary>
	public const string ENERGY_EMPTY = "ENERGY_EMPTY";
	public const string ENERGY_FULL = "ENERGY_FULL";
	public const string ENERGY_LOW = "ENERGY_LOW";
	public const string ENERGY_LOW_INGAME = "ENERGY_LOW_INGAME";
	/// <summary>
	/// These share the EMBER, HEART, PETAL and POWERUP suffixes with the ARMOR_ keys, so each
	/// suffix has exactly one key under each of the two prefixes.
	/// </summary>
	public const string ENHANCEMENT_EMBER = "ENHANCEMENT_EMBER";
	public const string ENHANCEMENT_HEART = "ENHANCEMENT_HEART";
	public const string ENHANCEMENT_PETAL = "ENHANCEMENT_PETAL";
	public const string ENHANCEMENT_POWERUP = "ENHANCEMENT_POWERUP";
	/// <summary>
	/// Evolution keys run from 1 to 4 without zero padding, unlike the 01 to 08 decor suffixes, so
	/// no leading zero belongs here.
	/// </summary>
	public const string EVOLUTION_1 = "EVOLUTION_1";
	public const string EVOLUTION_2 = "EVOLUTION_2";
	public const string EVOLUTION_3 = "EVOLUTION_3";
	public const string EVOLUTION_4 = "EVOLUTION_4";
	public const string FAILED_RUN_NEW_ITEMS = "FAILED_RUN_NEW_ITEMS";
	public const string FAILED_RUN_NEW_ITEMS_ALT = "FAILED_RUN_NEW_ITEMS_ALT";
	public const string FAILED_RUN_NO_ENERGY = "FAILED_RUN_NO_ENERGY";
	/// <summary>
	/// There is one first-flower key per character token, using the STARFLOWER spelling. The
	/// numbered FLOWER_AWARDED_1 to _3 keys below carry no token, and FLOWER_AWARDED_RANDOM sits
	/// among the appended keys at the end.
	/// </summary>
	public const string FIRST_FLOWER_AWARDED_CRIMSON = "FIRST_FLOWER_AWARDED_CRIMSON";
	public const string FIRST_FLOWER_AWARDED_LILY = "FIRST_FLOWER_AWARDED_LILY";
	public const string FIRST_FLOWER_AWARDED_MAPLE = "FIRST_FLOWER_AWARDED_MAPLE";
	public const string FIRST_FLOWER_AWARDED_MINT = "FIRST_FLOWER_AWARDED_MINT";
	public const string FIRST_FLOWER_AWARDED_OAKHEART = "FIRST_FLOWER_AWARDED_OAKHEART";
	public const string FIRST_FLOWER_AWARDED_ORCHID = "FIRST_FLOWER_AWARDED_ORCHID";
	public const string FIRST_FLOWER_AWARDED_ROSE = "FIRST_FLOWER_AWARDED_ROSE";
	public const string FIRST_FLOWER_AWARDED_STARFLOWER = "FIRST_FLOWER_AWARDED_STARFLOWER";
	public const string FIRST_FLOWER_AWARDED_THORN = "FIRST_FLOWER_AWARDED_THORN";
	public const string FIRST_FLOWER_AWARDED_VIOLET = "FIRST_FLOWER_AWARDED_VIOLET";
	public const string FLOWER_AWARDED_1 = "FLOWER_AWARDED_1";
	public const string FLOWER_AWARDED_2 = "FLOWER_AWARDED_2";
	public const string FLOWER_AWARDED_3 = "FLOWER_AWARDED_3";
	/// <summary>
	/// Tutorial keys are numbered 01 through 18 with zero padding, so the ordinal order of the
	/// strings matches the numeric sequence. The unnumbered FTUX_PETAL_METER and FTUX_SWIPE_ keys
	/// sort after FTUX_18 because a letter orders above a digit in ordinal comparison.
	/// </summary>
	public const string FTUX_01_EMBERS = "FTUX_01_EMBERS";
	public const string FTUX_02_NEW_BRANCHES = "FTUX_02_NEW_BRANCHES";
	public const string FTUX_03_WHEEL = "FTUX_03_WHEEL";
	public const string FTUX_04_GROOMING = "FTUX_04_GROOMING";
	public const string FTUX_05_GROOMING_HINT = "FTUX_05_GROOMING_HINT";
	public const string FTUX_06_GROOMING_DONE = "FTUX_06_GROOMING_DONE";
	public const string FTUX_07_ENERGY = "FTUX_07_ENERGY";
	public const string FTUX_08_FEEDING = "FTUX_08_FEEDING";
	public const string FTUX_09_FEEDING_HINT = "FTUX_09_FEEDING_HINT";
	public const string FTUX_10_FULL_ENERGY = "FTUX_10_FULL_ENERGY";
	public const string FTUX_11_ROOM_DECOR = "FTUX_11_ROOM_DECOR";
	public const string FTUX_12_PLACE_DECOR = "FTUX_12_PLACE_DECOR";
	public const string FTUX_13_ARMOR = "FTUX_13_ARMOR";
	public const string FTUX_14_ARMOR_CONIFRM = "FTUX_14_ARMOR_CONIFRM";
	public const string FTUX_15_ENHANCE_DOCK = "FTUX_15_ENHANCE_DOCK";
	public const string FTUX_16_RUN_BUTTON = "FTUX_16_RUN_BUTTON";
	public const string FTUX_17_ACHIEVEMENTS = "FTUX_17_ACHIEVEMENTS";
	public const string FTUX_18_COLLECT = "FTUX_18_COLLECT";
	public const string FTUX_PETAL_METER = "FTUX_PETAL_METER";
	public const string FTUX_SWIPE_LEFT = "FTUX_SWIPE_LEFT";
	public const string FTUX_SWIPE_RIGHT = "FTUX_SWIPE_RIGHT";
	public const string FTUX_SWIPE_UP = "FTUX_SWIPE_UP";
	public const string KEEP_GOING = "KEEP_GOING";
	public const string KEEP_GOING_NOADS = "KEEP_GOING_NOADS";
	public const string LILY_BIO = "LILY_BIO";
	public const string LILY_ENDING = "LILY_ENDING";
	public const string LILY_INTRO = "LILY_INTRO";
	public const string LILY_LEVEL2 = "LILY_LEVEL2";
	public const string LILY_LEVEL3 = "LILY_LEVEL3";
	public const string LILY_LEVEL4 = "LILY_LEVEL4";
	public const string LILY_LEVEL5 = "LILY_LEVEL5";
	public const string LILY_LEVEL6 = "LILY_LEVEL6";
	public const string LILY_STORE = "LILY_STORE";
	public const string MAPLE_BIO = "MAPLE_BIO";
	public const string MAPLE_ENDING = "MAPLE_ENDING";
	public const string MAPLE_INTRO = "MAPLE_INTRO";
	public const string MAPLE_LEVEL2 = "MAPLE_LEVEL2";
	public const string MAPLE_LEVEL3 = "MAPLE_LEVEL3";
	public const string MAPLE_LEVEL4 = "MAPLE_LEVEL4";
	public const string MAPLE_LEVEL5 = "MAPLE_LEVEL5";
	public const string MAPLE_LEVEL6 = "MAPLE_LEVEL6";
	public const string MAPLE_STORE = "MAPLE_STORE";
	public const string MINT_BIO = "MINT_BIO";
	public const string MINT_ENDING = "MINT_ENDING";
	public const string MINT_INTRO = "MINT_INTRO";
	public const string MINT_LEVEL2 = "MINT_LEVEL2";
	public const string MINT_LEVEL3 = "MINT_LEVEL3";
	public const string MINT_LEVEL4 = "MINT_LEVEL4";
	public const string MINT_LEVEL5 = "MINT_LEVEL5";
	public const string MINT_LEVEL6 = "MINT_LEVEL6";
	public const string MINT_STORE = "MINT_STORE";
	public const string MINT_STORE_ALT = "MINT_STORE_ALT";
	/// <summary>
	/// Normal mode has one failure key per character token, using the STARFLOWER spelling. Endless
	/// mode instead has the single untokened ENDLESS_MODE_FAILED.
	/// </summary>
	public const string NORMAL_MODE_FAILED_CRIMSON = "NORMAL_MODE_FAILED_CRIMSON";
	public const string NORMAL_MODE_FAILED_LILY = "NORMAL_MODE_FAILED_LILY";
	public const string NORMAL_MODE_FAILED_MAPLE = "NORMAL_MODE_FAILED_MAPLE";
	public const string NORMAL_MODE_FAILED_MINT = "NORMAL_MODE_FAILED_MINT";
	public const string NORMAL_MODE_FAILED_OAKHEART = "NORMAL_MODE_FAILED_OAKHEART";
	public const string NORMAL_MODE_FAILED_ORCHID = "NORMAL_MODE_FAILED_ORCHID";
	public const string NORMAL_MODE_FAILED_ROSE = "NORMAL_MODE_FAILED_ROSE";
	public const string NORMAL_MODE_FAILED_STARFLOWER = "NORMAL_MODE_FAILED_STARFLOWER";
	public const string NORMAL_MODE_FAILED_THORN = "NORMAL_MODE_FAILED_THORN";
	public const string NORMAL_MODE_FAILED_VIOLET = "NORMAL_MODE_FAILED_VIOLET";
	public const string OAKHEART_BIO = "OAKHEART_BIO";
	public const string OAKHEART_ENDING = "OAKHEART_ENDING";
	public const string OAKHEART_INTRO = "OAKHEART_INTRO";
	public const string OAKHEART_LEVEL2 = "OAKHEART_LEVEL2";
	public const string OAKHEART_LEVEL3 = "OAKHEART_LEVEL3";
	public const string OAKHEART_LEVEL4 = "OAKHEART_LEVEL4";
	public const string OAKHEART_LEVEL5 = "OAKHEART_LEVEL5";
	public const string OAKHEART_LEVEL6 = "OAKHEART_LEVEL6";
	public const string OAKHEART_STORE = "OAKHEART_STORE";
	public const string ORCHID_BIO = "ORCHID_BIO";
	public const string ORCHID_ENDING = "ORCHID_ENDING";
	public const string ORCHID_INTRO = "ORCHID_INTRO";
	public const string ORCHID_LEVEL2 = "ORCHID_LEVEL2";
	public const string ORCHID_LEVEL3 = "ORCHID_LEVEL3";
	public const string ORCHID_LEVEL4 = "ORCHID_LEVEL4";
	public const string ORCHID_LEVEL5 = "ORCHID_LEVEL5";
	public const string ORCHID_LEVEL6 = "ORCHID_LEVEL6";
	public const string ORCHID_STORE = "ORCHID_STORE";
	/// <summary>
	/// OUTRO_1 is the only OUTRO_ key, even though it carries a number.
	/// </summary>
	public const string OUTRO_1 = "OUTRO_1";
	public const string ROSE_BIO = "ROSE_BIO";
	public const string ROSE_ENDING = "ROSE_ENDING";
	public const string ROSE_INTRO = "ROSE_INTRO";
	public const string ROSE_LEVEL2 = "ROSE_LEVEL2";
	public const string ROSE_LEVEL3 = "ROSE_LEVEL3";
	public const string ROSE_LEVEL4 = "ROSE_LEVEL4";
	public const string ROSE_LEVEL5 = "ROSE_LEVEL5";
	public const string ROSE_LEVEL6 = "ROSE_LEVEL6";
	public const string ROSE_STORE = "ROSE_STORE";
	public const string SELECT_HORSE_SWIPE = "SELECT_HORSE_SWIPE";
	public const string SELECT_HORSE_TAP = "SELECT_HORSE_TAP";
	/// <summary>
	/// Starflower's block has no STARFLOWER_STORE. Its store key is STAR_FLOWER_STORE a few lines
	/// down, and it falls after the STARTOFRUN_ keys because '_' orders above 'T'.
	/// </summary>
	public const string STARFLOWER_BIO = "STARFLOWER_BIO";
	public const string STARFLOWER_ENDING = "STARFLOWER_ENDING";
	public const string STARFLOWER_INTRO = "STARFLOWER_INTRO";
	public const string STARFLOWER_LEVEL2 = "STARFLOWER_LEVEL2";
	public const string STARFLOWER_LEVEL3 = "STARFLOWER_LEVEL3";
	public const string STARFLOWER_LEVEL4 = "STARFLOWER_LEVEL4";
	public const string STARFLOWER_LEVEL5 = "STARFLOWER_LEVEL5";
	public const string STARFLOWER_LEVEL6 = "STARFLOWER_LEVEL6";
	public const string STARTOFRUN_ENHANCEMENTS = "STARTOFRUN_ENHANCEMENTS";
	public const string STARTOFRUN_SPEEDBURST = "STARTOFRUN_SPEEDBURST";
	public const string STAR_FLOWER_STORE = "STAR_FLOWER_STORE";
	public const string THORN_BIO = "THORN_BIO";
	public const string THORN_ENDING = "THORN_ENDING";
	public const string THORN_INTRO = "THORN_INTRO";
	public const string THORN_LEVEL2 = "THORN_LEVEL2";
	public const string THORN_LEVEL3 = "THORN_LEVEL3";
	public const string THORN_LEVEL4 = "THORN_LEVEL4";
	public const string THORN_LEVEL5 = "THORN_LEVEL5";
	public const string THORN_LEVEL6 = "THORN_LEVEL6";
	public const string THORN_STORE = "THORN_STORE";
	public const string TREE_EXIT = "TREE_EXIT";
	public const string UPSELL_CHARACTER = "UPSELL_CHARACTER";
	public const string VIOLET_BIO = "VIOLET_BIO";
	public const string VIOLET_ENDING = "VIOLET_ENDING";
	public const string VIOLET_INTRO = "VIOLET_INTRO";
	public const string VIOLET_LEVEL2 = "VIOLET_LEVEL2";
	public const string VIOLET_LEVEL3 = "VIOLET_LEVEL3";
	public const string VIOLET_LEVEL4 = "VIOLET_LEVEL4";
	public const string VIOLET_LEVEL5 = "VIOLET_LEVEL5";
	public const string VIOLET_LEVEL6 = "VIOLET_LEVEL6";
	public const string VIOLET_STORE = "VIOLET_STORE";
	public const string WHEEL_HINT = "WHEEL_HINT";
	/// <summary>
	/// From here the ordinal order restarts, and these thirteen keys follow WHEEL_HINT instead of
	/// sitting at their sorted places. The bio-voiceover keys are a second per-character set,
	/// separate from the _BIO keys above. They spell the token STAR_FLOWER, as the decor and store
	/// keys do.
	/// </summary>
	public const string BIO_VOICEOVER_CRIMSON = "BIO_VOICEOVER_CRIMSON";
	public const string BIO_VOICEOVER_LILY = "BIO_VOICEOVER_LILY";
	public const string BIO_VOICEOVER_MAPLE = "BIO_VOICEOVER_MAPLE";
	public const string BIO_VOICEOVER_MINT = "BIO_VOICEOVER_MINT";
	public const string BIO_VOICEOVER_OAKHEART = "BIO_VOICEOVER_OAKHEART";
	public const string BIO_VOICEOVER_ORCHID = "BIO_VOICEOVER_ORCHID";
	public const string BIO_VOICEOVER_ROSE = "BIO_VOICEOVER_ROSE";
	public const string BIO_VOICEOVER_STAR_FLOWER = "BIO_VOICEOVER_STAR_FLOWER";
	public const string BIO_VOICEOVER_THORN = "BIO_VOICEOVER_THORN";
	public const string BIO_VOICEOVER_VIOLET = "BIO_VOICEOVER_VIOLET";
	/// <summary>
	/// Two carousel idle keys split by locked or unlocked state, with RANDOM in both the identifier
	/// and the value.
	/// </summary>
	public const string CAROUSEL_IDLE_RANDOM_LOCKED = "CAROUSEL_IDLE_RANDOM_LOCKED";
	public const string CAROUSEL_IDLE_RANDOM_UNLOCKED = "CAROUSEL_IDLE_RANDOM_UNLOCKED";
	/// <summary>
	/// This pairs with the numbered FLOWER_AWARDED_1 to _3 keys earlier in the class but sits
	/// outside their sorted position.
	/// </summary>
	public const string FLOWER_AWARDED_RANDOM = "FLOWER_AWARDED_RANDOM";
}

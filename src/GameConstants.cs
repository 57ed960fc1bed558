/// <summary>
/// A convenient way to find important keys in the game. This class contains
/// the service, store and save keys that the game uses. 
/// </summary>
public class GameConstants
{
    public const string DATA_SERVER_CLIENT_APP_NAME = "Jalriza2.1";

    public const string APP_ID = "YOUR_APP_ID";
    public const string FACEBOOK_PUBLISH_ID = "YOUR_FACEBOOK_APP_ID";
    
    public const string FLURRY_KEY = "YOUR_FLURRY_API_KEY";

    public const string MAIN_MENU_MORE_APPS_BUTTON_PREFAB_PATH = "Prefabs/MoreApps/MainMenu_MoreAppsAnchor";
    public const string IN_GAME_MORE_APPS_BUTTON_PREFAB_PATH = "Prefabs/MoreApps/InGame_MoreAppsAnchor";

    /// <summary>
    /// Ad location names sent to Chartboost; they must match locations set up for the app.
    /// </summary>
    public const string CHARTBOOST_PAUSE_LOCATION = "Pause";
    public const string CHARTBOOST_FAIL_LOCATION = "Fail";
    public const string CHARTBOOST_STABLE_LOCATION = "Stable";

    /// Store constants 
    public const string ALL_PACKS = "UNLOCK_ALL";
    public const string APPSTORE_APP_ID = "com.example.googleplay.Jalriza";
    public const string STORE_KEY = "YOUR_STORE_PUBLIC_KEY";
    public const string PRIVACY_POLICY_URL = "http://www.studio.example/?p=privacy&hide_topbar=yes";
    public const string STORE_PRODUCT_KEY = "Product";
    
    /// Daily Bonus Constants 
    public const string GO_TO_TREETOP_DAILY_BONUS_ACTION = "GO_TO_TREETOP_BONUS";

    ///Cross Platform constants
    public const string FLOW_CLOSE_ACTION_KEY = "CLOSE";

    /// <summary>
    /// Version-like string used as a marker value for returning users.
    /// </summary>
    public const string RETURNING_USER_TYPE = "1.0";

    /// Site phone size constant
    public const float IPHONE_SCREEN_SIZE = 5.56f;

    /// How much space is left on device to determine downsizing quality
    public const float MIN_DEVICE_SPACE_REQUIRED = 5f;


    /// User defaults constant 
    public const string IS_LOW_END_SAVE_KEY = "IS_LOW_END";
    /// <summary>
    /// Key names for saved settings. Changing them loses values already stored under the old names.
    /// </summary>
    public const string ANDROID_QUALITY_KEY = "ANDROID_QUALITY";

    public const string GO_TO_SPLASH_KEY = "GO_TO_SPLASH";

    /// Have the option to use a shapegate for incentivized ads
    public const string USING_SHAPE_GATE_FOR_INCENTIVIZED_AD_KEY = "UseShapeGateForIncentivizedAd";
}

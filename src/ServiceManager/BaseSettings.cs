/*
 * Declares remote app settings as static DataFields. Each one pairs the server column name with a
 * default value. GameSettingFields chooses which fields SettingsSynchronizer overwrites from the
 * first row of the server's Settings result. Callers read Value and cast it to the default's type,
 * so a server value must keep that type.
 */
namespace ServiceManager
{
    public class BaseSettings
    {
        public BaseSettings()
        {
        }
        #region App setting

        /// <summary>
        /// When true, DataUtil.SettingsSyncAvailable reports a sync as available whatever the
        /// elapsed time.
        /// </summary>
        public static DataField ForceAppUpdate = new DataField("force_app_update", false);
        public static DataField ForceFBLogin = new DataField("force_fb_login", false);
        /// <summary>
        /// Given in seconds. SettingsSynchronizer casts it to int and compares it with the seconds
        /// since the last successful settings sync.
        /// </summary>
        public static DataField SyncSettingsInterval = new DataField("sync_settings_interval", 60);
        /// <summary>
        /// Given in seconds. UserDataSynchronizer.SyncDB uses it the same way for user data.
        /// </summary>
        public static DataField SyncDataInterval = new DataField("sync_data_interval", 60);
        public static DataField ShowRatingInterval = new DataField("show_rating_interval", 8);
        public static DataField MinVersion = new DataField("android_min_version", string.Empty);
        public static DataField WrongVersions = new DataField("android_wrong_versions", string.Empty);
        public static DataField NoDataSyncVersions = new DataField("no_data_sync_versions", string.Empty);
        public static DataField LandingPageUrl = new DataField("landing_page_url", string.Empty);
        public static DataField FBUrl= new DataField("fb_url", "https://www.facebook.com/ExampleStudio");
        /// <summary>
        /// The default ends in "u=" so that the URL to share can be appended directly.
        /// </summary>
        public static DataField FBSharer= new DataField("fb_sharer", "http://www.facebook.com/sharer.php?u=");
        public static DataField AndroidUrl = new DataField("android_url", string.Empty);
        public static DataField IOSUrl = new DataField("ios_url", string.Empty);
        public static DataField AmazonUrl = new DataField("amazon_url", string.Empty);
        public static DataField AndroidProUrl = new DataField("android_pro_url", string.Empty);
        public static DataField IOSProUrl = new DataField("ios_pro_url", string.Empty);
        public static DataField AmazonProUrl = new DataField("amazon_pro_url", string.Empty);
        public static DataField IOSMoreAppUrl = new DataField("ios_more_app_url", "https://itunes.apple.com/developer/example-developer/id000000000");
        public static DataField AndroidMoreAppUrl = new DataField("android_more_app_url", "https://play.google.com/store/apps/developer?id=ExampleDeveloper");


        /// <summary>
        /// Check Location
        /// </summary>
        public static DataField LocationAPI = new DataField("location_api", "http://ipinfo.io/json");
        /// <summary>
        /// Neither domain is listed in GameSettingFields, so the settings sync through that array
        /// leaves both at their defaults.
        /// </summary>
        public static DataField PrivateDomain = new DataField("private_domain", "https://api.games-studio.example");
        public static DataField PublicDomain = new DataField("public_domain", "http://www.games-studio.example");
        /// <summary>
        /// 3600 seconds is one hour.
        /// </summary>
        public static DataField SyncStoreItemsInterval = new DataField("sync_storeitems_interval", 3600);
        public static DataField MaxCoversDownload = new DataField("max_covers_download", 1000);
        public static DataField MaxContentsDownload = new DataField("max_contents_download", 1);
        public static DataField UnlockingDebugModeSpell = new DataField("unlocking_debug_mode_spell", "debugkila");
        /// <summary>
        /// Not listed in GameSettingFields.
        /// </summary>
        public static DataField CheckSubscriptionInterval = new DataField("check_subscription_interval",3600);
        /// <summary>
        /// Unlike the interval fields, this default is a float, not an int.
        /// </summary>
        public static DataField QuoteTotalNumber = new DataField("quote_total_number",10f);
        public static DataField DefaultMail = new DataField("default_mail","noreply@games-studio.example");       
        /// <summary>
        /// TrackingController counts a resume as a new play only when the app was in the background
        /// longer than this many seconds.
        /// </summary>
        public static DataField BackroundMinimumTime = new DataField("backround_minimum_time",60);
        /// <summary>
        /// 24 * 3600 = 86400 seconds, so the location is refreshed at most about once a day.
        /// </summary>
        public static DataField RefreshLocationInterval = new DataField("refresh_location_interval", 24 * 3600);
        /// <summary>
        /// Not listed in GameSettingFields, so that sync keeps this default.
        /// </summary>
        public static DataField AnyAdsLimitTime = new DataField("any_ads_limit_time", 10);
        public static DataField ListIgnoreIPs = new DataField("list_ignore_ips", string.Empty);
        public static DataField EnableAds = new DataField("enable_ads", true);
        /// <summary>
        /// DataUtil.IsDebugStat compares this with the device UUID. Leaving it empty turns debug
        /// mode off.
        /// </summary>
        public static DataField DebugUUID = new DataField("debug_uuid", string.Empty);
        

        #endregion

        #region Game Settings
        /// <summary>
        /// FBSharer, PrivateDomain, PublicDomain, CheckSubscriptionInterval and AnyAdsLimitTime are
        /// absent from this array. StoreData only writes the fields listed here.
        /// </summary>
        public static DataField[] GameSettingFields =
        {
            LandingPageUrl,
            FBUrl,
            AndroidProUrl,
            IOSProUrl,
            AmazonProUrl,
            AndroidUrl,
            IOSUrl,
            AmazonUrl,
            IOSMoreAppUrl,
            AndroidMoreAppUrl,
            LocationAPI,
            ForceAppUpdate,
            ForceFBLogin,
            SyncSettingsInterval,
            SyncDataInterval,
            ShowRatingInterval,
            MinVersion,
            WrongVersions,
            NoDataSyncVersions,
            SyncStoreItemsInterval,
            MaxCoversDownload,
            MaxContentsDownload,
            UnlockingDebugModeSpell,
			QuoteTotalNumber,
            DefaultMail,
            BackroundMinimumTime,
            RefreshLocationInterval,
            ListIgnoreIPs,
            EnableAds,
            DebugUUID
        };

        #endregion
    }
}

/*
 * Declares the per-device and per-user values sent to the server as static DataFields, each keyed
 * by its server column name. DataFields lists the ones DataUtil.GetUserData copies into every
 * user-data upload. UserId is not in that list; it records the server object ID instead.
 */
using UnityEngine;

namespace ServiceManager
{
    public class BaseUserData
    {
        public BaseUserData()
        {
        }

        #region Static variables

        /// <summary>
        /// DataUtil.GetUserData overwrites this key's value in the payload with the UUID kept in
        /// prefs by GetDeviceUUID.
        /// </summary>
        public static readonly DataField UUID = new DataField("device_uuid", string.Empty, false);
        public static readonly DataField iOSDeviceToken = new DataField("ios_device_token", string.Empty, false);
        public static readonly DataField AndroidDeviceToken = new DataField("android_device_token", string.Empty, false);
        public static readonly DataField AmazoneDeviceToken = new DataField("amazon_device_token", string.Empty, false);
        /// <summary>
        /// Set from the running app when the class is first used, so each launch reports its own
        /// version.
        /// </summary>
        public static readonly DataField CurrentVersion = new DataField("current_version", Util.GetAppVersion(), true);
        public static readonly DataField UnityVersion = new DataField("unity_version", Application.unityVersion, true);

        /// <summary>
        /// Raised by DataUtil.IncreasePlayCount, which ignores calls that come within 5 seconds of
        /// the previous one.
        /// </summary>
        public static readonly DataField PlayTimeCount = new DataField("play_count", 0, false);
        public static readonly DataField PlayFinishCount = new DataField("play_finish_count", 0, false);
        public static readonly DataField PlayCountByPausedTime = new DataField("play_count_by_paused_time", 0, false);
        /// <summary>
        /// Holds the total seconds of foreground play, added by TrackingController each time the
        /// app pauses.
        /// </summary>
        public static readonly DataField PlayTimeSpend = new DataField("play_time", 0, false);
        public static readonly DataField CountIAP = new DataField("count_iap", 0, false);
        public static readonly DataField SpentIAP = new DataField("spent_iap", 0f, false);
        public static readonly DataField LocalIP = new DataField("ip", string.Empty);
        public static readonly DataField Country = new DataField("country", string.Empty);
        public static readonly DataField Location = new DataField("location", string.Empty);

        public static readonly DataField PackageName = new DataField("package_name", Util.GetPackageName());

        /// <summary>
        /// An empty value means no server record is known yet. UserDataSynchronizer then looks up
        /// or creates one, and GetUserDataUrl returns the bare collection URL.
        /// </summary>
        public static readonly DataField UserId = new DataField("object_id", string.Empty);

        /// <summary>
        /// GetUserData adds these keys with Hashtable.Add. A key repeated here, or also present in
        /// UserData.DataFields, would throw ArgumentException.
        /// </summary>
        public static readonly DataField[] DataFields =
        {
            UUID,
            iOSDeviceToken,
            AndroidDeviceToken,
            AmazoneDeviceToken,
            CurrentVersion,
            UnityVersion,
            PlayTimeCount,
            PlayFinishCount,
            PlayTimeSpend,
            CountIAP,
            SpentIAP,
            PlayCountByPausedTime,
            LocalIP,
            Country,
            Location,
            PackageName
        };

        #endregion
    }
}

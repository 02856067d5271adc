/*
 * Provides shared helpers for the sync services. It builds the user-data payload, keeps a
 * persistent device UUID, and throttles requests per sync type. It also copies server values into
 * DataFields and maintains the play and purchase counters that go out with the next user-data
 * upload. The three sync flags are cleared when a sync starts and set when it succeeds, so a false
 * flag makes the synchronizers retry without waiting for their interval.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

namespace ServiceManager
{
    public class DataUtil
    {
        public DataUtil()
        {
        }
        public static readonly DataField UserDataSync = new DataField("user_data_sync", false);
        public static readonly DataField IAPDataSync = new DataField("iap_data_sync", false);
        /// <summary>
        /// SettingsSynchronizer sets this to false before each fetch and to true in
        /// OnAPISettingsUpdateComplete.
        /// </summary>
        public static readonly DataField SettingsDataSync = new DataField("settings_data_sync", false);

        static object lockGetUser = new object();

        /// <summary>
        /// An empty UserId gives the collection URL, used to create a record. Otherwise the ID is
        /// appended, for example ".../UserData/abc12", to address the existing record.
        /// </summary>
        public static string GetUserDataUrl()
        {
            string pk = BaseUserData.UserId.Value.ToString().Trim();
            if (pk.Equals(string.Empty))
            {
                return API.USER_DATA_URL;
            }
            return API.USER_DATA_URL + pk;
        }

        #region Network

        /// <summary>
        /// The lock stops concurrent callers from building payloads at the same time. Every key
        /// goes in through Add, so a duplicate key anywhere in these lists throws.
        /// </summary>
        public static Hashtable GetUserData()
        {
            lock (lockGetUser){
                Hashtable userData = new Hashtable();
                // This is fetched before the loops so that a missing UUID is generated and saved
                // first.
                string deviceUUID = GetDeviceUUID();
                foreach (DataField field in BaseUserData.DataFields)
                {
                    userData.Add(field.Key, field.Value);
                }
                foreach (DataField field in UserData.DataFields)
                {
                    userData.Add(field.Key, field.Value);
                }
                // The indexer is used here, not Add, because the UUID key was already inserted by
                // the first loop.
                userData[BaseUserData.UUID.Key] = deviceUUID;
                userData.Add("device_model", SystemInfo.deviceModel);
                userData.Add("device_os", SystemInfo.operatingSystem);
                userData.Add("device_name", SystemInfo.deviceName);
                userData.Add("device_memory", SystemInfo.systemMemorySize);
                userData.Add("device_processor_count", SystemInfo.processorCount);
                userData.Add("device_processor_type", SystemInfo.processorType);
                return userData;
            }
        }


        #endregion

        #region Settings Sync

        /// <summary>
        /// A stored time of 0 means settings were never synced. Example: interval 60, last sync at
        /// 1000, now 1061 gives 61 &gt; 60, so a sync is available; at 1060 it is not.
        /// </summary>
        public static bool SettingsSyncAvailable()
        {
            int lastSyncTime = ExtendedPlayerPrefs.GetInt("key_last_sync_settings_time");

            if (lastSyncTime == 0) return true;

            if ((bool)BaseSettings.ForceAppUpdate.Value) return true;
            int currentSecondTime = Util.GetCurrentSecondTime();

            int settingUpdateInterval = (int)BaseSettings.SyncSettingsInterval.Value;
            return currentSecondTime - lastSyncTime > settingUpdateInterval;
        }

        #endregion

        #region Static

        static object _lock = new object();
        /// <summary>
        /// A stored value shorter than 36 characters, the length of a hyphenated GUID string,
        /// counts as missing; an empty value is one case. A new lowercase GUID is then generated
        /// and saved. The lock keeps two callers from generating different IDs.
        /// </summary>
        public static string GetDeviceUUID()
        {
            lock (_lock)
            {
                string uuid = ExtendedPlayerPrefs.GetString(BaseUserData.UUID.Key, string.Empty);

                if (uuid.Trim().Length < 36)
                {
                    System.Guid guid = System.Guid.NewGuid();
                    uuid = guid.ToString().ToLower();
                    ExtendedPlayerPrefs.SetString(BaseUserData.UUID.Key, uuid);
                }
                return uuid;
            }
        }
        #endregion


        #region UTILS
        static object _CheckSync = new object();
        /// <summary>
        /// Maps a lowercased sync type to the last time it was allowed. It lives in memory only and
        /// starts empty on each launch.
        /// </summary>
        static Dictionary<string, int> objLastRequestTimes = new Dictionary<string, int>();


        /// <summary>
        /// Allows one request per type when more than 6 seconds have passed since the last allowed
        /// one. Example: allowed at 100, so 106 is refused (6 is not &gt; 6) and 107 is allowed. A
        /// refused call leaves the stored time alone. Type names are compared without regard to
        /// case.
        /// </summary>
        public static bool CanSync(string type)
        {
            lock (_CheckSync)
            {
                int currentSecondTime = Util.GetCurrentSecondTime();
                string key = type.ToLower();
                int lastTime = 0;
                if (objLastRequestTimes.ContainsKey(key))
                {
                    lastTime = objLastRequestTimes[key];
                }
                int minimumTime = 6;
                int distanceTime = currentSecondTime - lastTime;
                if (distanceTime > minimumTime)
                {
                    if (objLastRequestTimes.ContainsKey(key))
                    {
                        objLastRequestTimes[key] = currentSecondTime;
                    }
                    else
                    {
                        objLastRequestTimes.Add(key, currentSecondTime);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion


        #region HELPER
        /// <summary>
        /// Returns the shared static dictionary itself. Any change a caller makes to it alters the
        /// headers for every later request.
        /// </summary>
        public static Dictionary<string, string> GetHeaders()
        {
            return API.ParseHeaders;
        }

        /// <summary>
        /// Only fields whose key appears in data are overwritten; the rest keep their current
        /// values. Null or empty data does nothing. If an exception occurs partway through, it is
        /// logged, and the fields updated before it keep their new values.
        /// </summary>
        public static void StoreData(Hashtable data, DataField[] fields)
        {
            if (data == null || data.Count == 0) return;
            try
            {
                for (int i = 0; i < fields.Length; i++)
                {
                    DataField field = fields[i];
                    if (data.ContainsKey(field.Key))
                    {
                        field.Value = data[field.Key];
                    }

                }
            }
            catch (Exception ex)
            {
                Debug.Log("StoreData-err:" + ex.Message);
            }
        }
        #endregion


        #region PLAYER TIME
        /// <summary>
        /// Kept in memory and starting at 0, so the first call after launch is counted.
        /// </summary>
        private static int lastPlayTime = 0;

        /// <summary>
        /// A call within 5 seconds of the previous call is not counted, but it still moves
        /// lastPlayTime. Example: calls at 100, 104 and 108 count only once, at 100, because each
        /// gap is 4.
        /// </summary>
        public static void IncreasePlayCount()
        {
            int currentSecondTime = Util.GetCurrentSecondTime();

            int distanceTime = currentSecondTime - lastPlayTime;

            lastPlayTime = currentSecondTime;
            int minimumDistance = 5;
            if (distanceTime > minimumDistance)
            {
                int playCounts = (int)BaseUserData.PlayTimeCount.Value;
                playCounts++;
                BaseUserData.PlayTimeCount.Value = playCounts;
                Debug.Log("IncreasePlayCount-counts:" + playCounts);
            }

        }

        public static int IncreasePlayFinishCount()
        {
            int playCounts = (int)BaseUserData.PlayFinishCount.Value;
            playCounts++;
            BaseUserData.PlayFinishCount.Value = playCounts;
            Debug.Log("IncreasePlayFinishCount-counts:" + playCounts);
            return playCounts;
        }

        public static void IncreasePlayCountByPausedTime()
        {
            int playCounts = (int)BaseUserData.PlayCountByPausedTime.Value;
            playCounts++;
            BaseUserData.PlayCountByPausedTime.Value = playCounts;
            Debug.Log("IncreasePlayCountByAppPausedTime-count:" + playCounts);
        }


        /// <summary>
        /// Adds spentTime to the stored total as given, with no range check.
        /// </summary>
        public static void IncreasePlayTime(int spentTime)
        {
            int playTime = (int)BaseUserData.PlayTimeSpend.Value;
            playTime += spentTime;
            BaseUserData.PlayTimeSpend.Value = playTime;
        }
        #endregion


        #region IAP PURCHASE
        public static void IncreaseIAPCount()
        {
            int iapCount = (int)BaseUserData.CountIAP.Value;
            iapCount++;
            BaseUserData.CountIAP.Value = iapCount;
        }
        #endregion

        /// <summary>
        /// True only when the DebugUUID setting is non-empty and exactly equals the stored UUID
        /// value. Only the setting is trimmed.
        /// </summary>
        public static bool IsDebugStat()
        {
            string debugUUID= BaseSettings.DebugUUID.Value.ToString().Trim();
            return !debugUUID.Equals(string.Empty) && debugUUID.Equals(BaseUserData.UUID.Value.ToString());
        }

    }
}

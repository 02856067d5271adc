/*
 * Downloads remote settings from the Parse Settings class at start and on each resume. The first
 * row of results is stored into BaseSettings, Settings and ad settings, and then the sync is
 * marked complete. The time of the last completed sync is kept in prefs under the same key that
 * DataUtil.SettingsSyncAvailable reads.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace ServiceManager
{
    public class SettingsSynchronizer : Singleton<SettingsSynchronizer>
    {
        private const string SAVE_KEY_LAST_SYNC_SETTINGS_TIME = "key_last_sync_settings_time";

        /// <summary>
        /// Given in seconds and persisted in prefs. It reads as 0 when nothing has been stored yet.
        /// </summary>
        private int lastSyncSettingsTime
        {
            get{
                return ExtendedPlayerPrefs.GetInt(SAVE_KEY_LAST_SYNC_SETTINGS_TIME, 0);
            }set{
                ExtendedPlayerPrefs.SetInt(SAVE_KEY_LAST_SYNC_SETTINGS_TIME, value);
            }
        }
        #region Public methods
        public void Init()
        { 
        }
        #endregion

		void Start ()
		{
		    DontDestroyOnLoad(gameObject);
            SyncSettings(true);
		}

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus == false)
            {
                SyncSettings();
            }
        }

        #region Network Coroutine
        static object _syncLock = new object();
	    /// <summary>
	    /// Runs when forced, the interval has passed or the last sync did not complete, and CanSync
	    /// allows it. The flag is cleared first, so a sync that never finishes is retried on the next
	    /// resume.
	    /// </summary>
	    public void SyncSettings(bool forceUpdate = false)
	    {
	        lock (_syncLock)
	        {
	            int settingUpdateInterval = (int)BaseSettings.SyncSettingsInterval.Value;

                int currentTime = Util.GetCurrentSecondTime();

                int secondsFromLast = currentTime - lastSyncSettingsTime;
                // Example: interval 60, last sync at 1000, now 1050 gives 50, which is not > 60. A
                // sync then starts only if forced or if the previous one did not complete.
                bool isAvailable = forceUpdate || secondsFromLast > settingUpdateInterval || (bool)DataUtil.SettingsDataSync.Value == false;

	            if (isAvailable && DataUtil.CanSync("SyncSettings"))
	            {
                    DataUtil.SettingsDataSync.Value = false;
                    // Starting the coroutine by name lets StopCoroutine("IESyncSettings") stop it.
                    StartCoroutine("IESyncSettings");
	            }
	        }
	    }

        /// <summary>
        /// This instance field stops a second run from overlapping one already in progress.
        /// </summary>
        bool isIESyncSettingsProcessing = false;
	    IEnumerator IESyncSettings()
	    {

            if (isIESyncSettingsProcessing)
            {
                yield break;
            }
            isIESyncSettingsProcessing = true;
            Dictionary<string, string> headers = DataUtil.GetHeaders();
            string url = API.GET_SETTINGS_URL;
            WWW www = new WWW(url, null, headers);
	        yield return www;

            // The in-progress flag stays set during these extra 3 seconds, so a run started
            // meanwhile exits at once.
            yield return new WaitForSeconds(3);

	        if (www.error == null)
	        {
	            bool success = false;
	            Hashtable data = (Hashtable)JSON.JsonDecode(www.text, ref success);
	            if (success)
	            {
	                if (data.ContainsKey("results"))
	                {
	                    ArrayList lstSettings = (ArrayList)data["results"];
	                    if (lstSettings != null && lstSettings.Count > 0)
	                    {
	                        // Only the first row of results is applied.
	                        Hashtable settings = (Hashtable)lstSettings[0];

                            DataUtil.StoreData(settings, BaseSettings.GameSettingFields);
                            DataUtil.StoreData(settings, Settings.GameSettingFields);
                            AdsUtil.StoreAdSettings(settings);
	                    }
	                }
	            }
	            // Any response without an HTTP error marks the sync complete, even when decoding
	            // fails or results are empty.
	            OnAPISettingsUpdateComplete(true);
	        }
            // After an HTTP error the flag is cleared but SettingsDataSync stays false, so the
            // next resume tries again.
            isIESyncSettingsProcessing = false;
            yield return 0;
	    }
        #endregion


        #region Common methods
        void OnAPISettingsUpdateComplete(bool success)
        {
            if (success)
            {
                DataUtil.SettingsDataSync.Value = true;
                lastSyncSettingsTime =Util.GetCurrentSecondTime();
            }
        }
        #endregion
    }
}

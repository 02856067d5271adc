/*
 * Tracks play sessions, foreground time and location. Start and each resume reset startTime; each
 * pause adds the foreground seconds since then to PlayTimeSpend. A resume after a long enough
 * background stay counts as another play. The location is fetched from LocationAPI on Awake and
 * whenever focus returns, limited by a refresh time kept in prefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ServiceManager
{
    public class TrackingController : Singleton<TrackingController>
    {
        private const string SAVE_KEY_LAST_REFRESH_LOCATION_TIME = "key_last_refresh_location_time";

        /// <summary>
        /// Both values are seconds held in memory only. startTime marks when the current foreground
        /// stretch began, and lastApplicationPausedTime marks when the app last went to the
        /// background.
        /// </summary>
        int startTime = 0;
        int lastApplicationPausedTime = 0;

        public void Init()
        {

        }

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            GetLocation();
        }

        void Start()
        {
            Debug.Log("PlayTimeTracking-Start");
            startTime = Util.GetCurrentSecondTime();
            // A launch always counts as a play.
            IncreasePlayCountByPausedTime(true);
          
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus == false)
            {
                startTime = Util.GetCurrentSecondTime();
                IncreasePlayCountByPausedTime(false);
            }
            else
            {
                int currentTime = Util.GetCurrentSecondTime();
                // Example: resumed at 1000 and paused at 1300, so 300 seconds are added.
                int spendTime = currentTime - startTime;
                DataUtil.IncreasePlayTime(spendTime);
                lastApplicationPausedTime = currentTime;
            }
        }

        private void IncreasePlayCountByPausedTime(bool onStart)
        {
            Debug.Log("PlayTimeTracking-OnApplicationFocus:" + onStart);
            if (onStart)
            {
                DataUtil.IncreasePlayCountByPausedTime();
            }
            else
            {
                int currentTime = Util.GetCurrentSecondTime();
                // Example: paused at 2000, resumed at 2090, minimum 60 gives 90 > 60, so the
                // resume counts. A resume at 2050 would not.
                int distanceTime = currentTime - lastApplicationPausedTime;
                int minPausedTime = (int)BaseSettings.BackroundMinimumTime.Value;
                if (distanceTime > minPausedTime)
                {
                    DataUtil.IncreasePlayCountByPausedTime();
                }
            }
        }

        #region Location Data Tracking

        private  int lastRefreshLocationTime
        {
            get
            {
                return ExtendedPlayerPrefs.GetInt(SAVE_KEY_LAST_REFRESH_LOCATION_TIME, 0);
            }
            set
            {
                ExtendedPlayerPrefs.SetInt(SAVE_KEY_LAST_REFRESH_LOCATION_TIME, value);
            }
            
        }
        void OnApplicationFocus(bool focusStatus)
        {
            if (focusStatus)
            {
                GetLocation();
            }
        }

         void GetLocation()
        {
            int refreshInterval =(int) BaseSettings.RefreshLocationInterval.Value;
            int currentSecondTime = Util.GetCurrentSecondTime();
            int distanceTime = currentSecondTime - lastRefreshLocationTime;
            // The gap equals the current time only when the stored refresh time is 0, meaning the
            // location was never fetched; then the fetch starts after 0.5 s. Otherwise it waits 30
            // s, once the interval (86400 s by default) has passed.
            if (distanceTime == currentSecondTime)
            {
                StartCoroutine("IEGetLocation", 0.5f);
            }
            else if (distanceTime > refreshInterval)
            {
                StartCoroutine("IEGetLocation", 30f);
            }
        }


         IEnumerator IEGetLocation(float delayTime)
		 {
             yield return new WaitForSeconds(delayTime);
             string url =BaseSettings.LocationAPI.Value.ToString();
             WWW www = new WWW(url);
            yield return www;
			if (www.error == null) {
                string data = www.text;
                bool success = false;
                Hashtable hsData = (Hashtable)JSON.JsonDecode(data, ref success);
                string ip = string.Empty;
                string country = string.Empty;
                // If the body is not valid JSON, the whole text is stored as the IP and the
                // country stays empty.
                if (success)
                {
                    if (hsData.ContainsKey("ip"))
                    {
                        ip = hsData["ip"].ToString();
                    }
                    if (hsData.ContainsKey("country"))
                    {
                        country = hsData["country"].ToString();
                    }
                }
                else
                {
                    ip = data;
                }
                BaseUserData.LocalIP.Value = ip;
                BaseUserData.Country.Value = country;
                // The raw response text is stored as the location.
                BaseUserData.Location.Value = data;
                // The refresh time changes only after a response without error, so a failed fetch
                // is tried again on the next focus.
                lastRefreshLocationTime = Util.GetCurrentSecondTime();
			}
            yield return null;
		}

        #endregion

    }
}

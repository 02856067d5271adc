/*
 * Uploads the user-data record to the Parse UserData class. It first settles which record to use
 * from the saved object ID or a lookup by device UUID. It then POSTs a new record or PUTs the
 * existing one with user and ad data. Runs start from Start and from regained focus, and are gated
 * by the sync interval, the incomplete-sync flag and CanSync. An in-progress flag with a 60-second
 * timeout keeps runs from overlapping, and each success sets UserDataSync and saves the sync time.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace ServiceManager
{
    public class UserDataSynchronizer : Singleton<UserDataSynchronizer>
    {
        private const string SAVE_KEY_LAST_SYNC_USER_DATA_TIME = "key_last_sync_user_data_time";

		/// <summary>
		/// Backing field for dataSyncing. Read it through that property so the timeout applies.
		/// </summary>
		private bool _dataSyncing;

        private int lastSyncUserDataTime
        {
            get{
                
                return ExtendedPlayerPrefs.GetInt(SAVE_KEY_LAST_SYNC_USER_DATA_TIME, 0);
            }set{
                ExtendedPlayerPrefs.SetInt(SAVE_KEY_LAST_SYNC_USER_DATA_TIME, value);
            }
        }

        #region Public methods
        public void Init()
        {
        }
        #endregion

        #region Monobehaviour Methods

        private void Awake()
        {
            // Returning right after Destroy stops a duplicate from also being marked
            // DontDestroyOnLoad.
            if (FindObjectsOfType(GetType()).Length > 1)
            {
                Destroy(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Stays true until Start runs, so focus events before then do not start a second sync
        /// alongside Start's own.
        /// </summary>
        private bool onStart = true;

	    void Start () {
	        onStart = false;
            SyncDB();
		}

        void OnApplicationFocus(bool status)
        {
            if (status && !onStart)
            {
                SyncDB();
            }
        }
        #endregion

        #region SyncDB
        static object _syncLock = new object();
        public void SyncDB(bool forceUpdate = false)
        {
            Debug.Log("IESyncDB-Check SyncDB");
            lock (_syncLock)
            {
                int lastTime = lastSyncUserDataTime;
                int timeUpdate = (int)BaseSettings.SyncDataInterval.Value;                    
                int currentTime = Util.GetCurrentSecondTime();
                int distanceTime = currentTime - lastTime;
                // Example: interval 60, last success at 500, now 540 gives 40, which is not > 60.
                // A sync then starts only if forced or if the last one did not complete.
                bool isAvailable = forceUpdate || distanceTime > timeUpdate || (bool)DataUtil.UserDataSync.Value == false;

                if (isAvailable && DataUtil.CanSync("SyncDB"))
                {
                    DataUtil.UserDataSync.Value = false;
                    StartCoroutine("IESyncDB");
                }
            }
        }
        #endregion

        /// <summary>
        /// Records the time of the last assignment to dataSyncing, whether true or false.
        /// </summary>
        private int lastUpdateDataSyncingTime;

        /// <summary>
        /// The getter clears a flag that was set more than 60 seconds ago, so a request whose
        /// callback never arrives cannot block syncing for good. Example: set at 100, read at 161,
        /// and it returns false.
        /// </summary>
        bool dataSyncing
        {
            get
            {
                if (_dataSyncing)
                {
                    int currentSecondTime = Util.GetCurrentSecondTime();
                    int distanceTime = currentSecondTime - lastUpdateDataSyncingTime;
                    if (distanceTime > 60)
                    {
                        _dataSyncing = false;
                    }
                }
                return  _dataSyncing;
            }
            set
            {
                lastUpdateDataSyncingTime = Util.GetCurrentSecondTime();
                _dataSyncing = value;
            }
        }

        #region Network methods
        IEnumerator IESyncDB()
	    {
            Debug.Log("IESyncDB-dataSyncing:" + dataSyncing);
            if (dataSyncing)
            {
                yield break;
            }
            dataSyncing = true;

            // A saved object ID means PUT, and an empty UUID means POST. Otherwise the server is
            // queried by device_uuid to find an existing record.
            string method = "POST";
            
            string deviceUUID = BaseUserData.UUID.Value.ToString();
            if (!BaseUserData.UserId.Value.ToString().Trim().Equals(string.Empty))
            {
                method = "PUT";
            }else if (deviceUUID.Equals(string.Empty)){
                method = "POST";
            }
            else
            {
                Hashtable whereData = new Hashtable();
                whereData.Add("device_uuid", deviceUUID);
                // The where clause is JSON-encoded and then URL-escaped into the query string.
                string parameter = "where=" + WWW.EscapeURL(JSON.JsonEncode(whereData));
                string dataURL = API.USER_DATA_URL + "?" + parameter;

                WWW www = new WWW(dataURL, null, DataUtil.GetHeaders());
                yield return www;
                if (www.error == null)
                {
                    bool success = false;
                    Hashtable data = (Hashtable)JSON.JsonDecode(www.text, ref success);
                    // If decoding fails or there is no results key, the method stays POST.
                    if (success)
                    {
                        if (data.ContainsKey("results"))
                        {
                            ArrayList arrData = (ArrayList)data["results"];
                            // The first match is used, and its ID is saved to UserId so later runs
                            // skip this lookup.
                            if (arrData.Count > 0)
                            {
                                Hashtable obj = (Hashtable)arrData[0];
                                string objectID = obj["objectId"].ToString();
                                BaseUserData.UserId.Value = objectID;
                                method = "PUT";
                                Debug.Log("IESyncDB-objectID:" + objectID);
                            }
                            else
                            {
                                Debug.Log("IESyncDB-objectID: null");
                                method = "POST";
                            }
                        }
                    }
                }
                else
                {
                    // A failed lookup clears the in-progress flag and stops. UserDataSync stays
                    // false, so the next focus retries.
                    Debug.Log(www.error);
                    dataSyncing = false;
                    yield break;
                }
            }

            // The URL is built after any UserId update above, so an ID found by the lookup gives
            // the object URL that goes with PUT.
            string url = DataUtil.GetUserDataUrl();

            Hashtable userData =DataUtil.GetUserData();
            Hashtable adsData = AdsUtil.GetAdsData();
            // Ad keys are merged with Add, which throws if a key already exists in the user data.
            foreach (DictionaryEntry entry in adsData)
            {
                userData.Add(entry.Key, entry.Value);
            }

            HTTP.Request userDataRequest = new HTTP.Request(method, url, userData);
            Dictionary<string, string> headers = DataUtil.GetHeaders();
            foreach (KeyValuePair<string, string> entry in headers)
            {
                userDataRequest.AddHeader(entry.Key, entry.Value);
            }
            // Send returns before the response arrives, and the callback runs later. The coroutine
            // ends right after, so dataSyncing is released only in the callback or by the
            // 60-second timeout.
            userDataRequest.Send((request) =>
            {
                if (request.response != null)
                {
                    int responseStatus = request.response.status;
                    Debug.Log("data:" + request.response.Text + "-status:" + responseStatus);
                    // 201 means a record was created. Its objectId is saved so the next sync
                    // updates it with PUT.
                    if (responseStatus == 201)
                    {
                        bool success = false;
                        Hashtable data = (Hashtable)JSON.JsonDecode(request.response.Text, ref success);
                        if (data.ContainsKey("objectId"))
                        {
                            string objectID = data["objectId"].ToString();
                            
                            BaseUserData.UserId.Value = objectID;
                        }
                        OnUserDataSyncComplete(true);
                    }
                    else if (responseStatus == 200 || responseStatus==201)
                    {
                        OnUserDataSyncComplete(true);
                    }
                    else if (responseStatus == 404)
                    {
                        // A 404 means the saved record no longer exists. Clearing the ID makes the
                        // next run look up by UUID or create a new record.
                        BaseUserData.UserId.Value = string.Empty ;
                        OnUserDataSyncComplete(false);
                    }
                    else
                    {
                        OnUserDataSyncComplete(false);
                    }
                }
                dataSyncing = false;
            });

	        yield return 0;
	    }
        #endregion

        #region Common methods
        /// <summary>
        /// On failure the flag and time stay unchanged, so the next focus retries without waiting
        /// for the interval, still subject to CanSync.
        /// </summary>
        void OnUserDataSyncComplete(bool success)
        {
            Debug.Log("OnUserDataSyncComplete-success:" + success);
            if (success)
            {
                DataUtil.UserDataSync.Value = true;
                lastSyncUserDataTime = Util.GetCurrentSecondTime();
            }
        }
        #endregion
    }
}

/*
 * Holds the Parse REST endpoints and the request headers. The application ID and REST key in the
 * headers are read from the APISettings singleton.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ServiceManager
{
    public class APISettings : Singleton<APISettings>
    {
        public string ParseApplicationID;
        public string ParseRestAPIKey;

        public APISettings()
        {
        }
    }

    public class API
    {
        #region BaseUrl
       
        /// <summary>
        /// Each URL ends in a slash so an object ID can be appended directly, as
        /// DataUtil.GetUserDataUrl does.
        /// </summary>
        public const string GET_SETTINGS_URL = "https://api.parse.com/1/classes/Settings/";
        public const string USER_DATA_URL = "https://api.parse.com/1/classes/UserData/";
        public const string PURCHASED_DATA_URL = "https://api.parse.com/1/classes/IAP/";
        public API()
        {
        }

        #endregion

        /// <summary>
        /// This is built once, when API's static members are first used. The ID and key are copied
        /// in at that moment, so later changes to APISettings do not reach it. DataUtil.GetHeaders
        /// hands out this same instance to every caller.
        /// </summary>
        public static readonly Dictionary<string,string> ParseHeaders = new Dictionary<string,string>()
        { 
            {"X-Parse-Application-Id", Singleton<APISettings>.Instance.ParseApplicationID},
            {"X-Parse-REST-API-Key", Singleton<APISettings>.Instance.ParseRestAPIKey}
        };
    }
}

using System.Collections;

namespace ServiceManager
{
    /// <summary>
    /// The ads settings of the Settings row. AnyAdsLimitTime is left out of BaseSettings.GameSettingFields and
    /// is stored here.
    /// </summary>
    public class AdsUtil
    {
        public static readonly DataField[] AdSettingFields =
        {
            BaseSettings.EnableAds,
            BaseSettings.AnyAdsLimitTime
        };

        public static void StoreAdSettings(Hashtable settings)
        {
            DataUtil.StoreData(settings, AdSettingFields);
        }

        /// <summary>
        /// The ads values this device runs with, under their settings keys, which no user data field uses.
        /// </summary>
        public static Hashtable GetAdsData()
        {
            Hashtable adsData = new Hashtable();
            foreach (DataField field in AdSettingFields)
            {
                adsData.Add(field.Key, field.Value);
            }
            return adsData;
        }
    }
}

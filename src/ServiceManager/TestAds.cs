using UnityEngine;

namespace ServiceManager
{
    /// <summary>
    /// Started on the debug device only (see LoadService): shows the ads settings in force.
    /// </summary>
    public class TestAds : Singleton<TestAds>
    {
        public void Init()
        {
            Debug.Log("TestAds-adsData:" + JSON.JsonEncode(AdsUtil.GetAdsData()));
        }
    }
}

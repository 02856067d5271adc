/*
 * Boot object that keeps a single instance across scene loads and calls Init on each service
 * singleton. The settings service is set up in Awake and the rest in Start. TestAds is set up only
 * for the debug device.
 */
using UnityEngine;

namespace ServiceManager
{
    public class LoadService :MonoBehaviour
    {
        public LoadService()
        {
        }

        void Awake()
        {
            // Destroy takes effect at the end of the frame and this method keeps going, so a
            // duplicate still runs the lines below.
            if (FindObjectsOfType(typeof(LoadService)).Length > 1)
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
            Singleton<SettingsSynchronizer>.Instance.Init();
        }

        void Start()
        {
            Singleton<UserDataSynchronizer>.Instance.Init();
            Singleton<TrackingController>.Instance.Init();
            Singleton<IAPDataSynchronizer>.Instance.Init();
            // This uses whatever DebugUUID value is stored at Start time. The settings fetch has
            // not finished yet.
            if (DataUtil.IsDebugStat())
            {
                Singleton<TestAds>.Instance.Init();
            }
            Singleton<LorrevikPromoManager>.Instance.Init();

        }
    }
}

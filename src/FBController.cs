using System;
using Facebook.Unity;
using UnityEngine;

public class FBController : Singleton<FBController>
{
    /// <summary>
    /// Cleared by ShareUrl, set when the share's callback has come.
    /// </summary>
    public bool IsCallBackReceived;

    /// <summary>
    /// Shares url on Facebook. A share that goes through raises UserData.FBShareCount when isCounted.
    /// </summary>
    public void ShareUrl(string url, bool isCounted)
    {
        IsCallBackReceived = false;
        FB.ShareLink(new Uri(url), callback: (IShareResult result) =>
        {
            Debug.Log("FBController-ShareUrl-cancelled:" + result.Cancelled + "-error:" + result.Error);
            if (!result.Cancelled && string.IsNullOrEmpty(result.Error) && isCounted)
            {
                UserData.FBShareCount.Value = (int)UserData.FBShareCount.Value + 1;
            }
            IsCallBackReceived = true;
        });
    }
}

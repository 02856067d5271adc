// Stand-in for the Facebook SDK's share call (Facebook.Unity.FB.ShareLink): no Facebook and no network. It
// prints the link and reports the share as posted, or as cancelled when a test has set CancelNextShare.
using System;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public interface IShareResult
    {
        bool Cancelled { get; }
        string Error { get; }
    }

    public static class FB
    {
        public static bool CancelNextShare;

        public static void ShareLink(Uri contentURL, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Debug.Log("FB.ShareLink: " + contentURL);
            ShareResult result = new ShareResult { Cancelled = CancelNextShare };
            CancelNextShare = false;
            if (callback != null) callback(result);
        }

        class ShareResult : IShareResult
        {
            public bool Cancelled { get; set; }
            public string Error { get { return null; } }
        }
    }
}

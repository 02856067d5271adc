/*
 * Sends purchase receipts to the IAP endpoint. Each receipt stays in IAPUtil's pending store until
 * the server accepts it. Pending receipts are replayed at start and on every resume, subject to
 * the 6-second CanSync throttle for "IAPDataSync". Each receipt carries a seq_no, which is used to
 * remove it from the store after a successful post.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace ServiceManager
{
    public class IAPDataSynchronizer : Singleton<IAPDataSynchronizer>
    {
        #region Public methods
        public void Init()
        {
            
        }

        #endregion

        void Start()
        {
            DontDestroyOnLoad(gameObject);
            SyncIAP(true);
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus == false)
            {
                SyncIAP();
            }
        }

        static object _syncLock = new object();

        /// <summary>
        /// Only CanSync decides here whether replay starts. The forceUpdate argument does not
        /// change that.
        /// </summary>
        public void SyncIAP(bool forceUpdate = false)
        {
            lock (_syncLock)
            {
                bool isAvailable = DataUtil.CanSync("IAPDataSync");
                if (isAvailable)
                {
                    StartCoroutine(IESyncProcessingReceipt());
                }
               
            }
        }


        #region SAVE IAP
        /// <summary>
        /// Starts a post for one receipt. That receipt is added to the pending store before it is
        /// sent.
        /// </summary>
        public void LogIAP(Hashtable data)
        {
            StartCoroutine(IELogIAP(data));
        }

        #endregion

        #region SyncProcessingReceipt

        /// <summary>
        /// Walks from the last pending receipt down to the first. Each post must finish before the
        /// next starts, so receipts go out one at a time.
        /// </summary>
        IEnumerator IESyncProcessingReceipt()
        {
            ArrayList storedProcessingData = IAPUtil.IAPProcessingReceipt;

            for (int i = storedProcessingData.Count - 1; i >= 0; i--)
            {
                Hashtable hsItem = (Hashtable)storedProcessingData[i];
                yield return StartCoroutine(IELogIAP(hsItem));
            }
        }
        #endregion

        /// <summary>
        /// A receipt without seq_no is new. It is stored through AddProcessReceipt and given that
        /// number, so a failed post can be retried later. A replayed receipt keeps its existing
        /// number.
        /// </summary>
        public IEnumerator IELogIAP(Hashtable receiptData)
        {
            int seqNo = -1;
            if (!receiptData.ContainsKey("seq_no"))
            {
                seqNo = IAPUtil.AddProcessReceipt(receiptData);
                receiptData["seq_no"] = seqNo;
            }
            else
            {
                seqNo = (int)receiptData["seq_no"];
            }

            // The device OS sent is always "android".
            string deviceOS = "android";
            string url = API.PURCHASED_DATA_URL;

            // Hashtable.Add throws ArgumentException if receiptData already holds device_os,
            // object_id or device_uuid.
            receiptData.Add("device_os", deviceOS);
            receiptData.Add(BaseUserData.UserId.Key, BaseUserData.UserId.Value);
            receiptData.Add(BaseUserData.UUID.Key, BaseUserData.UUID.Value);
            string json = JSON.JsonEncode(receiptData);

            Debug.Log("IELogIAP-data:" + json);
            byte[] body = Encoding.UTF8.GetBytes(json);
            WWW www = new WWW(url, body, DataUtil.GetHeaders());
            yield return www;
            // Only a successful post removes the receipt. On error it stays pending for the next
            // start or resume.
            if (www.error == null)
            {
                    string data = www.text;
                    Debug.Log("IELogIAP-data:" + data);
                    bool success = IAPUtil.RemoveProcessReceiptBySeqNo(seqNo);
                    Debug.Log("Removed:-seqNo:" + seqNo + "-success:" + success);
            }
            else
            {
                Debug.Log("IELogIAP-Error:" + www.error);
            }
        }

    }
}

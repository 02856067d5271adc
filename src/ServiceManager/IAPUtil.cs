using System;
using System.Collections;

namespace ServiceManager
{
    /// <summary>
    /// Receipts waiting for their upload, kept as JSON so they survive a restart.
    /// </summary>
    public class IAPUtil
    {
        private const string SAVE_KEY_PROCESSING_RECEIPT = "key_iap_processing_receipt";
        private const string SAVE_KEY_LAST_SEQ_NO = "key_iap_last_seq_no";

        /// <summary>
        /// Read anew from storage on each call, so IELogIAP's additions to a receipt are never stored.
        /// </summary>
        public static ArrayList IAPProcessingReceipt
        {
            get
            {
                bool success = false;
                ArrayList receipts = (ArrayList)JSON.JsonDecode(ExtendedPlayerPrefs.GetString(SAVE_KEY_PROCESSING_RECEIPT, "[]"), ref success);
                foreach (Hashtable receipt in receipts)
                {
                    receipt["seq_no"] = Convert.ToInt32(receipt["seq_no"]);
                }
                return receipts;
            }
        }

        /// <summary>
        /// Stores a copy of the receipt with the next seq_no and returns that number.
        /// </summary>
        public static int AddProcessReceipt(Hashtable receiptData)
        {
            int seqNo = ExtendedPlayerPrefs.GetInt(SAVE_KEY_LAST_SEQ_NO) + 1;
            ExtendedPlayerPrefs.SetInt(SAVE_KEY_LAST_SEQ_NO, seqNo);
            Hashtable receipt = new Hashtable(receiptData);
            receipt["seq_no"] = seqNo;
            ArrayList receipts = IAPProcessingReceipt;
            receipts.Add(receipt);
            StoreProcessReceipts(receipts);
            return seqNo;
        }

        public static bool RemoveProcessReceiptBySeqNo(int seqNo)
        {
            ArrayList receipts = IAPProcessingReceipt;
            foreach (Hashtable receipt in receipts)
            {
                if ((int)receipt["seq_no"] == seqNo)
                {
                    receipts.Remove(receipt);
                    StoreProcessReceipts(receipts);
                    return true;
                }
            }
            return false;
        }

        private static void StoreProcessReceipts(ArrayList receipts)
        {
            ExtendedPlayerPrefs.SetString(SAVE_KEY_PROCESSING_RECEIPT, JSON.JsonEncode(receipts));
        }
    }
}

/*
 * Opens cross-promotion popups and loads promo images. Each loader first activates the overlay's
 * popup holder, then instantiates a prefab under it and hands the popup's loader component its
 * data. The holder, prefabs and loaders all come from OverlayManager.Instance, so that object must
 * exist before any of these calls. PromoItem holds one promotion. Its coroutine fills
 * MyImageSprite from a local cache when it can and otherwise from the network, and sets IsReady
 * once the sprite exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CrossPromoPopup;

namespace CrossPromoPopup
{
    public static class PopupUtil
    {
        /// <summary>
        /// Passing false to SetParent keeps the prefab's local position and scale instead of its
        /// world placement. The item is assigned after Instantiate returns, so the loader's Awake
        /// has already run without it.
        /// </summary>
        public static void LoadPopupPromoSingle(PromoItem promoItem)
        {
            OverlayManager.Instance.PopupHolder.gameObject.SetActive(true);
            Debug.Log("LoadPopupPromoSingle");
            GameObject go = GameObject.Instantiate(OverlayManager.Instance.PopupPromoSinglePrefab) as GameObject;
            go.transform.SetParent(OverlayManager.Instance.PopupHolder, false);
            PopupPromoSingleLoader component = go.GetComponent<PopupPromoSingleLoader>();
            component.PromoItem = promoItem;
        }

        /// <summary>
        /// The list is handed over by reference. Later changes the caller makes to it are seen by
        /// the popup.
        /// </summary>
        public static void LoadPopupPromoMulti(List<PromoItem> promoItems)
        {
            OverlayManager.Instance.PopupHolder.gameObject.SetActive(true);

            Debug.Log("LoadPopupPromoMulti");
            GameObject go = GameObject.Instantiate(OverlayManager.Instance.PopupPromoMultiPrefab) as GameObject;
            go.transform.SetParent(OverlayManager.Instance.PopupHolder, false);
            PopupPromoMultiLoader component = go.GetComponent<PopupPromoMultiLoader>();
            component.PromoItems = promoItems;
        }

        /// <summary>
        /// This popup needs no data, so there is no loader component to fill.
        /// </summary>
        public static void LoadPopupThankYouAfterSharing()
        {
            OverlayManager.Instance.PopupHolder.gameObject.SetActive(true);
            Debug.Log("LoadPopupThankYouAfterSharing");
            GameObject go = GameObject.Instantiate(OverlayManager.Instance.PopupThankYouPrefab) as GameObject;
            go.transform.SetParent(OverlayManager.Instance.PopupHolder, false);
        }
    }


    public class PromoItem
    {
        public string Name;
        public string ImageUrl;
        /// <summary>
        /// Reading PromoUrl returns AndroidPromoUrl. The setter stores nothing, so the value can
        /// only be set through AndroidPromoUrl.
        /// </summary>
        public string PromoUrl
        {
            get { return AndroidPromoUrl; }
            set { }
        }
        public string AndroidPromoUrl;
        public string iOSPromoUrl;
        public float Rate;
        public Sprite MyImageSprite;
        public Sprite MyIconSprite;
        /// <summary>
        /// Becomes true only after MyImageSprite has been built from a texture. It stays false
        /// after a failed download.
        /// </summary>
        public bool IsReady = false;
        public PromoItem()
        {

        }

        /// <summary>
        /// PromoItem is not a MonoBehaviour, so this coroutine has to be started by some
        /// component's StartCoroutine. The cache key is the file name taken from ImageUrl.
        /// </summary>
        public IEnumerator IEDownloadSprite()
        {
            string url = ImageUrl;
            string fileName = CrossPromoUtil.GetFileName(url);
            Texture2D texture = CrossPromoUtil.GetCachedImage(fileName);
            if (texture == null)
            {
                WWW www = new WWW(url);
                yield return www;

                // A download error ends the coroutine with IsReady still false and the sprite
                // unset.
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("<color='red'> IEDownloadIconSprite " + www.error + "</color>");
                    yield break;
                }
                Debug.Log(fileName + " downloaded from server");
                texture = www.texture;
                // Encoding and reading the size use Unity's texture API, which must stay on the
                // main thread. Only the byte array and the two ints reach the worker thread.
                byte[] data = texture.EncodeToPNG();
                int width = texture.width;
                int height = texture.height;

                // The sizes are stored before the background save has even started.
                CrossPromoUtil.StoreImageSizes(fileName, width, height);

                // The file is written on a separate thread so the frame is not blocked. The sprite
                // below is built from the in-memory texture without waiting for the save to
                // finish.
                System.Threading.Thread th = new System.Threading.Thread(delegate ()
                {
                    CrossPromoUtil.SaveFile(data, fileName, width, height);
                });
                th.Start();
            }
            else
            {
                Debug.Log(fileName + " loaded from local");
            }
            // Both the cache-hit path and the download path reach this point. Any non-null texture
            // becomes the sprite.
            if (texture != null)
            {
                MyImageSprite = CrossPromoUtil.ConvertTextureToSprite(texture);
                IsReady = true;
            }
        }

    }

}

/*
 * Runs a coroutine from Start that waits until the settings sync flag turns true. It then decodes
 * the stored promo list and builds a PromoItem from each entry. Each entry's image is downloaded
 * in turn, and only the items that report ready are kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CrossPromoPopup;
using ServiceManager;
using UnityEngine;

/// <summary>
/// Shows the cross-promotion popup for the promo list of the game's settings, once the settings sync has
/// completed: a single popup for one ready item, a multi popup for several.
/// </summary>
public class LorrevikPromoManager : Singleton<LorrevikPromoManager>
{
    public void Init()
    {
    }

    void Start()
    {
        StartCoroutine(IELoadPromos());
    }

    IEnumerator IELoadPromos()
    {
        // The flag is checked once per frame until it is true.
        while (!(bool)DataUtil.SettingsDataSync.Value)
        {
            yield return null;
        }

        bool success = false;
        ArrayList promos = JSON.JsonDecode(Settings.PromoList.Value.ToString(), ref success) as ArrayList;
        // Text that is not a JSON array shows no popup.
        if (promos == null)
        {
            yield break;
        }
        List<PromoItem> readyItems = new List<PromoItem>();
        foreach (Hashtable promo in promos)
        {
            PromoItem promoItem = new PromoItem();
            promoItem.Name = (string)promo["name"];
            promoItem.ImageUrl = (string)promo["image_url"];
            promoItem.AndroidPromoUrl = (string)promo["android_url"];
            promoItem.iOSPromoUrl = (string)promo["ios_url"];
            // JSON numbers decode as double, so the rate is converted rather than cast.
            promoItem.Rate = Convert.ToSingle(promo["rate"]);
            // Each download finishes before the next entry starts.
            yield return StartCoroutine(promoItem.IEDownloadSprite());
            if (promoItem.IsReady)
            {
                readyItems.Add(promoItem);
            }
        }
        Debug.Log("LorrevikPromoManager-readyItems:" + readyItems.Count);

        // With no ready item, no popup is shown.
        if (readyItems.Count == 1)
        {
            PopupUtil.LoadPopupPromoSingle(readyItems[0]);
        }
        else if (readyItems.Count > 1)
        {
            PopupUtil.LoadPopupPromoMulti(readyItems);
        }
    }
}

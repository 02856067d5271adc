/*
 * Runs the cross-promotion popups against the local backend: each test stores a Settings row
 * listing promos, launches, and runs frames until a popup or log line appears; one ready promo
 * gives the single popup, two give the multi popup, and a failed image gives none.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CrossPromoPopup;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CrossPromoTests : GameTest
{
    static void SetPromos(params string[] images)
    {
        ArrayList promos = new ArrayList();
        foreach (string image in images)
        {
            Hashtable promo = new Hashtable();
            promo.Add("name", "Game " + image);
            promo.Add("image_url", Backend + "/" + image);
            promo.Add("android_url", "https://play.example/" + image);
            promo.Add("ios_url", "https://apps.example/" + image);
            promo.Add("rate", 4.5);
            promos.Add(promo);
        }
        Hashtable row = new Hashtable();
        row.Add("promo_list", JSON.JsonEncode(promos));
        SetSettingsRow(row);
    }

    [Fact]
    public void OneReadyPromoShowsTheSinglePopupWhoseTapOpensTheAndroidLink()
    {
        SetPromos("promo1.png");
        Launch();

        Assert.True(RunUntil(() => CountInScene(typeof(PopupPromoSingleLoader)) == 1));
        // One more frame, so behaviours added in the last frame get their Start before the popup
        // is read.
        Host.Frame();
        PopupPromoSingleLoader popup = (PopupPromoSingleLoader)Object.FindObjectsOfType(typeof(PopupPromoSingleLoader))[0];
        Assert.Equal(64, popup.PromoImage.sprite.texture.width);
        Program.Tap("PromoImage");
        Assert.Equal(1, Count("Application.OpenURL: https://play.example/promo1.png"));
        Program.Tap("Close");
        Assert.Equal(0, CountInScene(typeof(PopupPromoSingleLoader)));
    }

    [Fact]
    public void TwoReadyPromosShowTheMultiPopupAndTheirImagesComeFromTheCacheAfterARestart()
    {
        SetPromos("promo1.png", "promo2.png");
        Launch();

        Assert.True(RunUntil(() => CountInScene(typeof(PopupPromoMultiLoader)) == 1));
        Host.Frame();
        Transform items = ((PopupPromoMultiLoader)Object.FindObjectsOfType(typeof(PopupPromoMultiLoader))[0]).ItemHolder;
        Assert.Equal(2, items.childCount);
        Assert.Equal("Game promo2.png", items.GetChild(1).gameObject.GetComponentInChildren<Text>().text);
        Assert.Equal(48, items.GetChild(1).gameObject.GetComponent<Image>().sprite.texture.width);
        Program.Tap("Game promo2.png");
        Assert.Equal(1, Count("Application.OpenURL: https://play.example/promo2.png"));
        Assert.Equal(2, Count("downloaded from server"));
        // Restart must wait until promo2's image is in the cache, or the next launch would
        // download it again.
        Assert.True(RunUntil(() => File.Exists(Path.Combine(CrossPromoUtil.CacheFolder, "promo2.png"))));

        Restart();

        // The log spans both launches: readyItems:2 twice and downloads still at 2 mean the second
        // launch took both images from the cache.
        Assert.True(RunUntil(() => Count("LorrevikPromoManager-readyItems:2") == 2));
        Assert.Equal(2, Count("loaded from local"));
        Assert.Equal(2, Count("downloaded from server"));
    }

    [Fact]
    public void APromoWhoseImageFailsToDownloadIsNotShown()
    {
        SetPromos("missing.png");
        Launch();

        Assert.True(RunUntil(() => Count("LorrevikPromoManager-readyItems:0") == 1));
        Assert.Equal(1, Count("404"));
        Assert.Equal(0, CountInScene(typeof(PopupPromoSingleLoader)));
    }
}

/*
 * xUnit tests that drive the service manager through a GameTest host by seeding backend rows,
 * launching, pausing and resuming, and restarting. Each test then polls with RunUntil for stored
 * values or counted markers. Restart keeps state across the restart, such as a queued receipt or a
 * debug device id. That is how the receipt test and the TestAds test check behaviour at the next
 * start.
 */
using System;
using System.Collections;
using System.Threading;
using ServiceManager;
using UnityEngine;
using Xunit;

public class ServiceManagerTests : GameTest
{
    /// <summary>
    /// Builds a one-key table used both as a row filter for Rows and as row content for AddRow and
    /// LogIAP.
    /// </summary>
    static Hashtable Where(string key, object value)
    {
        Hashtable where = new Hashtable();
        where.Add(key, value);
        return where;
    }

    /// <summary>The app goes to the background and back, with the user data sync due and out of CanSync's window.</summary>
    static void SyncAgainOnTheNextFocus()
    {
        // The interval and launch state are set before the pause and resume pair, so the resume
        // finds the sync due.
        BaseSettings.SyncDataInterval.Value = -1;
        NewLaunchState();
        Host.Pause(true);
        Host.Pause(false);
    }

    [Fact]
    public void SettingsSyncStoresTheFirstRowWithTheFieldsTypes()
    {
        Hashtable row = new Hashtable();
        row.Add("sync_data_interval", 120);
        row.Add("any_ads_limit_time", 30);
        row.Add("promo_list", "[]");
        SetSettingsRow(row);

        Launch();

        // RunUntil's result is asserted because a false result means the condition never held.
        Assert.True(RunUntil(() => (bool)DataUtil.SettingsDataSync.Value));
        Assert.Equal(120, BaseSettings.SyncDataInterval.Value);
        Assert.Equal(30, BaseSettings.AnyAdsLimitTime.Value);
        Assert.Equal("[]", Settings.PromoList.Value);
        // The row gives no show-rating interval, so this field must keep 8 after the sync.
        Assert.Equal(8, BaseSettings.ShowRatingInterval.Value);
        // Once one settings sync has finished, no further one is offered.
        Assert.False(DataUtil.SettingsSyncAvailable());
    }

    [Fact]
    public void UserDataSyncCreatesTheRowThenUpdatesIt()
    {
        Launch();

        Assert.True(RunUntil(() => (bool)DataUtil.UserDataSync.Value));
        string objectId = (string)BaseUserData.UserId.Value;
        Assert.NotEqual(string.Empty, objectId);

        UserData.FBShareCount.Value = 3;
        SyncAgainOnTheNextFocus();

        // The second sync must be an update that answers 200, not a new row.
        Assert.True(RunUntil(() => Count("-status:200") == 1));
        ArrayList rows = Rows("UserData", Where("device_uuid", DataUtil.GetDeviceUUID()));
        Assert.Single(rows);
        Assert.Equal(objectId, ((Hashtable)rows[0])["objectId"]);
        // The share count comes back from the backend as the number 3.0, not the int 3.
        Assert.Equal(3.0, ((Hashtable)rows[0])["fb_share_count"]);
        Assert.Equal(true, ((Hashtable)rows[0])["enable_ads"]);
    }

    [Fact]
    public void UserDataLookupReusesThisDevicesRowAndCreatesOneWhenNoneIsFound()
    {
        // A row for another device must not be picked up: the launch logs one null objectID and
        // creates this device's row instead.
        AddRow("UserData", Where("device_uuid", Guid.NewGuid().ToString()));
        string uuid = DataUtil.GetDeviceUUID();
        Launch();
        Assert.True(RunUntil(() => (bool)DataUtil.UserDataSync.Value));
        Assert.Equal(1, Count("IESyncDB-objectID: null"));
        string objectId = (string)BaseUserData.UserId.Value;

        // With the id cleared, the lookup must find this device's existing row again, so the same
        // id returns and only one row exists.
        BaseUserData.UserId.Value = string.Empty;
        SyncAgainOnTheNextFocus();

        Assert.True(RunUntil(() => Count("-status:200") == 1));
        Assert.Equal(objectId, BaseUserData.UserId.Value);
        Assert.Single(Rows("UserData", Where("device_uuid", uuid)));
    }

    [Fact]
    public void UserDataSyncOfARemovedRowClearsTheObjectId()
    {
        // An id with no backend row gets a 404, which clears the id and leaves the user data
        // unsynced.
        BaseUserData.UserId.Value = "removedRow";
        Launch();

        Assert.True(RunUntil(() => Count("-status:404") == 1));
        Assert.Equal(string.Empty, BaseUserData.UserId.Value);
        Assert.False((bool)DataUtil.UserDataSync.Value);
    }

    [Fact]
    public void AReceiptWhoseUploadFailedIsSentOnceAtTheNextStart()
    {
        // The old value is saved so the finally block can restore the stubs for the restart and
        // for other tests.
        string stubHosts = Environment.GetEnvironmentVariable("STUB_HOSTS");
        // The backend is down: api.parse.com goes to a closed port.
        Environment.SetEnvironmentVariable("STUB_HOSTS", "api.parse.com=127.0.0.1:9 " + stubHosts);
        string orderId = Guid.NewGuid().ToString();
        try
        {
            Launch();
            Singleton<IAPDataSynchronizer>.Instance.LogIAP(Where("order_id", orderId));
            Assert.True(RunUntil(() => Count("IELogIAP-Error") == 1));
        }
        finally
        {
            Environment.SetEnvironmentVariable("STUB_HOSTS", stubHosts);
        }
        // The failed upload leaves its receipt queued for the next start.
        Assert.Single(IAPUtil.IAPProcessingReceipt);

        Restart();

        // After the restart the queue drains and exactly one IAP row exists, so the receipt was
        // sent once.
        Assert.True(RunUntil(() => IAPUtil.IAPProcessingReceipt.Count == 0));
        ArrayList rows = Rows("IAP", Where("order_id", orderId));
        Assert.Single(rows);
        Assert.Equal("android", ((Hashtable)rows[0])["device_os"]);
        Assert.Equal(DataUtil.GetDeviceUUID(), ((Hashtable)rows[0])["device_uuid"]);
    }

    [Fact]
    public void TrackingCountsPlaysAndForegroundTimeAndStoresTheLocation()
    {
        Launch();
        // A non-empty local IP shows that tracking has finished its location lookup.
        Assert.True(RunUntil(() => !BaseUserData.LocalIP.Value.Equals(string.Empty)));
        Assert.Equal(1, BaseUserData.PlayCountByPausedTime.Value);
        Assert.Equal("127.0.0.1", BaseUserData.LocalIP.Value);
        Assert.Equal("{\"ip\":\"127.0.0.1\"}", BaseUserData.Location.Value);

        // Sleeping one second makes the foreground time measured at pause at least 1.
        Thread.Sleep(1000);
        Host.Pause(true);
        Assert.True((int)BaseUserData.PlayTimeSpend.Value >= 1);
        Host.Pause(false);
        // A short background stay does not count as a new play.
        Assert.Equal(1, BaseUserData.PlayCountByPausedTime.Value);

        // With a minimum of -1, any background stay counts, so the play count goes from 1 to 2.
        BaseSettings.BackroundMinimumTime.Value = -1;
        Host.Pause(true);
        Host.Pause(false);
        Assert.Equal(2, BaseUserData.PlayCountByPausedTime.Value);
    }

    [Fact]
    public void StartUpStartsEverySynchronizerAndTestAdsOnlyOnTheDebugDevice()
    {
        Launch();
        Assert.Equal(1, CountInScene(typeof(UserDataSynchronizer)));
        Assert.Equal(1, CountInScene(typeof(TrackingController)));
        Assert.Equal(1, CountInScene(typeof(IAPDataSynchronizer)));
        Assert.Equal(1, CountInScene(typeof(LorrevikPromoManager)));
        // TestAds appears only when DebugUUID matches this device.
        Assert.Equal(0, CountInScene(typeof(TestAds)));

        BaseSettings.DebugUUID.Value = DataUtil.GetDeviceUUID();
        Restart();
        Assert.Equal(1, CountInScene(typeof(TestAds)));
        Assert.Equal(1, Count("TestAds-adsData:"));
    }

    [Fact]
    public void PlayCountsAndSyncsAreThrottled()
    {
        // The second call comes straight after the first and is throttled, so the count stays at
        // 1.
        DataUtil.IncreasePlayCount();
        DataUtil.IncreasePlayCount();
        Assert.Equal(1, BaseUserData.PlayTimeCount.Value);

        Assert.True(DataUtil.CanSync("SyncDB"));
        // Sync keys are matched by case, so "syncdb" is refused where "SyncDB" is allowed.
        Assert.False(DataUtil.CanSync("syncdb"));
        Assert.True(DataUtil.CanSync("SyncSettings"));
    }
}

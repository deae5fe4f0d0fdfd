using System.Threading;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class StoreAndAdTests : Play
{
    // GameOver as a full grid calls it; the ad comes at its end.
    string GameOver()
    {
        log.GetStringBuilder().Clear();
        scene.gameManager.GameOver();
        return Do("wait 0");
    }

    [Fact]
    public void WatchingAnAdStopsGameOverAdsFor900SecondsAndRemovedAdsStopThem()
    {
        Load();
        Do("ads");
        Assert.Equal("Ads Disabled", Text(Do("watch"), "ad status"));
        Do("close", "classic");
        Assert.Contains("[game over]", GameOver());
        Assert.DoesNotContain("an ad played", log.ToString());

        Assert.Equal("Ads Active", Text(Do("home", "ads", "pause", "resume", "wait 900"), "ad status"));
        // A second period: focus comes back after its ad, seconds after the first period's pause.
        Thread.Sleep(2100);
        scene.Command("watch");
        Player.Broadcast("OnApplicationFocus", true);
        Player.Run(899);
        Assert.Equal("Ads Disabled", Text(scene.Screen(), "ad status"));

        // An ad-free request with no ad ready grants nothing, not even at the next ad.
        Assert.Equal("Ads Active", Text(Do("wait 2"), "ad status"));
        Advertisement.ready = false;
        Do("watch");
        Assert.Contains("Ad was not ready", log.ToString());
        Advertisement.ready = true;
        Do("close", "classic");
        GameOver();
        Assert.Contains("an ad played", log.ToString());
        Do("retry");
        GameOver();
        Assert.Contains("an ad played", log.ToString());

        scene.adManager.adsDisabled = true;
        Do("retry");
        GameOver();
        Assert.DoesNotContain("an ad played", log.ToString());
    }

    [Fact]
    public void TheStoreShowsItsPricesAndNothingUnlocksUnpaidOrWithAReceiptNoKeyChecks()
    {
        Load();
        string screen = Do("palettes");
        Assert.Equal("$0.99", Text(screen, "midnight price"));
        Assert.Equal("$0.99", Text(screen, "autumn price"));
        Do("midnight");
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'blockslide_midnightskin'", log.ToString());

        StandInStore.paid = true;
        screen = Do("autumn");
        Assert.Contains("Purchasing product asychronously: 'blockslide_autumnskin'", log.ToString());
        Assert.Contains("Invalid receipt, not unlocking content", log.ToString());
        Assert.Contains("autumn price", screen);
        Assert.False(PlayerPrefs.HasKey("autumn"));

        Assert.Equal("$0.99", Text(Do("close", "ads"), "remove ads price"));
        Do("removeads");
        Assert.Contains("Purchasing product asychronously: 'blockslide_removeads'", log.ToString());
        Assert.False(scene.adManager.adsDisabled);
    }

    [Fact]
    public void PurchasesSavedOnAnEarlierRunComeBackWithTheSaveFile()
    {
        PlayerPrefs.SetInt("midnight", 1);
        PlayerPrefs.SetInt("autumn", 1);
        PlayerPrefs.SetInt("ads", 1);
        Save(new GameData(0, 0, 0));
        Assert.Contains("[main menu] classic step palettes mute\n", Load());
        Assert.True(scene.adManager.adsDisabled);
        string screen = Do("palettes");
        Assert.DoesNotContain("price", screen);
        Do("midnight");
        Assert.Equal(1, scene.colourManager.selectedColourPalette.paletteIndex);
    }

    [Fact]
    public void RestoreIsOnlyForApplePlatforms()
    {
        Load();
        Do("ads", "restore");
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", log.ToString());
        Application.platform = RuntimePlatform.IPhonePlayer;
        Do("restore");
        Assert.Contains("Transactions restored True", log.ToString());
    }
}

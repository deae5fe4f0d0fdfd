/*
 * Shows Unity video ads and lets the player buy a 900-second ad-free period by watching one.
 * ShowDisableAd marks the request, and only a Finished result in DefaultAdCallBackHandler then
 * sets adsTempDisabled and updates the status text. While that flag is set, Update counts frame
 * time toward the limit, and the pause/focus handlers add real time spent in the background.
 * ShowNormalAd is skipped while either disable flag is set.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;
using TMPro;

public class AdManager : MonoBehaviour {

    public TextMeshProUGUI adStatusText;

    private bool adsTempDisabled = false;

    public bool adsDisabled = false;

    private float counter = 0;

    private string adsActive = "Ads Active";

    private string adsInactive = "Ads Disabled";

    private int adsDisabledSeconds = 900;

    private DateTime timeMinimised;

    private int backgroundCounter = 0;

    private double minimizedSeconds;

    private int timesFocused = 0;

    /// <summary>
    /// Set only between a disable-ad request and its result. adsTempDisabled is the flag that
    /// actually blocks ads.
    /// </summary>
    private bool tempDisableAds = false;

    void Start () {
        // Init
        Debug.Log("Ads initialized: " + Advertisement.isInitialized);
        Debug.Log("Ads supported: " + Advertisement.isSupported);
        Debug.Log("Ads test mode enabled: " + Advertisement.testMode);
    }

    public void ShowDisableAd()
    {
        this.tempDisableAds = true;
        this.ShowVideoAd();
    }

    public void ShowNormalAd()
    {
        if (adsDisabled)
        {
            return;
        }
        // adsDisabled is checked first and never cleared here, so it blocks ads regardless of the
        // timed disable.
        if (this.adsTempDisabled)
        {
            return;
        }
        else
        {
            this.ShowVideoAd();
        }
    }

    void OnApplicationPause(bool isGamePause)
    {
        if (isGamePause)
        {
            if (this.adsTempDisabled)
            {
                this.Minimise();
            }
        }
    }

    void OnApplicationFocus(bool isGameFocus)
    {
        if (isGameFocus)
        {
            if (this.adsTempDisabled)
            {
                this.timesFocused += 1;
                this.Maximise();
            }
        }
    }

    private void Minimise()
    {
        this.timeMinimised = DateTime.Now;
    }

    private void Maximise()
    {
        // Background time is added only from the second focus event after the disable started. For
        // example, with counter at 300 and 200.7 seconds minimised, the int cast adds 200, giving
        // 500.
        if (this.timesFocused >= 2)
        {
            this.minimizedSeconds = (DateTime.Now - this.timeMinimised).TotalSeconds;
            this.counter += (int)this.minimizedSeconds;
        }
    }

    private void Update()
    {
        if (this.adsTempDisabled)
        {
            // Time.deltaTime covers only running frames, so time spent minimised reaches the
            // counter only through Maximise.
            this.counter += Time.deltaTime;

            if (this.counter >= this.adsDisabledSeconds)
            {
                this.counter = 0f;
                this.adsTempDisabled = false;
                // Clearing the focus count means the next disable period again ignores its first
                // focus event.
                this.timesFocused = 0;
                this.adStatusText.text = this.adsActive;
            }
        }
    }

    public void ShowVideoAd(Action<ShowResult> adCallBackAction = null, string zone = "")
    {
        // An empty zone is passed as null to IsReady and Show.
        if (string.IsNullOrEmpty(zone))
        {
            zone = null;
        }

        ShowOptions showOptions = new ShowOptions();
        if (adCallBackAction == null)
        {
            showOptions.resultCallback = this.DefaultAdCallBackHandler;
        }
        else
        {
            showOptions.resultCallback = adCallBackAction;
        }
        // Show
        if (Advertisement.IsReady(zone))
        {
            Debug.Log("Showing ad for zone: " + zone);
            Advertisement.Show(zone, showOptions);
        }
        else
        {
            Debug.LogWarning("Ad was not ready. Zone: " + zone);
            // Clearing the request stops a later normal ad from granting the ad-free period.
            this.tempDisableAds = false;
        }
    }

    void DefaultAdCallBackHandler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                // Fire event
                Time.timeScale = 1;
                // Game time is restored for every result, but only a finished disable-ad grants
                // the ad-free period.
                if (this.tempDisableAds)
                {
                    this.adsTempDisabled = true;
                    this.tempDisableAds = false;
                    this.adStatusText.text = this.adsInactive;
                }
                break;
            case ShowResult.Failed:
                // Fire event
                Time.timeScale = 1;
                this.tempDisableAds = false;
                break;
            case ShowResult.Skipped:
                // Fire event
                Time.timeScale = 1;
                this.tempDisableAds = false;
                break;
        }
    }
}

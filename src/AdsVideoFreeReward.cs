/*
 * Shows or hides this object according to rewarded-video availability, polling every five seconds,
 * and grants one hard-currency unit when AdsManager reports the FREE_GEMS video finished.
 */
using UnityEngine;

public class AdsVideoFreeReward : MonoBehaviour
{

    public static AdsVideoFreeReward _main;

    public PanelArenaManager panelArenaManager;

    private void Start()
    {
        _main = this;

        CheckVideoAvailability();
        // Cancels any pending poll before scheduling, so only one five-second chain runs.
        CancelInvoke("CheckVideoAvailability");
        Invoke("CheckVideoAvailability", 5f);
    }

    private void CheckVideoAvailability()
    {
        if (!AdsManager.CheckVideoAvailability())
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }

        Invoke("CheckVideoAvailability", 5f);
    }

    public void TryShowVideo()
    {
        AdsManager.ShowRewardedVideoAd(AdsManager.VIDEO_REWARDS.FREE_GEMS);
    }

    public void CollectReward()
    {
        if (UserManager.user != null)
        {
            UserManager.AddCurrency(1, UserManager.Currencies.Hard, true);
        }

        panelArenaManager.RefreshGemsCount();
        AudioManager.PlaySound("Effects/gems");

        // Rechecks at once after a payout, since the watched video is no longer ready.
        CancelInvoke("CheckVideoAvailability");
        CheckVideoAvailability();
    }
}

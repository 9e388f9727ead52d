/*
 * Plays the reward safe sequence. InitializeReward picks the gold or silver spine skeleton from
 * the static isGoldSafe flag, plays the drop animation and schedules GenerateReward for when that
 * animation ends. GenerateReward loops the idle animation and arms collection, which fires on the
 * first mouse press or after 8 seconds. CollectReward opens the safe and fires explosion
 * particles. Depending on the static rewardType, it then completes the daily or hours reward and
 * shows the result panel.
 */
using UnityEngine;
using Spine.Unity;

public class RewardSafeController : MonoBehaviour
{
    /// <summary>
    /// True only between GenerateReward and CollectReward. Update allows a tap to collect only
    /// during this window.
    /// </summary>
    public bool isGenerated;

    /// <summary>
    /// Set by other code before InitializeReward. Reward types other than DAILY_REWARD and
    /// HOURS_REWARD grant nothing in CollectReward.
    /// </summary>
    public static AdsManager.VIDEO_REWARDS rewardType = AdsManager.VIDEO_REWARDS.HOURS_REWARD;

    public static RewardSafeController _main;

    public static bool isGoldSafe;

    public SkeletonAnimation goldSafe;
    public SkeletonAnimation silverSafe;
    public SkeletonAnimation safeSpineSkeleton;
    public MenuUIController menuUIController;

    public Animator safeBoxAnimator;

    public ParticleSystem part_ExploSpark;
    public ParticleSystem part_ExploFire;
    public ParticleSystem part_ExploGems;
    public ParticleSystem part_ExploHate;
    public ParticleSystem part_ExploLove;

    public AudioSource audioSource_Timer;

    public void InitializeReward()
    {
        _main = this;

        if (RewardSafeController.isGoldSafe)
        {
            this.safeSpineSkeleton = this.goldSafe;
            this.goldSafe.gameObject.SetActive(true);
            this.silverSafe.gameObject.SetActive(false);
        }
        else
        {
            this.safeSpineSkeleton = this.silverSafe;
            this.goldSafe.gameObject.SetActive(false);
            this.silverSafe.gameObject.SetActive(true);
        }

        audioSource_Timer.Stop();

        AudioManager.PlaySound("Effects/impact1");
        AudioManager.PlaySound("Effects/safe_drop");
        isGenerated = false;

        this.safeBoxAnimator.Play("drop", 0);
        this.PlaySafeSpine("drop", false);

        // The delay is read from the skeleton data, so the reward appears when the chosen
        // skeleton's "drop" animation actually ends.
        float time = this.safeSpineSkeleton.state.Data.skeletonData.FindAnimation("drop").duration;

        Invoke("GenerateReward", time);
    }

    void GenerateReward()
    {
        audioSource_Timer.Play();

        this.PlaySafeSpine("idle", true);
        isGenerated = true;

        // Automatic collection if the player does not tap within 8 seconds.
        Invoke("CollectReward", 8);
    }

    private void CollectReward()
    {
        audioSource_Timer.Stop();

        // Cancels the pending automatic call when collection came from a tap, so the reward is not
        // collected twice.
        CancelInvoke("CollectReward");

        AudioManager.PlaySound("Effects/safe_explosion");
        part_ExploSpark.Emit(40);
        part_ExploFire.Emit(40);

        this.safeBoxAnimator.Play("open");

        this.PlaySafeSpine("open", false);

        // Cleared so that further taps during the open animation do nothing.
        isGenerated = false;

        if (rewardType == AdsManager.VIDEO_REWARDS.DAILY_REWARD)
        {
            // Reward results are granted and shown only while the menu UI instance exists.
            if (MenuUIController._main != null)
            {
                MenuController._main._PanelDailyReward.GenerateReward();
                MenuUIController._main.panel_RewardResult.PrompRewardResult(PanelDailyReward.rewards, true);
            }
        }
        else if (rewardType == AdsManager.VIDEO_REWARDS.HOURS_REWARD)
        {
            if (MenuUIController._main != null)
            {
                MenuController._main._PanelHoursReward.CollectRewardCompleted();
                MenuUIController._main.panel_RewardResult.PrompRewardResult(PanelHoursReward.rewards, false);
            }
        }
    }

    public void EmitCurrencyParticles(bool isGems)
    {
        if (isGems)
        {
            part_ExploGems.Emit(30);
        }
        else
        {
            part_ExploLove.Emit(15);
            part_ExploHate.Emit(15);
        }
    }

    private void PlaySafeSpine(string animationName, bool isLoop = false)
    {
        // Clearing the tracks and resetting to the setup pose keeps the previous animation's slot
        // state from carrying into the new one.
        this.safeSpineSkeleton.state.ClearTracks();
        this.safeSpineSkeleton.skeleton.SetSlotsToSetupPose();
        this.safeSpineSkeleton.state.SetAnimation(0, animationName, isLoop);
    }

    private void Update()
    {
        // Taps during the drop animation are ignored because isGenerated is still false.
        if(Input.GetMouseButtonDown(0) && isGenerated)
        {
            CollectReward();
        }
    }
}

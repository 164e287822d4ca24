/*
 * Shows a rewarded video through Unity Ads and grants an in-game reward once it finishes. ShowAd
 * checks readiness, records which source asked and passes HandleShowResult as the callback. That
 * callback clears the showing flag and, on a finished view only, calls VideoCompleted, which picks
 * the reward by the stored source name and then saves the game. The static ShowingAd flag lets
 * other code see whether an ad is on screen.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class AdScript : MonoBehaviour {

    public static bool initialized = false;
    /// <summary>
    /// True from the moment ShowAd starts a video until HandleShowResult receives any result.
    /// </summary>
    public static bool ShowingAd = false;
    /// <summary>
    /// Holds the source key passed to ShowAd, which VideoCompleted later matches to choose the
    /// reward.
    /// </summary>
    string sourceName = string.Empty;

    /// <summary>
    /// Reports whether the "rewardedVideo" placement is ready; ShowAd calls it first, and being
    /// static it needs no instance.
    /// </summary>
    public static bool AdReady()
    {
        return Advertisement.IsReady("rewardedVideo");
    }

    public void ShowAd(string source)
    {
        ShowOptions options;
        // When no ad is ready nothing happens: no flag is set, no callback is registered and no
        // reward is given.
        if (AdReady())
        {
            ShowingAd = true;
            options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show("rewardedVideo", options);
            sourceName = source;
        }
        else
        { 
        }
    }

    private void VideoFailedToPlay(System.Object sender, System.EventArgs e)
    {
    }

    private void VideoCompleted(System.Object sender, System.EventArgs e)
    {
        // An unmatched source grants nothing and leaves AdsViewed unchanged, but the save below
        // still runs.
        switch (sourceName)
        {
            case "MiningXP":
                double MiningXP = MiningScript.adRewardXP;
                GlobalData.AdsViewed++;
                // The popup amount is the base reward times the skill and ad multipliers, e.g.
                // base 100 with x2 and x1.5 shows 300, while AddXP below receives the unscaled
                // base.
                PopupTextScript.ShowVersatileText(1,
                    IdleNumber.StringVersionA(MiningXP * GlobalData.MiningXPMultiplier() * GlobalData.AdXPMultiplier()) + " Mining XP Rewarded!" +
                    "\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10);
                MiningScript.AddXP(MiningXP);
                break;
            case "SmithingXP":
                double SmithingXP = SmithingScript.adRewardXP;
                GlobalData.AdsViewed++;
                PopupTextScript.ShowVersatileText(2, 
                    IdleNumber.StringVersionA(SmithingXP * GlobalData.SmithingXPMultiplier() * GlobalData.AdXPMultiplier()) + " Smithing XP Rewarded!" +
                    "\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10);
                SmithingScript.AddXP(SmithingXP);
                break;
            case "CombatXP":
                double CombatXP = CombatScript.adRewardXP;
                GlobalData.AdsViewed++;
                PopupTextScript.ShowVersatileText(3, 
                    IdleNumber.StringVersionA(CombatXP * GlobalData.CombatXPMultiplier() * GlobalData.AdXPMultiplier()) + " Combat XP Rewarded!" +
                    "\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10);
                CombatScript.AddXP(CombatXP);
                break;
            case "Gems":
                GlobalData.AdsViewed++;
                PopupTextScript.ShowVersatileText(3, "+3 Trigems Rewarded!" +
                    "\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10);
                GlobalData.TriGems += 3;
                break;
            case "Skills":
                GlobalData.AdsViewed++;
                PopupTextScript.ShowVersatileText(3, "All skills are ready!" +
                    "\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10);
                // Zeroes all nine skill cooldowns, three each for mining, smithing and combat.
                MiningScript.SecondsAutoSkillCooldown = 0;
                MiningScript.SecondsDoubleXPCooldown = 0;
                MiningScript.SecondsTripleDamageCooldown = 0;
                SmithingScript.SecondsAutoSkillCooldown = 0;
                SmithingScript.SecondsDoubleXPCooldown = 0;
                SmithingScript.SecondsTripleDamageCooldown = 0;
                CombatScript.SecondsAutoSkillCooldown = 0;
                CombatScript.SecondsDoubleXPCooldown = 0;
                CombatScript.SecondsTripleDamageCooldown = 0;
                break;
        }
        // Saves after every finished ad, whatever the source.
        SaveData newData = new SaveData();
        newData.Save();
    }

    private void HandleShowResult(ShowResult result)
    {
        // Cleared before the switch so the flag drops for finished, skipped and failed results
        // alike.
        ShowingAd = false;
        switch (result)
        {
            // Only a finished view grants a reward; skipped or failed views just log a message.
            case ShowResult.Finished:
                VideoCompleted(this, null);
                break;
            case ShowResult.Skipped:
                Debug.Log("It looks like the video didn't finish playing.  Please try again!");
                break;
            case ShowResult.Failed:
                Debug.LogError("Uh oh!  The video failed to be shown.  Please try again, later!");
                break;
        }
    }

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}

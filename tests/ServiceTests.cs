/*
 * Plays sessions against the store, the settings panel, the ad banner, the rating prompt and the
 * audio sources, and checks both the printed output and the static GlobalData values they change.
 * Purchases and ad results are steered by test hooks on UnityPurchasing and Advertisement, set
 * just before the click they affect, so the order of Run calls matters. Tests that set statics or
 * boot several times run their body through Isolated.Run and reboot from the same data folder to
 * check what was saved.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>
/// The store, settings, ads, the rating prompt and sounds.
/// </summary>
public class ServiceTests
{
    /// <summary>
    /// This is the opening quote of a path that contains spaces; the caller appends the rest of the
    /// path and the closing quote.
    /// </summary>
    private const string StoreButtons = "\"MiningCanvas/UI/Store/StorePanel/ScrollPanel/Scroll View/Viewport/";

    [Fact]
    public void UnpaidTriGemPacksAddNothingAndUnlocksNeedGemsOrPoints()
    {
        // With no payment arranged, the 75-gem purchase is declined, and with 0 TriGems and no
        // points both the ad unlock and the claim refuse.
        string output = Game.Play("wait 1\nclick MiningCanvas ClickStore\nwait 0.1\nshow MiningCanvas/UI/Store/PointsText\nclick MiningCanvas/UI/Store ClickBuy75\n"
            + "click MiningCanvas/UI/Store ClickAdButton\nclick MiningCanvas/UI/Store ClickClaimButton\nshow MiningCanvas\nclick MiningCanvas ClickStore\nclick MiningCanvas ClickStore\n"
            + "show MiningCanvas/UI/Store/PointsText\n");
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'ttbuy75', PurchaseFailureReason: PaymentDeclined", output);
        Assert.Contains("Text: TextMeshProUGUI \"Not enough TriGems!\"", output);
        Assert.Contains("Text: TextMeshProUGUI \"Earn a few more points, first!\"", output);
        // The absence of a ProcessPurchase line means a declined purchase never reaches the step
        // that grants gems.
        Assert.DoesNotContain("ProcessPurchase", output);
        // Closing and reopening the store leaves the count at 0, followed by the closing save.
        Assert.EndsWith("PointsText: TextMeshProUGUI \"Your Trigems: 0\"\nSAVED\n", output);
    }

    [Fact]
    public void APaidPackAddsGemsAndSavesAndGemsBuyTheUnlocks() => Isolated.Run(typeof(ServiceTests), nameof(Buying));

    private static void Buying()
    {
        string folder = Game.NewDataFolder();
        Game.Boot(folder);
        // Setting spent XP before the claim gives the claim points to grant; here it yields 100
        // ascension points.
        MiningScript.CurrentRunXPSpent = 500;
        string output = Game.Run("click MiningCanvas ClickStore\nwait 0.1");
        // The hook applies to the next purchase, so it must come after the store opens and before
        // ClickBuy1k.
        UnityPurchasing.PayNextPurchaseForTest();
        output += Game.Run("click MiningCanvas/UI/Store ClickBuy1k\nshow MiningCanvas/UI/Store\nshow MiningCanvas/PopupTextPrefab(Clone)\nclick MiningCanvas ClickStore\n"
            + "click MiningCanvas/UI/Store ClickAdButton\nclick MiningCanvas/UI/Store ClickAdButton\nclick MiningCanvas/UI/Store ClickAPButton\n"
            + "click MiningCanvas/UI/Store ClickDamageButton\nclick MiningCanvas/UI/Store ClickIdleButton\nclick MiningCanvas/UI/Store ClickClaimButton\n"
            + "show MiningCanvas/UI/Store/PointsText\nshow " + StoreButtons + "AdButton/TitleLabel\"\nshow MiningCanvas/UI/PickaxeButton/Text\nshow MiningCanvas\n");
        Assert.Contains("ProcessPurchase: PASS. Product: 'ttbuy1000'", output);
        Assert.Contains("SAVED", output);
        // The store is already inactive when shown, but its count reads 1K just after the paid
        // pack.
        Assert.Contains("Store (inactive): StoreScript\n  PointsText: TextMeshProUGUI \"Your Trigems: 1K\"", output);
        Assert.Contains("Thank you!  1,000 TriGems obtained!", output);
        // Four unlocks take the count from 1,000 to 350, and the doubled damage shows on the
        // pickaxe as 2 DMG.
        Assert.Contains("PointsText: TextMeshProUGUI \"Your Trigems: 350\"\nTitleLabel: TextMeshProUGUI \"Unlocked!\"\nText: TextMeshProUGUI \"2 DMG\"", output);
        Assert.Contains("Mining Ads skipped forever!", output);
        // The second click on the ad button finds the unlock already done and charges nothing.
        Assert.Contains("Already unlocked!", output);
        Assert.Contains("Mining Ascension Points Claimed!", output);
        Assert.Equal(100, GlobalData.MiningAscensionPoints);
        Assert.True(GlobalData.MiningDoubleAP && GlobalData.MiningDoubleDamage && GlobalData.MiningDoubleIdle);

        // Rebooting from the folder reads 1000 gems, which is the count saved right after the
        // purchase, not the 350 left after the unlocks.
        Game.Boot(folder);
        Assert.Equal(1000, GlobalData.TriGems);
    }

    [Fact]
    public void SettingsSetVolumesNumberStyleRotationAndMuteAll() => Isolated.Run(typeof(ServiceTests), nameof(Setting));

    private static void Setting()
    {
        string folder = Game.NewDataFolder();
        Game.Boot(folder);
        const string settings = "MiningCanvas/UI/Settings";
        // Each slider value is set first and its change handler is then clicked by name, so the
        // script fires the handler itself.
        string output = Game.Run("wait 1\n" + Game.MineStones(10) + "click MiningCanvas ClickSettings\nwait 0.1\nset " + settings + "/MusicSlider Slider.value 0.3\n"
            + "click " + settings + " MusicVolumeChange\nshow \"Music Audio Source\"\nshow " + settings + "/MusicText\nset " + settings + "/MusicSlider Slider.value 0.05\n"
            + "click " + settings + " MusicVolumeChange\nshow " + settings + "/MusicText\nshow \"Music Audio Source\"\nset " + settings + "/SESlider Slider.value 0.5\n"
            + "click " + settings + " SoundEffectsVolumeChange 1\nshow " + settings + "/SEText\nclick MiningCanvas ClickUpgradeCart\nshow \"Sound Effect Audio Source\"\n"
            + "set " + settings + "/Dropdown Dropdown.value 1\nclick " + settings + " SetNumberStyle\nclick MiningCanvas ClickAchievements\n"
            + "show \"MiningCanvas/UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement2/DataObject/ProgressText\"\n"
            + "set " + settings + "/Toggle Toggle.isOn true\nclick " + settings + " SetScreenRotation\nclick " + settings + " ClickMuteAll\nshow " + settings + "\n"
            + "show \"Music Audio Source\"\nquit\n");
        Assert.Contains("Music Audio Source: AudioSource volume=0.3 clip=MainTheme", output);
        // A music value of 0.05 shows as Off and sets the source volume to 0, while 0.3 shows as
        // 30.
        Assert.Contains("MusicText: TextMeshProUGUI \"Music Volume: 30\"\nMusicText: TextMeshProUGUI \"Music Volume: Off\"\nMusic Audio Source: AudioSource volume=0 ", output);
        // The sound effect source keeps volume 1 and plays the Bloop clip at 0.5, so the slider
        // scales each clip and not the source.
        Assert.Contains("SEText: TextMeshProUGUI \"Sound Effects Volume: 50\"\nSound Effect Audio Source: AudioSource volume=1 clip=none last=Bloop at 0.5", output);
        // Number style 1 prints 1000 as 1e3 in achievement progress.
        Assert.Contains("ProgressText: TextMeshProUGUI \"100 / 1e3\"", output);
        // Mute All sets both sliders to zero and shows both texts as Off, leaving the dropdown and
        // the toggle as they were set.
        Assert.Contains("MusicSlider: Slider 0\n  SESlider: Slider 0\n  Dropdown: Dropdown 1\n  Toggle: Toggle on\n  MusicText: TextMeshProUGUI \"Music Volume: Off\"\n"
            + "  SEText: TextMeshProUGUI \"Sound Effects Volume: Off\"", output);
        Assert.Contains("Music Audio Source: AudioSource volume=0 ", output);
        // With the rotation toggle on, portrait autorotation is off.
        Assert.False(Screen.autorotateToPortrait);

        // After a reboot from the same folder, the muted volume and the number style persist,
        // while both autorotation flags read true.
        Game.Boot(folder);
        Assert.True(Screen.autorotateToPortrait && Screen.autorotateToLandscapeLeft);
        Assert.Equal(0, GlobalData.CombatSEVolume);
        Assert.Equal("1.5e3", IdleNumber.StringVersionA(1500));
    }

    [Fact]
    public void AFinishedAdRewardsCountsAndSavesOthersGiveNothingAndTheSkipRewardsAtOnce() => Isolated.Run(typeof(ServiceTests), nameof(WatchingAds));

    private static void WatchingAds()
    {
        // The save is seeded with 200 TriGems, enough for the ad unlock bought at the end.
        Game.BootFromSave(() => GlobalData.TriGems = 200);
        // Waiting 150 seconds lets the banner appear with its offer of 102 XP.
        string output = Game.Run("wait 150\nshow MiningCanvas/UI/AdBanner\n");
        // The hook sets the result of the next ad only, so the skipped ad and the failed ad each
        // give nothing.
        Advertisement.SetNextResultForTest(ShowResult.Skipped);
        output += Game.Run("click MiningCanvas TapAdBanner\nwait 0.1\nshow MiningCanvas/UI/XPText\n");
        Advertisement.SetNextResultForTest(ShowResult.Failed);
        // The third tap, with no result set, finishes and saves with XP at 103.02; after the ad
        // unlock is bought, a further tap rewards at once and brings XP to 207.06.
        output += Game.Run("click MiningCanvas TapAdBanner\nwait 0.1\nshow MiningCanvas/UI/XPText\nclick MiningCanvas TapAdBanner\nwait 0.1\nshow MiningCanvas/UI/XPText\n"
            + "click MiningCanvas ClickStore\nwait 0.1\nclick MiningCanvas/UI/Store ClickAdButton\nclick MiningCanvas TapAdBanner\nshow MiningCanvas/UI/XPText\n");
        Assert.Contains("AdBanner: Animator AdAnimator\n  Text: TextMeshProUGUI \"View an Ad. +102 XP!\"", output);
        Assert.Contains("It looks like the video didn't finish playing.  Please try again!\nXPText: Text \"XP: 0\"\n", output);
        Assert.Contains("Error: Uh oh!  The video failed to be shown.  Please try again, later!\nXPText: Text \"XP: 0\"\n", output);
        Assert.Contains("Ad rewardedVideo: Finished\nSAVED\nXPText: Text \"XP: 103.02\"\n", output);
        Assert.EndsWith("XPText: Text \"XP: 207.06\"\n", output);
        // Only the finished ad and the skip count as views; the skipped and failed videos do not.
        Assert.Equal(2, GlobalData.AdsViewed);
        // There are three video lines, for the skipped, failed and finished ads, which shows the
        // tap after the unlock played no video.
        Assert.Equal(3, output.Split("Ad rewardedVideo").Length - 1);
    }

    [Fact]
    public void TheRatingPromptComesAfterTheTutorialUntilAnswered()
    {
        // Three rounds of ten combat taps with pauses between them are enough in these runs to end
        // the tutorial and bring up the prompt.
        string firstKills = "wait 1.5\n" + Game.Taps("CombatCanvas", 10) + "wait 1.5\n" + Game.Taps("CombatCanvas", 10) + "wait 1.5\n" + Game.Taps("CombatCanvas", 10) + "wait 1.5\n";
        string folder = Game.NewDataFolder();
        // Later closes the prompt for this session only, and the next session in the same folder
        // shows it again.
        string later = Game.Play(firstKills + "show Canvas\nclick Canvas/RatingPrompt(Clone) ClickRatingLater\nwait 1\nshow Canvas\n", folder);
        string yes = Game.Play("wait 1\nshow Canvas\nclick Canvas/RatingPrompt(Clone) ClickRatingYes\nwait 0.1\nshow MiningCanvas/PopupTextPrefab(Clone)\n", folder);
        // After Yes the prompt stays away, and the 25 gems were kept.
        string after = Game.Play("wait 1\nshow Canvas\nclick MiningCanvas ClickStore\nwait 0.1\nshow MiningCanvas/UI/Store/PointsText\n", folder);
        string no = Game.NewDataFolder();
        // A fresh folder checks that No also stops the prompt from coming back.
        Game.Play(firstKills + "click Canvas/RatingPrompt(Clone) ClickRatingNo\n", no);
        string afterNo = Game.Play("wait 1\nshow Canvas\n", no);

        Assert.Contains("Canvas: AdScript; GlobalFunctions\n  RatingPrompt(Clone): RatingPromptScript\n", later);
        Assert.EndsWith("Canvas: AdScript; GlobalFunctions\nSAVED\n", later);
        Assert.Contains("RatingPrompt(Clone): RatingPromptScript\n", yes);
        Assert.Contains("Thank you!  +25 TriGems Rewarded!", yes);
        Assert.Contains("Canvas: AdScript; GlobalFunctions\n1\n", after);
        Assert.Contains("Your Trigems: 25", after);
        Assert.EndsWith("Canvas: AdScript; GlobalFunctions\nSAVED\n", afterNo);
    }

    [Fact]
    public void SoundsPlayAtTheirPanelsVolumeAndTheMusicFromTheStart()
    {
        // Each sound is shown right after its action, so the last clip and the play count identify
        // it.
        string output = Game.Play("wait 1\nshow \"Music Audio Source\"\ntap MiningCanvas\nwait 0.4\nshow \"Sound Effect Audio Source\"\nwait 2\ntap SmithingCanvas\nwait 0.4\n"
            + "show \"Sound Effect Audio Source\"\ntap CombatCanvas\nwait 0.2\nshow \"Sound Effect Audio Source\"\nclick CombatCanvas ClickUpgradeStrength\n"
            + "show \"Sound Effect Audio Source\"\nclick MiningCanvas ClickSettings\nwait 0.1\nset MiningCanvas/UI/Settings/SESlider Slider.value 0\n"
            + "click MiningCanvas/UI/Settings SoundEffectsVolumeChange 1\nshow \"Sound Effect Audio Source\"\ntap MiningCanvas\nclick MiningCanvas ClickUpgradeCart\n"
            + "wait 0.4\nshow \"Sound Effect Audio Source\"\n");
        // Music starts at 0.8 volume, with the main theme played once from the first second.
        Assert.Contains("Music Audio Source: AudioSource volume=0.8 clip=MainTheme last=MainTheme at 0.8 plays=1", output);
        Assert.Contains("last=MineSwing at 0.4 plays=1;", output);
        Assert.Contains("last=SmithSwing at 0.4 plays=2;", output);
        Assert.Contains("last=Cut at 0.2 plays=3;", output);
        Assert.Contains("last=Bloop at 1 plays=4;", output);
        // With sound effects at 0, the last clip and count stay the same after the mining tap and
        // the cart upgrade, so neither of them played.
        Assert.Equal(2, output.Split("last=Tap at 1 plays=5;").Length - 1);
    }
}

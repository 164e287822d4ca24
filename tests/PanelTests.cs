/*
 * Checks features that the mining, smithing and combat panels share: timed skills, achievement
 * tiers and ascension. Most scenarios run through Isolated.Run from a save that Game.BootFromSave
 * writes with chosen XP, levels or counts, then send one command string to Game.Run. The
 * achievement scenario instead plays a new game in a player process through Game.Play. Assertions
 * search the printed readouts of the shown objects.
 */
using System.IO;
using Xunit;

/// <summary>
/// What all three panels have: skills, achievements and ascension.
/// </summary>
public class PanelTests
{
    [Fact]
    public void SkillsUnlockWithXPRunForTheirTimeThenCoolDown() => Isolated.Run(typeof(PanelTests), nameof(Skills));

    private static void Skills()
    {
        Game.BootFromSave(() =>
        {
            // Mining starts with 10200 XP and reads 10.1K after the first Auto Tap click, so that
            // click is expected to unlock the skill for XP, and the second click starts it.
            MiningScript.XP = 10200;
            SmithingScript.XP = 200;
            CombatScript.XP = 200;
        });
        string output = Game.Run("wait 1.5\nclick MiningCanvas ClickAutoTapSkill\nclick SmithingCanvas ClickAutoTapSkill\nclick CombatCanvas ClickAutoTapSkill\nwait 0.1\n"
            + "show MiningCanvas/UI/AutoClickSkill/Text\nshow MiningCanvas/UI/TripleDamageSkill\nshow SmithingCanvas/UI/AutoClickSkill/Text\nshow CombatCanvas/UI/AutoClickSkill/Text\n"
            + "show MiningCanvas/UI/XPText\nclick MiningCanvas ClickAutoTapSkill\nclick SmithingCanvas ClickAutoTapSkill\nclick CombatCanvas ClickAutoTapSkill\nwait 1\n"
            + "show MiningCanvas/UI/AutoClickSkill/Text\nshow SmithingCanvas/UI/AutoClickSkill/Text\nshow CombatCanvas/UI/AutoClickSkill/Text\nwait 15\nshow SmithingCanvas/ItemProgressText\n"
            + "show MiningCanvas/UI/AutoClickSkill/Text\nshow SmithingCanvas/UI/AutoClickSkill/Text\nshow CombatCanvas/UI/AutoClickSkill/Text\n"
            + "click MiningCanvas ClickTripleDamageSkill\nclick MiningCanvas ClickTripleDamageSkill\nwait 12\ntap MiningCanvas\nshow MiningCanvas/MiningObject/ProgressText\n"
            + "show MiningCanvas/UI/TripleDamageSkill/Text\n");
        Assert.Contains("Text: TextMeshProUGUI \"READY!\"\nTripleDamageSkill\n", output);
        Assert.Contains("Text: Text \"Auto Tap\\n(READY!)\"\nText: Text \"Auto Tap\\n(READY!)\"\nXPText: Text \"XP: 10.1K\"", output);
        Assert.Contains("Text: TextMeshProUGUI \"(13s)\"\nText: Text \"Auto Tap\\nActive\\n(13s)\"\nText: Text \"Auto Tap\\nActive\\n(13s)\"", output);
        // The smith, with no auto-smith, hammers while Auto Tap runs; the warrior's active time
        // stands still between enemies.
        Assert.Contains("ItemProgressText: Text \"7 / 10\"\nText: TextMeshProUGUI \"(58s)\"\nText: Text \"Auto Tap\\n(58s)\"\nText: Text \"Auto Tap\\nActive\\n(3s)\"", output);
        // With Triple Damage active, one tap after the 12 s wait is expected to read "3 / 10".
        Assert.Contains("ProgressText: Text \"3 / 10\"\nText: Text \"3x DMG\\nActive\\n(17s)\"", output);
    }

    [Fact]
    public void AReachedTierIsClaimedOnceForGemsAndRaisesTheDamage()
    {
        const string row = "/UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement2";
        // Ten stones make 100 mining taps, which the first achievement row reads as "100 / 1K";
        // 100 smithing taps and twelve kills of ten taps each feed the first tiers of the other
        // two panels.
        string commands = "wait 1.5\n" + Game.MineStones(10) + Game.Taps("SmithingCanvas", 100);
        for (int kill = 0; kill < 12; kill++)
        {
            commands += Game.Taps("CombatCanvas", 10) + "wait 1.5\n";
        }
        foreach (string panel in new[] { "MiningCanvas", "SmithingCanvas", "CombatCanvas" })
        {
            // TapAchievementRewardButton 2 claims the reached tier of row 2, and the row's button
            // is shown before and after the claim to catch it going inactive.
            commands += "click " + panel + " ClickAchievements\nshow \"" + panel + row + "\"\nshow " + panel + "/UI/AchievementsPrefab/TextBackground/Text\n"
                + "click " + panel + " TapAchievementRewardButton 2\nshow \"" + panel + row + "/Image/Button\"\nshow " + panel + "/UI/AchievementMessage(Clone)\n";
        }
        string output = Game.Play(commands + "show MiningCanvas/UI/PickaxeButton/Text\nclick MiningCanvas ClickStore\nwait 0.1\nshow MiningCanvas/UI/Store/PointsText\n");
        Assert.Contains("NameLabel: TextMeshProUGUI \"Tap to mine 1k times.\"\n    ProgressText: TextMeshProUGUI \"100 / 1K\"\n    Star1: Image white\n", output);
        Assert.Contains("Text: TextMeshProUGUI \"Mining Achievements: 1/30\\nDMG Multiplier: x1.2\"", output);
        Assert.Contains("Text: TextMeshProUGUI \"Smithing Achievements: 1/30\\nDMG Multiplier: x1.2\"", output);
        Assert.Contains("Text: TextMeshProUGUI \"Combat Achievements: 1/35\\nDMG Multiplier: x1.2\"", output);
        // Splitting on a string yields one more piece than there are matches, so Length − 1 counts
        // them: three active reward buttons before claiming, and three that turn inactive with a
        // message after.
        Assert.Equal(3, output.Split("  Image\n    Button\n").Length - 1);
        Assert.Equal(3, output.Split("Button (inactive)\nAchievementMessage(Clone)").Length - 1);
        Assert.Contains("Text: TextMeshProUGUI \"1.2 DMG\"\n", output);
        // The three claims together are expected to leave 15 Trigems in the store, and the mining
        // tier to raise pickaxe damage to 1.2.
        Assert.Contains("PointsText: TextMeshProUGUI \"Your Trigems: 15\"", output);
    }

    [Fact]
    public void TheWarriorsCountUsesThePanelsTapTiers() => Isolated.Run(typeof(PanelTests), nameof(CountingCombatTaps));

    private static void CountingCombatTaps()
    {
        // Only the combat tap count is set: 20000 taps are expected to reach four of the 35 combat
        // tiers and a x1.8 multiplier without any tier being claimed.
        Game.BootFromSave(() => GlobalData.CombatClicks = 20000);
        string output = Game.Run("wait 1.5\nclick CombatCanvas ClickAchievements\nshow CombatCanvas/UI/AchievementsPrefab/TextBackground/Text\n");
        Assert.Contains("Text: TextMeshProUGUI \"Combat Achievements: 4/35\\nDMG Multiplier: x1.8\"", output);
    }

    [Fact]
    public void AscensionResetsTheRunForPointsThatBuyBonusesAndCharacters() => Isolated.Run(typeof(PanelTests), nameof(Ascending));

    private static void Ascending()
    {
        Game.BootFromSave(() =>
        {
            // Mining has 2000 XP spent this run, a pickaxe at level 4 and 1000 mining ascension
            // points to unlock a character with.
            MiningScript.CurrentRunXPSpent = 2000;
            MiningScript.PickAxeLevel = 4;
            GlobalData.MiningAscensionPoints = 1000;
            SmithingScript.CurrentRunXPSpent = 1500;
            CombatScript.CurrentRunXPSpent = 6000;
        });
        const string mining = "MiningCanvas/UI/AscensionPrefab";
        // Pending points read +200 before ascending. After ConfirmAscend the pickaxe still reads
        // level 4 at 6.5 s and level 1 at 7.1 s, so the reset lands after a delay between those
        // times. ClickSpend 2 1 then costs 5 of the 200 points and lifts the pickaxe to level 2.
        string output = Game.Run("wait 1.5\nclick MiningCanvas MakePrefab 1\nshow " + mining + "/PendingPoints\nclick " + mining + " ClickUnlock 1\nshow MiningCanvas/PopupTextPrefab(Clone)\n"
            + "click " + mining + " ConfirmAscend\nshow \"" + mining + "/CharacterPanel/ScrollPanel/Scroll View/Viewport\"\nclick " + mining + " ClickUnlock 1\nwait 6.5\n"
            + "show MiningCanvas/UI/PickaxeButton/LevelText\nwait 0.6\nshow MiningCanvas/UI/PickaxeButton/LevelText\nshow MiningCanvas/UI/CartButton/BonusText\nshow MiningCanvas/ProgressText\n"
            + "click MiningCanvas MakePrefab 1\nshow " + mining + "/PointsText\nclick " + mining + " ClickSpend 2 1\nshow " + mining + "/PointsText\n"
            + "show MiningCanvas/UI/PickaxeButton/LevelText\nclick " + mining + " ConfirmAscend\nshow MiningCanvas/UI/BlackScreen\nclick " + mining + " ClickClose\n"
            + "click SmithingCanvas MakePrefab 2\nclick SmithingCanvas/UI/AscensionPrefab ConfirmAscend\nclick CombatCanvas MakePrefab 3\nclick CombatCanvas/UI/AscensionPrefab ConfirmAscend\n"
            + "wait 7.1\nclick SmithingCanvas MakePrefab 2\nclick SmithingCanvas/UI/AscensionPrefab ClickSpend 1 4\nshow SmithingCanvas/UI/AscensionPrefab/PointsText\n"
            + "show SmithingCanvas/UI/AnvilButton/LevelText\nclick CombatCanvas MakePrefab 3\nclick CombatCanvas/UI/AscensionPrefab ClickSpend 1 1\n"
            + "show CombatCanvas/UI/AscensionPrefab/PointsText\nshow CombatCanvas/UI/StrengthButton/LevelText\n");
        Assert.Contains("PendingPoints: TextMeshProUGUI \"Points After Prestige: +200\"", output);
        Assert.Contains("You've unlocked a new character!", output);
        Assert.Contains("Viewport\n  Miner1\n    UnlockButton\n      Text: TextMeshProUGUI \"ASCEND!\"\n    DataObject (inactive)\n", output);
        Assert.Contains("  Miner3 (inactive)\n", output);
        Assert.Contains("LevelText: TextMeshProUGUI \"4\"\nLevelText: TextMeshProUGUI \"1\"\nBonusText\nProgressText: Text \"0 / 20\"\n", output);
        Assert.Contains("PointsText: TextMeshProUGUI \"Prestige Points: 200\"\nPointsText: TextMeshProUGUI \"Prestige Points: 195\"\nLevelText: TextMeshProUGUI \"2\"\nBlackScreen\n", output);
        // Smithing and combat ascend together and are checked only after the 7.1 s wait, once
        // their resets have happened.
        Assert.Contains("PointsText: TextMeshProUGUI \"Prestige Points: 145\"\nLevelText: TextMeshProUGUI \"2\"\n", output);
        Assert.Contains("PointsText: TextMeshProUGUI \"Prestige Points: 114\"\nLevelText: TextMeshProUGUI \"2\"\n", output);
    }
}

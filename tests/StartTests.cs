/*
 * Each test writes one newline-separated script of wait, show, click, swipe and screen commands,
 * runs it through a single Game.Play call and checks the returned text. A "show" of a missing path
 * prints "? no object at" plus the path, so disappearances are asserted through that line. Checks
 * use substrings, counts of repeated text and endings of the output.
 */
using System.Text;
using Xunit;

/// <summary>
/// The start itself: a new game, the panels, crates, pop-ups and play time, played as a player does.
/// </summary>
public class StartTests
{
    [Fact]
    public void ANewGameShowsTheTitleThenOpensTheThreePanels()
    {
        // The same "show Title" runs before and after a one-second wait, so the title must exist
        // at first and be gone one second later.
        string output = Game.Play("show Title\nwait 1\nshow Title\nshow MiningCanvas/UI/XPText\nshow SmithingCanvas/UI/XPText\nshow CombatCanvas/UI/XPText\nshow MiningCanvas/MiningObject/Text\n");
        Assert.Contains("Title: TitleScript", output);
        Assert.Contains("Save data not found - starting new game.", output);
        Assert.Contains("? no object at Title", output);
        // Splitting on the text and subtracting one counts its occurrences, so exactly three "XP:
        // 0" texts are required, one per panel.
        Assert.Equal(3, output.Split("XPText: Text \"XP: 0\"").Length - 1);
        Assert.Contains("Text: TextMeshProUGUI \"Stone\\n(DEF: 0)\"", output);
    }

    [Fact]
    public void ACrateFloatsFromCombatToMiningAndATapGivesItsReward()
    {
        // The combat chute is empty at 59.5 seconds and holds a crate one second later, and 34
        // more seconds bring the crate into the mining panel for the tap.
        string output = Game.Play("wait 59.5\nshow CombatCanvas/ChuteLayer\nwait 1\nshow CombatCanvas/ChuteLayer\nwait 34\nshow SmithingCanvas/ChuteLayer\nshow MiningCanvas/ChuteLayer\n"
            + "click \"MiningCanvas/ChuteLayer/ChuteObject(Clone)\" Tap\nwait 0.7\nshow MiningCanvas/PopupTextPrefab(Clone)\nshow MiningCanvas/ChuteLayer\nshow MiningCanvas/ProgressText\nclick MiningCanvas ClickStore\nwait 0.1\nshow MiningCanvas/UI/Store/PointsText\n");
        Assert.Contains("? no object at CombatCanvas/ChuteLayer", output);
        Assert.Contains("ChuteLayer\n  ChuteObject(Clone): at (1134.83, 114.94); Animator; ChuteScript\n", output);
        Assert.Contains("ChuteLayer\nChuteLayer\n  ChuteObject(Clone)", output);
        // Cutting the output just before "ProgressText:" leaves the last mining chute dump, which
        // must end with the bare layer line, so the tapped crate has gone.
        Assert.EndsWith("ChuteLayer\n", output.Substring(0, output.IndexOf("ProgressText:")));
        // Three different reward messages are accepted, and each branch checks the follow-up text
        // tied to the message that appeared.
        if (output.Contains("Ore Drop!\\n10 metal gained."))
        {
            Assert.Contains("ProgressText: Text \"Delivering... (10 sec)\"", output);
        }
        else if (output.Contains("TRIGEMS!!"))
        {
            Assert.Contains("Your Trigems: 3", output);
        }
        else
        {
            Assert.Contains("Free ingots!\\nSmith will auto-smelt the next 50 ore.", output);
        }
    }

    [Fact]
    public void PopUpsFloatingTextsAndAchievementMessagesGoAfterTheirTime()
    {
        StringBuilder commands = new StringBuilder("wait 1\nclick MiningCanvas ClickNextMetal\nclick MiningCanvas ClickUpgradePickaxe\nshow MiningCanvas/UI/PickaxeButton/FloatingText(Clone)\n");
        commands.Append("wait 2.6\nshow MiningCanvas/UI/PickaxeButton/FloatingText(Clone)\nshow MiningCanvas/PopupTextPrefab(Clone)\nwait 1\nshow MiningCanvas/PopupTextPrefab(Clone)\n");
        commands.Append("click MiningCanvas ClickNextMetal\nwait 1\nclick MiningCanvas/PopupTextPrefab(Clone) Tap\nwait 0.5\nshow MiningCanvas/PopupTextPrefab(Clone)\n");
        commands.Append(Game.MineStones(10));
        commands.Append("show MiningCanvas/UI/AchievementMessage(Clone)\nwait 2\nshow MiningCanvas/UI/AchievementMessage(Clone)\n");
        string output = Game.Play(commands.ToString());
        Assert.Contains("FloatingText(Clone): Text \"Damage: 1\"; DestroyMe", output);
        Assert.Contains("? no object at MiningCanvas/UI/PickaxeButton/FloatingText(Clone)", output);
        Assert.Contains("PopupTextPrefab(Clone): Animator; PopupTextScript\n  Text: TextMeshProUGUI \"Upgrade your Pickaxe!\"", output);
        // Two absences are required: one after the popup's one-second wait, and one half a second
        // after the second popup is tapped.
        Assert.Equal(2, output.Split("? no object at MiningCanvas/PopupTextPrefab(Clone)").Length - 1);
        Assert.Contains("AchievementMessage(Clone): Text \"Achievement Unlocked!  100 Mining Taps!\"; DestroyMe", output);
        // "SAVED" lines are removed so that any save messages printed at the end cannot hide the
        // achievement message's absence.
        Assert.EndsWith("? no object at MiningCanvas/UI/AchievementMessage(Clone)\n", output.Replace("SAVED\n", ""));
    }

    [Fact]
    public void SwipingMovesThePanelInPortraitAndPopUpsFollowIt()
    {
        // The final screen command switches to landscape 1920 by 1080, so the same dump is taken
        // at two sizes.
        string output = Game.Play("wait 1\nswipe right\nshow MiningCanvas/UI/XPText\nclick MiningCanvas ClickStore\nwait 0.1\nclick MiningCanvas/UI/Store ClickAdButton\nshow SmithingCanvas/PopupTextPrefabParchment(Clone)\n"
            + "swipe right\nswipe right\nswipe left\nshow\nscreen 1920 1080\nwait 0.1\nclick MiningCanvas/UI/Store ClickAdButton\nshow MiningCanvas/PopupTextPrefab(Clone)\nshow\n");
        Assert.Contains("PopupTextPrefabParchment(Clone): Animator; PopupTextScript\n  Text: TextMeshProUGUI \"Not enough TriGems!\"", output);
        // In portrait the panels lie one 1080-wide screen to each side, and the landscape dump
        // puts them 640 to each side.
        Assert.Contains("MiningCanvas: at (-1080, 0)", output);
        Assert.Contains("CombatCanvas: at (1080, 0)", output);
        Assert.Contains("PopupTextPrefab(Clone): Animator; PopupTextScript\n  Text: TextMeshProUGUI \"Not enough TriGems!\"", output);
        Assert.Contains("MiningCanvas: at (-640, 0)", output);
        Assert.Contains("CombatCanvas: at (640, 0)", output);
    }

    [Fact]
    public void PlayTimeCounts()
    {
        // After 10.5 seconds the timer reads "10", and after 72.5 seconds it reads "1:12", so the
        // fraction is dropped and minutes appear from one minute on.
        string output = Game.Play("wait 10.5\nshow MiningCanvas/UI/PlayTimeText\nwait 62\nshow MiningCanvas/UI/PlayTimeText\n");
        Assert.Contains("PlayTimeText: Text \"Play Time: 10\"", output);
        Assert.Contains("PlayTimeText: Text \"Play Time: 1:12\"", output);
    }
}

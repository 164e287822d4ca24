/*
 * Plays the miner's panel from a new game, mostly as a separate player process through Game.Play,
 * and the assertions search its whole printed output. Commands chain taps, waits, button clicks,
 * scrolls and shows; Game.MineStones breaks a stone with ten taps and waits 1.1 s for the next
 * one. One scenario instead runs in a process of its own through Isolated.Run, so that it can read
 * the map's objects directly after its commands.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The miner's jobs, played from a new game.
/// </summary>
public class MiningTests
{
    /// <summary>
    /// The path holds spaces, so it starts with a quote; each use appends the rest of the path and
    /// the closing quote.
    /// </summary>
    private const string Achievements = "\"MiningCanvas/UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/";

    [Fact]
    public void TapsAndTheAutoMinerBreakTheOreForXPAndCounts()
    {
        // Three taps are expected to read "3 / 10" on the stone, and seven more finish it, after
        // which XP reads 1.02 and the stone count reads 1 / 10. The auto miner bought later, at
        // 1/sec, is expected to bring the count to 6 / 10 by the end of the 12 s wait.
        string output = Game.Play("wait 1\n" + Game.Taps("MiningCanvas", 3) + "show MiningCanvas/MiningObject/ProgressText\n" + Game.Taps("MiningCanvas", 7)
            + "show MiningCanvas/UI/XPText\nshow MiningCanvas/ProgressText\nwait 1.1\n" + Game.MineStones(4)
            + "click MiningCanvas ClickUpgradeAutominer\nshow MiningCanvas/UI/AutoButton/Text\nwait 12\nshow MiningCanvas/ProgressText\n"
            + "click MiningCanvas ClickMineButton 3\ntap MiningCanvas\nshow MiningCanvas/MiningObject\n"
            + "click MiningCanvas ClickAchievements\nshow " + Achievements + "Achievement5/DataObject/ProgressText\"\n");
        Assert.Contains("ProgressText: Text \"3 / 10\"", output);
        Assert.Contains("XPText: Text \"XP: 1.02\"", output);
        Assert.Contains("ProgressText: Text \"1 / 10\"", output);
        Assert.Contains("Text: TextMeshProUGUI \"1/sec\"", output);
        Assert.Contains("ProgressText: Text \"6 / 10\"", output);
        // After ClickMineButton 3 the shown ore is Bronze with defence 5, and one tap is expected
        // to read "0.5 / 40".
        Assert.Contains("ProgressText: Text \"0.5 / 40\"\n  Text: TextMeshProUGUI \"Bronze\\n(DEF: 5)\"", output);
        Assert.Contains("ProgressText: TextMeshProUGUI \"6 / 100\"", output);
    }

    [Fact]
    public void TheCartTakesTheOreToTheSmithAndComesBack()
    {
        // Ten stones fill the cart and start a delivery, and a tap during it only shows "Waiting
        // For Cart!". After 3.9 s the smith holds 10 stone and XP has risen from 10.2 to 15.3.
        // ClickSendNow later sends a part load of 2, bringing the stone to 12.
        string output = Game.Play("wait 1\n" + Game.MineStones(10) + "show MiningCanvas/ProgressText\ntap MiningCanvas\nshow MiningCanvas/MiningObject/FloatingText(Clone)\n"
            + "show MiningCanvas/UI/XPText\nwait 3.9\nshow SmithingCanvas/MetalsPanel/Text\nshow MiningCanvas/UI/XPText\nwait 5\nshow MiningCanvas/ProgressText\n"
            + "wait 1.1\n" + Game.MineStones(2) + "click MiningCanvas ClickSendNow\nwait 5.1\nshow SmithingCanvas/MetalsPanel/Text\nwait 5\nshow MiningCanvas/ProgressText\n");
        Assert.Contains("ProgressText: Text \"Delivering... (9 sec)\"", output);
        Assert.Contains("FloatingText(Clone): Text \"Waiting For Cart!\" yellow; DestroyMe", output);
        Assert.Contains("XPText: Text \"XP: 10.2\"\nText: Text \"Scrap: Inf.\\nStone: 10\"\nXPText: Text \"XP: 15.3\"", output);
        Assert.Contains("ProgressText: Text \"0 / 10\"", output);
        Assert.Contains("Text: Text \"Scrap: Inf.\\nStone: 12\"", output);
        // The player process is expected to print SAVED after the last readout.
        Assert.EndsWith("ProgressText: Text \"0 / 10\"\nSAVED\n", output);
    }

    [Fact]
    public void UpgradesTakeTheXPShownAndHoldingRepeatsThem()
    {
        // Two pickaxe clicks are expected to leave the pickaxe at level 2: the first costs the 5xp
        // shown, and the next costs 14xp, more than the 5.2 XP left. Holding the auto miner button
        // for 1.5 s spends 16.32 − 3.32 = 13 XP, one level.
        string output = Game.Play("wait 1\n" + Game.MineStones(10) + "show MiningCanvas/UI/PickaxeButton/LevelUpText\nclick MiningCanvas ClickUpgradePickaxe\nclick MiningCanvas ClickUpgradePickaxe\n"
            + "show MiningCanvas/UI/XPText\nshow MiningCanvas/UI/PickaxeButton\nclick MiningCanvas ClickUpgradeCart\nclick MiningCanvas ClickUpgradeAutominer\nshow MiningCanvas/UI/CartButton/Text\nshow MiningCanvas/UI/AutoButton\n"
            + "wait 10\n" + Game.MineStones(9) + "show MiningCanvas/UI/XPText\nclick MiningCanvas HoldAuto true\nwait 1.5\nclick MiningCanvas HoldAuto false\nshow MiningCanvas/UI/AutoButton/LevelText\nshow MiningCanvas/UI/XPText\n");
        Assert.Contains("LevelUpText: TextMeshProUGUI \"5xp\"", output);
        Assert.Contains("XPText: Text \"XP: 5.2\"\nPickaxeButton\n  LevelText: TextMeshProUGUI \"2\"\n  LevelUpText: TextMeshProUGUI \"14xp\"\n  Text: TextMeshProUGUI \"2.4 DMG\"", output);
        Assert.Contains("FloatingText(Clone): Text \"DMG +1\" yellow; DestroyMe\n  FloatingText(Clone): Text \"Damage: 2.4\"; DestroyMe", output);
        Assert.Contains("Text: TextMeshProUGUI \"Delivery XP: x0.65\"", output);
        Assert.Contains("FloatingText(Clone): Text \"Swings Per Second: 0\"; DestroyMe", output);
        Assert.Contains("XPText: Text \"XP: 16.32\"", output);
        Assert.Contains("LevelText: TextMeshProUGUI \"2\"\nXPText: Text \"XP: 3.32\"", output);
    }

    [Fact]
    public void TheNextOreNeedsMoreDamageThanItsDefenceAndTheMapChoosesOres()
    {
        const string carousel = "\"MiningCanvas/UI/Map/CarouselPanel/ScrollPanel/Scroll View\" ";
        // ClickNextMetal before any upgrade only brings up the "Upgrade your Pickaxe!" popup.
        // After two pickaxe upgrades the Next button shows its NewImage and Copper (defence 2)
        // opens. Eighteen taps are expected to mine one Copper, as its map entry reads HP 18 and
        // Total Mined 1.
        string output = Game.Play("wait 1\nclick MiningCanvas ClickNextMetal\nshow MiningCanvas/PopupTextPrefab(Clone)\n" + Game.MineStones(10) + "wait 10\n" + Game.MineStones(9)
            + "click MiningCanvas ClickUpgradePickaxe\nclick MiningCanvas ClickUpgradePickaxe\nshow MiningCanvas/NextButton\nclick MiningCanvas ClickNextMetal\n"
            + "show MiningCanvas/MiningObject/Text\nshow MiningCanvas/BackButton\nclick MiningCanvas ClickLastMetal\nshow MiningCanvas/MiningObject/Text\nclick MiningCanvas ClickNextMetal\n"
            + Game.Taps("MiningCanvas", 18) + "click MiningCanvas ClickMap\nwait 0.1\nscroll " + carousel + "0.05\nshow MiningCanvas/UI/Map/InfoPanel\n"
            + "scroll " + carousel + "0.1\nshow MiningCanvas/UI/Map/InfoPanel\nscroll " + carousel + "0\nclick MiningCanvas/UI/Map ClickMineIt\n"
            + "show MiningCanvas/MiningObject/Text\nshow MiningCanvas/UI/Map\n");
        Assert.Contains("Text: TextMeshProUGUI \"Upgrade your Pickaxe!\"", output);
        Assert.Contains("NextButton\n  NewImage\n", output);
        Assert.Contains("Text: TextMeshProUGUI \"Copper\\n(DEF: 2)\"\nBackButton\n", output);
        // SAVED lines are removed first, so that the Stone readout and the InfoPanel readout after
        // it can match as adjacent lines.
        Assert.Contains("Text: TextMeshProUGUI \"Stone\\n(DEF: 0)\"\nInfoPanel", output.Replace("SAVED\n", ""));
        Assert.Contains("InfoPanel\n  Name: TextMeshProUGUI \"Copper\"\n  HP: TextMeshProUGUI \"18\"\n  Defense: TextMeshProUGUI \"2\"", output);
        Assert.Contains("BonusLabel: TextMeshProUGUI \"Total Mined:\\n1\"", output);
        // An ore not yet reached shows ??? for its name and HP but still shows its defence, and
        // its MineButton is inactive.
        Assert.Contains("InfoPanel\n  Name: TextMeshProUGUI \"???\"\n  HP: TextMeshProUGUI \"???\"\n  Defense: TextMeshProUGUI \"5\"", output);
        Assert.Contains("MineButton (inactive)", output);
        // Scrolling back to 0 and then ClickMineIt are expected to choose Stone and close the map.
        Assert.Contains("Text: TextMeshProUGUI \"Stone\\n(DEF: 0)\"\nMap (inactive)", output);
    }

    [Fact]
    public void TheMapCarouselShrinksTheOresBesideTheCentreWithoutTurningThemOver() => Isolated.Run(typeof(MiningTests), nameof(ScrollingTheMap));

    private static void ScrollingTheMap()
    {
        Game.Boot();
        // Nearer the eleventh of the 22 ores than the twelfth: the tenth, one and a half ores away,
        // is resized too.
        Game.Run("wait 1\nclick MiningCanvas ClickMap\nwait 0.1\nscroll \"MiningCanvas/UI/Map/CarouselPanel/ScrollPanel/Scroll View\" 0.4976\n");
        foreach (string metal in new[] { "Metal10", "Metal11", "Metal12" })
        {
            Transform element = GameObject.Find("MiningCanvas").transform.Find("UI/Map/CarouselPanel/ScrollPanel/Scroll View/Viewport/" + metal);
            // Each height must lie between 1 and 223, so a size at or below zero fails the test.
            Assert.InRange(element.GetComponent<RectTransform>().sizeDelta.y, 1f, 223f);
        }
    }
}

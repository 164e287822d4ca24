/*
 * Plays the blacksmith from a new game and checks the forge, anvil and map texts printed as
 * smelting and forging go on. Taps on the smithing canvas first smelt ingots from stock at the
 * forge and then forge the item, and a better finished item replaces the warrior's, as the weapon
 * text shows. ScrapDaggers repeats one dagger's taps so that a test can forge many daggers in a
 * row.
 */
using System.Text;
using Xunit;

/// <summary>
/// The blacksmith's jobs, played from a new game.
/// </summary>
public class SmithingTests
{
    /// <summary>
    /// Taps that smelt the two ingots of a scrap dagger and then forge it.
    /// </summary>
    private static string ScrapDaggers(int n)
    {
        // Insert with a count places the string that many times, so n gives n copies of the twenty
        // smelting taps and the ten forging taps.
        return new StringBuilder().Insert(0, Game.Taps("SmithingCanvas", 20) + "wait 0.1\n" + Game.Taps("SmithingCanvas", 10) + "wait 0.1\n", n).ToString();
    }

    [Fact]
    public void TheSmithSmeltsFromStockForgesAndTheBetterItemGoesToTheWarrior()
    {
        string output = Game.Play("wait 0.5\nshow SmithingCanvas/Forge/Text\n" + Game.Taps("SmithingCanvas", 6) + "wait 0.05\nshow SmithingCanvas/Forge/Text\nwait 1\n"
            + "show SmithingCanvas/ItemProgressText\n" + Game.Taps("SmithingCanvas", 10) + "show CombatCanvas/UI/Weapon/Text\n" + Game.MineStones(10) + "wait 5\n"
            + Game.Taps("SmithingCanvas", 10) + "show CombatCanvas/UI/Weapon/Text\nshow SmithingCanvas/Forge/Text\nwait 3\nshow SmithingCanvas/MetalsPanel/Text\n"
            + Game.Taps("SmithingCanvas", 10) + "show CombatCanvas/UI/Weapon/Text\nclick SmithingCanvas ClickNextMetal\nshow SmithingCanvas/ItemName\nwait 4\n"
            + Game.Taps("SmithingCanvas", 25) + "show SmithingCanvas/ItemProgressText\nshow CombatCanvas/UI/Shield/Text\n");
        // Six taps leave the first of two scrap ingots 47% done; after the wait, the second ingot
        // shows 10%.
        Assert.Contains("Text: Text \"Smelting Scrap...\\n1 / 2\\n47%\"", output);
        Assert.Contains("Text: Text \"Smelting Scrap...\\n2 / 2\\n10%\"", output);
        // Ten anvil taps forge the scrap dagger, and the warrior's weapon reads x1.14 at once.
        Assert.Contains("ItemProgressText: Text \"0 / 10\"\nText: TextMeshProUGUI \"DMG: x1.14\"", output);
        Assert.Contains("Text: TextMeshProUGUI \"DMG: x1.14\"\nText: Text \"Smelting Stone...\\n1 / 2\\n0%\"", output);
        // Scrap stock shows as Inf., and the stone dagger, which leaves two fewer stone in stock,
        // raises the weapon to x1.2.
        Assert.Contains("Text: Text \"Scrap: Inf.\\nStone: 8\"\nText: TextMeshProUGUI \"DMG: x1.2\"", output);
        // ClickNextMetal moves on to the stone potlid shield, which needs three metal at 40%
        // success.
        Assert.Contains("ItemName: Text \"Stone Potlid Shield\\n(Success: 40%, 3 Metal)\"", output);
        // Twenty-five taps bring progress to half of 25, and the failed attempt leaves the warrior
        // without a shield.
        Assert.Contains("ItemProgressText: Text \"12.5 / 25\"\n  FloatingText(Clone): Text \"Smithing Failed!\" red; DestroyMe\nText: TextMeshProUGUI \"No Shld\"", output);
    }

    [Fact]
    public void TheNextItemSmeltsAndTakesTheMetalItIsMadeOf()
    {
        string output = Game.Play("wait 1.5\n" + Game.MineStones(10) + "wait 5\nclick SmithingCanvas ClickNextMetal\nshow SmithingCanvas/ItemName\n"
            + "show SmithingCanvas/Forge/Text\nwait 4\nshow SmithingCanvas/MetalsPanel/Text\n");
        // Choosing the shield starts smelting the first of its three stone at once, and after four
        // seconds the stock reads 7.
        Assert.Contains("ItemName: Text \"Stone Potlid Shield\\n(Success: 40%, 3 Metal)\"\nText: Text \"Smelting Stone...\\n1 / 3\\n0%\"\n"
            + "Text: Text \"Scrap: Inf.\\nStone: 7\"", output);
    }

    [Fact]
    public void UpgradesHoldingTheNextItemAndTheMap()
    {
        const string carousel = "\"SmithingCanvas/UI/Map/CarouselPanel/ScrollPanel/Scroll View\" ";
        // Sixteen scrap daggers earn the XP for the hammer upgrade; the three hold buttons are
        // pressed for one second and then released.
        string output = Game.Play("wait 1\n" + ScrapDaggers(16) + "click SmithingCanvas ClickUpgradeHammer\nclick SmithingCanvas HoldAuto true\nclick SmithingCanvas HoldForge true\n"
            + "click SmithingCanvas HoldAnvil true\nwait 1\nclick SmithingCanvas HoldAuto false\nclick SmithingCanvas HoldForge false\nclick SmithingCanvas HoldAnvil false\n"
            + "show SmithingCanvas/UI/XPText\nshow SmithingCanvas/UI/HammerButton/Text\nshow SmithingCanvas/UI/AutoButton/Text\nshow SmithingCanvas/UI/ForgeButton/Text\n"
            + "show SmithingCanvas/UI/AnvilButton/LevelUpText\nclick SmithingCanvas ClickNextMetal\nshow SmithingCanvas/ItemName\nclick SmithingCanvas ClickLastMetal\n"
            + "show SmithingCanvas/ItemName\nclick SmithingCanvas ClickMap\nwait 0.1\nshow SmithingCanvas/UI/Map/InfoPanel\nscroll " + carousel + "0.03\n"
            + "show SmithingCanvas/UI/Map/InfoPanel/PenaltyLabel\nclick SmithingCanvas/UI/Map ClickSmithIt\nshow SmithingCanvas/ItemName\nshow SmithingCanvas/UI/Map\n");
        Assert.Contains("XPText: Text \"XP: 3.31\"\nText: Text \"2.4 DMG\"\nText: Text \"0.9/s\"\nText: Text \"Max: +1\"\nLevelUpText: TextMeshProUGUI \"14 XP\"", output);
        // Next and then last step from the scrap dagger to the scrap potlid shield and back again.
        Assert.Contains("ItemName: Text \"Scrap Potlid Shield\\n(Success: 55%, 3 Metal)\"\nItemName: Text \"Scrap Dagger\\n(Success: 100%, 2 Metal)\"", output);
        Assert.Contains("InfoPanel\n  Name: TextMeshProUGUI \"Dagger\"\n  ModifierLabel: TextMeshProUGUI \"Damage:\"\n  ModifierValueLabel: TextMeshProUGUI \"x1.14\"", output);
        // The map's total forged count matches the sixteen daggers made.
        Assert.Contains("BonusLabel: TextMeshProUGUI \"Total Forged:\\n16\"", output);
        // Scrolling the carousel to 0.03 lands on an item with a 0.6% penalty; Smith It makes that
        // item, the scrap potlid shield, the next item and closes the map.
        Assert.Contains("PenaltyLabel: TextMeshProUGUI \"0.6%\"\nItemName: Text \"Scrap Potlid Shield\\n(Success: 55%, 3 Metal)\"\nMap (inactive)", output);
    }
}

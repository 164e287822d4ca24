/*
 * Drives the warrior's panel through scripted taps, waits, clicks and shows, each scenario in a
 * process of its own through Isolated.Run, so statics set for one scenario do not reach the next.
 * Each scenario writes its starting stats with Game.BootFromSave, which saves them and boots again
 * so they arrive as a loaded save. It then feeds one command string to Game.Run and checks the
 * printed readouts. Some checks use Assert.Matches, whose expected text is a regular expression,
 * so brackets and dots there are pattern syntax rather than literal text.
 */
using System.IO;
using System.Text;
using Xunit;

/// <summary>
/// The warrior's jobs. The far-on states (a lucky warrior, a long way up, gear of every kind) come
/// from a save, in a game run inside the test process.
/// </summary>
public class CombatTests
{
    /// <summary>
    /// Only the method name reaches the child process, and Isolated's entry point invokes it with
    /// no instance, so the method must stay static; private is allowed because the lookup includes
    /// non-public methods.
    /// </summary>
    [Fact]
    public void TapsCritsAndAutoAttacksKillForXPLevelsBossesAndAreas() => Isolated.Run(typeof(CombatTests), nameof(Fighting));

    private static void Fighting()
    {
        Game.BootFromSave(() =>
        {
            CombatScript.LuckLevel = 2500;
            CombatScript.Level = 8;
            CombatScript.HighestLevel = 111;
        });
        // Game.Taps repeats one tap line n times, and StringBuilder.Insert with a count of 101
        // repeats the ClickNextLevel line in the same way; each show prints one readout line, and
        // the assertions below chain those lines together.
        string output = Game.Run("wait 1.5\nshow CombatCanvas/UI/LevelText\n" + Game.Taps("CombatCanvas", 4) + "show CombatCanvas/ProgressText\n" + Game.Taps("CombatCanvas", 6)
            + "show CombatCanvas/UI/XPText\nwait 1.5\nshow CombatCanvas/UI/LevelText\nclick CombatCanvas ClickAutoProgress\n" + Game.Taps("CombatCanvas", 10)
            + "wait 1.5\nshow CombatCanvas/UI/LevelText\nshow CombatCanvas/UI/NextButton\nclick CombatCanvas ClickAutoProgress\n" + Game.Taps("CombatCanvas", 10)
            + "wait 1.5\nshow CombatCanvas/EnemyNameText\nshow CombatCanvas/TimerText\nwait 50\nshow CombatCanvas/UI/LevelText\nshow CombatCanvas/UI/AutoButton/Text\n"
            + "click CombatCanvas ClickUpgradeSpeed\nwait 3\nshow CombatCanvas/ProgressText\nshow CombatCanvas/Background\n"
            + new StringBuilder().Insert(0, "click CombatCanvas ClickNextLevel\n", 101) + "show CombatCanvas/UI/LevelText\nshow CombatCanvas/Background\nshow CombatCanvas/Foreground\n");
        // As a pattern, "[5-8] / 10" accepts any single progress digit from 5 to 8 rather than one
        // fixed count, and each unescaped dot, as in the level and XP readouts, matches any
        // character.
        Assert.Matches("LevelText: Text \"LVL: 1.8\"\nProgressText: Text \"[5-8] / 10\"\nXPText: Text \"XP: 31.24\"\nLevelText: Text \"LVL: 1.9\"\n", output);
        Assert.Contains("LevelText: Text \"LVL: 1.9\"\nNextButton: Image white\n", output);
        Assert.Contains("EnemyNameText: Text \"Mushroom Prince\"\nTimerText: Text \"49\"\n", output);
        // The parentheses around the position are escaped because this is a regular expression,
        // and "[1-9] / 10" again accepts a range of progress after the speed upgrade and the
        // three-second wait; the next assertion uses Contains, so its parentheses are literal.
        Assert.Matches("LevelText: Text \"LVL: 1.9\"\nText: Text \"Auto Off\"\nProgressText: Text \"[1-9] / 10\"\nBackground: at \\(0, 52\\); Image white sprite=Hills1\n", output);
        Assert.Contains("LevelText: Text \"LVL: 11.0\"\nBackground: at (0, 52); Image white sprite=Woods1\nForeground: at (0, 52); Image white sprite=WoodsFG1\n", output);
    }

    [Fact]
    public void UpgradesTakeTheirXPHoldingRepeatsAndTheLevelArrowsMove() => Isolated.Run(typeof(CombatTests), nameof(Upgrading));

    private static void Upgrading()
    {
        Game.BootFromSave(() =>
        {
            // Starting from 100 XP, the five single upgrade clicks are expected to leave "XP: 62",
            // so together they cost 38.
            CombatScript.XP = 100;
            CombatScript.Level = 3;
            CombatScript.HighestLevel = 5;
        });
        // HoldLuck true, a 1.2 s wait and HoldLuck false press and hold the luck button; the hold
        // is expected to spend 62 − 25.37 = 36.63 XP and leave the luck level at 3.
        string output = Game.Run("wait 1.5\nclick CombatCanvas ClickUpgradeStrength\nclick CombatCanvas ClickUpgradeSpeed\nclick CombatCanvas ClickUpgradeStamina\n"
            + "click CombatCanvas ClickUpgradeWit\nclick CombatCanvas ClickUpgradeLuck\nshow CombatCanvas/UI/XPText\nshow CombatCanvas/UI/StrengthButton/Text\n"
            + "show CombatCanvas/UI/SpeedButton/Text\nshow CombatCanvas/UI/StaminaButton/Text\nshow CombatCanvas/UI/WitButton/Text\nshow CombatCanvas/UI/LuckButton\n"
            + "click CombatCanvas HoldLuck true\nwait 1.2\nclick CombatCanvas HoldLuck false\nshow CombatCanvas/UI/LuckButton/LevelText\nshow CombatCanvas/UI/XPText\n"
            + "click CombatCanvas ClickNextLevel\nclick CombatCanvas ClickNextLevel\nclick CombatCanvas ClickNextLevel\nshow CombatCanvas/UI/LevelText\n"
            + "click CombatCanvas ClickLastLevel\nshow CombatCanvas/UI/LevelText\n");
        Assert.Contains("XPText: Text \"XP: 62\"\nText: Text \"2 DMG\"\nText: Text \"0.9/sec\"\nText: Text \"Boss Time: x1.2\"\nText: Text \"XP Mult: 1.4\"\n", output);
        Assert.Contains("Text: Text \"Crit Chance: 1%\"\n  LevelUpText: TextMeshProUGUI \"9 XP\"", output);
        Assert.Contains("LevelText: TextMeshProUGUI \"3\"\nXPText: Text \"XP: 25.37\"\n", output);
        Assert.Contains("LevelText: Text \"LVL: 1.5\"\nLevelText: Text \"LVL: 1.4\"\n", output);
    }

    [Fact]
    public void ForgedGearFillsItsSlotAndThePopupShowsItsStats() => Isolated.Run(typeof(CombatTests), nameof(Equipping));

    private static void Equipping()
    {
        Game.BootFromSave(() =>
        {
            // The save fills the shield, helmet and armour slots with fixed pieces and leaves the
            // weapon slot empty, which the first readout shows as "No Wpn".
            CombatScript.Shield = new Equipment(Equipment.POTLID) { metal = new Metal(Metal.STONE, false) };
            CombatScript.Helmet = new Equipment(Equipment.HAT) { metal = new Metal(Metal.COPPER, false), bonus = 1 };
            CombatScript.Armor = new Equipment(Equipment.QUILTEDTUNIC) { metal = new Metal(Metal.IRON, false) };
        });
        // Ten smithing taps after the wait are expected to forge a scrap dagger that fills the
        // empty weapon slot; after CloseEquipmentPopup the popup must read inactive, and the
        // armour, shield and helmet clicks reopen the same popup with their own stats.
        string output = Game.Run("wait 3\nshow CombatCanvas/UI/Weapon\n" + Game.Taps("SmithingCanvas", 10) + "show CombatCanvas/UI/Weapon\nclick CombatCanvas ClickWeapon\n"
            + "show CombatCanvas/EquipmentPopup\nshow CombatCanvas/UI/Weapon/Sparkle\nclick CombatCanvas CloseEquipmentPopup\nshow CombatCanvas/EquipmentPopup\n"
            + "click CombatCanvas ClickArmor\nshow CombatCanvas/EquipmentPopup/Tier\nclick CombatCanvas ClickShield\nshow CombatCanvas/EquipmentPopup/Tier\n"
            + "click CombatCanvas ClickHelmet\nshow CombatCanvas/EquipmentPopup\nshow CombatCanvas/UI/Helmet/Text\n");
        Assert.Contains("Weapon\n  Text: TextMeshProUGUI \"No Wpn\"\n", output);
        Assert.Contains("Weapon: Animator CombatEquipmentPop\n  Text: TextMeshProUGUI \"DMG: x1.14\"\n  Sparkle\n  Image: Image gray sprite=Dagger\n", output);
        Assert.Contains("EquipmentPopup: Animator EquipmentPopup\n  Image: Image gray sprite=Dagger\n  Name: TextMeshProUGUI \"Dagger\"\n  Bonus: TextMeshProUGUI \"Bonus: +0\"\n"
            + "  Material: TextMeshProUGUI \"Material: Scrap\"\n  Tier: TextMeshProUGUI \"DMG MODIFIER: x1.14\"\nSparkle (inactive)\nEquipmentPopup (inactive)", output);
        Assert.Contains("Tier: TextMeshProUGUI \"XP MULTIPLIER: x1.75\"\nTier: TextMeshProUGUI \"Boss Time: x1.16\"\n", output);
        Assert.Contains("Name: TextMeshProUGUI \"Hat\"\n  Bonus: TextMeshProUGUI \"Bonus: +1\"\n  Material: TextMeshProUGUI \"Material: Copper\"\n  Tier: TextMeshProUGUI \"Crit Dmg: x2.39\"\nText: TextMeshProUGUI \"Crit DMG: x2.39\"", output);
    }
}

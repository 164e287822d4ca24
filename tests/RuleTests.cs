/*
 * Calls the game's rule classes directly, without playing a session: the shared metal stock in
 * ResourceManager, gem rolls when a Metal is made, the family and modifiers of Equipment, and the
 * stats of an Enemy by level. Tests on stock first replace the static metalCounts list, because
 * its contents last beyond any one test. Random outcomes are checked by repeating a roll many
 * times and bounding the count.
 */
using System;
using System.Collections.Generic;
using Xunit;

/// <summary>
/// The pure rules the jobs rest on, called directly: the smith's stock, gem rolls, equipment and
/// enemies.
/// </summary>
public class RuleTests
{
    [Fact]
    public void StockIsTakenAllOrNothingAndEmptiedEntriesGo()
    {
        // Starting from an empty list keeps the counts below exact, whatever earlier code left in
        // the static stock.
        ResourceManager.metalCounts = new List<ResourceManager.MetalCount>();
        ResourceManager.AddMetal(Metal.STONE, 5);
        // Adding the same metal twice merges into one entry of 8 rather than making a second
        // entry.
        ResourceManager.AddMetal(Metal.STONE, 3);
        Assert.Single(ResourceManager.metalCounts);
        Assert.Equal(8, ResourceManager.GetMetalCount(Metal.STONE));

        // Asking for 10 of 8 fails and takes nothing, so removal is all or nothing.
        Assert.False(ResourceManager.RemoveMetal(Metal.STONE, 10));
        Assert.Equal(8, ResourceManager.GetMetalCount(Metal.STONE));
        Assert.False(ResourceManager.RemoveMetal(Metal.COPPER, 1));
        // Removing exactly the stock held leaves a count of 0, and the entry is dropped from the
        // list instead of being kept at zero.
        Assert.True(ResourceManager.RemoveMetal(Metal.STONE, 8));
        Assert.Empty(ResourceManager.metalCounts);
        Assert.Equal(0, ResourceManager.GetMetalCount(Metal.STONE));
    }

    [Fact]
    public void ARandomMetalIsOneWithEnoughStockOrNone()
    {
        ResourceManager.metalCounts = new List<ResourceManager.MetalCount>();
        Assert.Null(ResourceManager.RandomMetal(1));
        ResourceManager.AddMetal(Metal.STONE, 2);
        ResourceManager.AddMetal(Metal.IRON, 5);
        // With 2 stone and 5 iron, only iron meets a minimum of 3; twenty draws show that stone is
        // never picked below the minimum.
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal(Metal.IRON, ResourceManager.RandomMetal(3).MetalType);
        }
        // A minimum above every stock gives null, as the empty stock did.
        Assert.Null(ResourceManager.RandomMetal(6));
    }

    [Fact]
    public void OnlyOrdinaryOresRollGemsEachGroupOfFourItsOwn()
    {
        Dictionary<int, int> gemOf = new Dictionary<int, int> { { Metal.IRON, Metal.CRYSTAL }, { Metal.CHROMIUM, Metal.RUBY }, { Metal.ORICHALCUM, Metal.STARGEM } };
        foreach (KeyValuePair<int, int> ore in gemOf)
        {
            int gems = 0;
            // Each ore is rolled 5000 times with gems allowed; a gem roll replaces the type with
            // that ore's own gem, and requiring 3 to 100 hits bounds the rate to roughly 0.06% to
            // 2%.
            for (int i = 0; i < 5000; i++)
            {
                Metal metal = new Metal(ore.Key, true);
                if (metal.HasGems())
                {
                    Assert.Equal(ore.Value, metal.MetalType);
                    gems++;
                }
                else
                {
                    Assert.Equal(ore.Key, metal.MetalType);
                }
            }
            Assert.InRange(gems, 3, 100);
        }
        // Junk, an ore with gems not allowed, and a metal that is already a gem all keep their
        // type in every one of the 2000 tries.
        for (int i = 0; i < 2000; i++)
        {
            Assert.Equal(Metal.JUNK, new Metal(Metal.JUNK, true).MetalType);
            Assert.Equal(Metal.IRON, new Metal(Metal.IRON, false).MetalType);
            Assert.Equal(Metal.RUBY, new Metal(Metal.RUBY, true).MetalType);
        }
    }

    [Fact]
    public void EquipmentFamiliesFollowTheTypeAndEachFamilyHasItsModifier()
    {
        int[] familyOfRemainder = { Equipment.BODYARMOR, Equipment.WEAPON, Equipment.SHIELD, Equipment.HELMET };
        for (int type = 1; type <= 37; type++)
        {
            // The family is found by using type % 4 as an index: type 1 gives WEAPON, 2 SHIELD, 3
            // HELMET, 4 BODYARMOR, and so on up to 37.
            Assert.Equal(familyOfRemainder[type % 4], new Equipment(type).equipmentFamily);
        }
        Equipment unknown = new Equipment(99);
        Assert.Equal("Unknown Item", unknown.Name);
        // 99 % 4 is 3, which the table maps to HELMET, yet an unknown type is expected to fall
        // back to WEAPON with the name Unknown Item.
        Assert.Equal(Equipment.WEAPON, unknown.equipmentFamily);

        Equipment dagger = new Equipment(Equipment.DAGGER) { metal = new Metal(Metal.STONE, false) };
        Assert.Equal(1.2, dagger.DamageModifier(), 6);
        Assert.Equal(1, dagger.BossTimeModifier());
        Assert.Equal(1, dagger.CritDamageBonusModifier());
        Assert.Equal(1, dagger.XPMultiplier());
        // A +3 bonus raises the dagger's damage modifier from 1.2 to 1.4 and puts +3 in front of
        // its name.
        dagger.bonus = 3;
        Assert.Equal(1.4, dagger.DamageModifier(), 6);
        Assert.Equal("+3 Stone Dagger", dagger.GetName());

        Assert.Equal(1.16, new Equipment(Equipment.POTLID) { metal = new Metal(Metal.STONE, false) }.BossTimeModifier(), 6);
        Assert.Equal(2.24, new Equipment(Equipment.HAT) { metal = new Metal(Metal.STONE, false) }.CritDamageBonusModifier(), 6);
        // Each family scales its own stat from stone: the shield scales boss time, the helmet crit
        // damage and the body armor XP, while the tunic's damage modifier stays at 1.
        Assert.Equal(Math.Sqrt(2.2), new Equipment(Equipment.QUILTEDTUNIC) { metal = new Metal(Metal.STONE, false) }.XPMultiplier(), 6);
        Assert.Equal(1, new Equipment(Equipment.QUILTEDTUNIC).DamageModifier());

        // Smithing HP depends on the metal: the same dagger needs 10 from junk and 30 from iron.
        Assert.Equal(10, new Equipment(Equipment.DAGGER) { metal = new Metal(Metal.JUNK, false) }.TotalSmithingHP());
        Assert.Equal(30, new Equipment(Equipment.DAGGER) { metal = new Metal(Metal.IRON, false) }.TotalSmithingHP());
    }

    [Fact]
    public void EveryEleventhLevelIsABossWithMoreHPAndXPAndAShrinkingTime()
    {
        // Level 0 is a plain enemy with 10 HP that gives 1 XP.
        Enemy first = new Enemy(0);
        Assert.False(first.isBoss);
        Assert.Equal(10, first.MAXHP, 6);
        Assert.Equal(1, first.XP, 6);

        // Levels 10 and 21 are bosses and 11 is not, so a boss falls where level % 11 is 10; the
        // level text shows the group and the place within it, so 10 gives 1.10 and 11 gives 2.0.
        Enemy boss = new Enemy(10);
        Assert.True(boss.isBoss);
        Assert.Equal("Mushroom Prince", boss.Name);
        Assert.Equal(100, boss.MAXHP, 6);
        Assert.Equal(5, boss.XP, 6);
        Assert.Equal(60 / Math.Pow(10 / 7.0, 0.8), boss.baseSecondsForBoss, 6);
        Assert.Equal("1.10", boss.LevelText());

        Assert.False(new Enemy(11).isBoss);
        Assert.Equal("2.0", new Enemy(11).LevelText());
        Enemy laterBoss = new Enemy(21);
        Assert.True(laterBoss.isBoss);
        // The later boss gets less time than the first one.
        Assert.True(laterBoss.baseSecondsForBoss < boss.baseSecondsForBoss);

        Enemy troll = new Enemy(109);
        Assert.Equal("Troll", troll.Name);
        // Level 109, also a level where level % 11 is 10, is named Troll, while level 98, eleven
        // levels earlier, is still Mushroom Prince like level 10; the expected HP is checked to
        // three decimals.
        Assert.Equal(Math.Pow(10, Math.Pow(10, 0.7) / 1.8) * 10 * 10 * 2.5, troll.MAXHP, 3);
        Assert.Equal("Mushroom Prince", new Enemy(98).Name);
    }
}

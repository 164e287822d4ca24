/*
 * Defines each ore and gem type by number, and the constructor fills in its name, display colour
 * and mining and smelting figures from one table. On request the constructor may instead turn an
 * ore into a gem, with a random roll whose odds depend on the ore's place in its group of four.
 * Sprites are loaded by type number from resources on first request and kept in a static cache
 * shared by all instances. Description text is picked by the same type numbers.
 */
using System.Collections.Generic;
using UnityEngine;

public class Metal
{
    public const int JUNK = 0;
    public const int STONE = 1;
    public const int COPPER = 2;
    public const int BRONZE = 3;
    public const int IRON = 4;
    public const int CHROMIUM = 5;
    public const int TITANIUM = 6;
    public const int CHLOROPHYTE = 7;
    public const int BLAZITE = 8;
    public const int DURIUM = 9;
    public const int FROSTITE = 10;
    public const int LUMIUM = 11;
    public const int MITHRIL = 12;
    public const int ADAMANTITE = 13;
    public const int METEORIUM = 14;
    public const int ETHERIUM = 15;
    public const int TRITANIUM = 16;
    public const int ORICHALCUM = 17;
    /// <summary>
    /// Gem numbers start at 1000, so any number at or above CRYSTAL counts as a gem.
    /// </summary>
    public const int CRYSTAL = 1000;
    public const int RUBY = 1001;
    public const int SAPPHIRE = 1002;
    public const int DIAMOND = 1003;
    public const int STARGEM = 1004;

    /// <summary>
    /// The final type, which after a successful gem roll differs from the number passed to the
    /// constructor.
    /// </summary>
    public int MetalType;
    public string Name;
    public Color Color;
    public double Multiplier;
    public double MiningDefense;
    public double MiningHP;
    public double MiningXP;
    /// <summary>
    /// Keeps .5 only for a type with no case in the table below, since every listed case sets it.
    /// </summary>
    public double secondsPerSmelt = .5;


    public Metal(int type, bool GemPossible)
    {
        MetalType = type;
        bool IsGem = false;
        // Junk, gems and calls with GemPossible false never roll, so the type stays as given.
        if (type != 0 && type < CRYSTAL && GemPossible == true)
        {
            // Within each group of four ores, remainders 1, 2, 3 and 0 map to weights 4, 3, 2 and
            // 1, so the first ore of a group is the least likely to become a gem.
            int rare = type % 4;
            if (rare == 0) { rare = 1; }
            else if (rare == 1) { rare = 4; }
            else if (rare == 2) { rare = 3; }
            else if (rare == 3) { rare = 2; }
            // Worked: Stone (1) gets weight 4, chance 1/(100+10*16) = 1/260; Copper 1/190, Bronze
            // 1/140, Iron (4) 1/110. FROSTITE supplies only its value 10 here.
            double shinyChance = 1.0 / (100+(FROSTITE * rare * rare));
            if (UnityEngine.Random.Range(0.0f, 1.0f) < shinyChance)
            {
                IsGem = true;
            }
        }

        if (IsGem == true)
        {
            // Integer division groups ores by four: 1 to 4 become Crystal, 5 to 8 Ruby, 9 to 12
            // Sapphire, 13 to 16 Diamond and 17 Star Gem.
            MetalType = CRYSTAL + (type-1)/4;
        }

        // A type without a case leaves Name null, Color all zero and every figure zero except the
        // smelt time.
        switch (MetalType)
        {
            case JUNK: Name = "Scrap"; Color = Color.gray; Multiplier = .5; MiningDefense = 0; secondsPerSmelt = 1; MiningHP = 10; MiningXP = 1; break;
            case STONE: Name = "Stone"; Color = Color.white; Multiplier = 1; MiningDefense = 0; secondsPerSmelt = 1.25; MiningHP = 10; MiningXP = 1; break;
            case COPPER: Name = "Copper"; Color = Color.yellow; Multiplier = 1.5; MiningDefense = 2; secondsPerSmelt = 1.5; MiningHP = 18; MiningXP = 2; break;
            case BRONZE: Name = "Bronze"; Color = new Color(.7f,.3f,.2f); Multiplier = 2; MiningDefense = 5; secondsPerSmelt = 1.75; MiningHP = 40; MiningXP = 4; break;
            case IRON: Name = "Iron"; Color = Color.gray; Multiplier = 3; MiningDefense = 10; secondsPerSmelt = 2; MiningHP = 80; MiningXP = 8; break;
            case CHROMIUM: Name = "Chromium"; Color = new Color(1,.9f,.85f); Multiplier = 4; MiningDefense = 20; secondsPerSmelt = 2.25; MiningHP = 150; MiningXP = 15; break;
            case TITANIUM: Name = "Titanium"; Color = new Color(.75f,.75f,1); Multiplier = 5.5; MiningDefense = 30; secondsPerSmelt = 2.5; MiningHP = 250; MiningXP = 25; break;
            case CHLOROPHYTE: Name = "Chlorophyte"; Color = Color.green; Multiplier = 7.25; MiningDefense = 50; secondsPerSmelt = 2.75; MiningHP = 400; MiningXP = 50; break;
            case BLAZITE: Name = "Blazite"; Color = Color.red; Multiplier = 9; MiningDefense = 75; secondsPerSmelt = 3; MiningHP = 650; MiningXP = 100; break;
            case DURIUM: Name = "Durium"; Color = Color.gray; Multiplier = 11; MiningDefense = 125; secondsPerSmelt = 3.5; MiningHP = 800; MiningXP = 200; break;
            case FROSTITE: Name = "Frostite"; Color = Color.cyan; Multiplier = 14; MiningDefense = 200; secondsPerSmelt = 4; MiningHP = 1000; MiningXP = 350; break;
            case LUMIUM: Name = "Lumium"; Color = Color.yellow; Multiplier = 20; MiningDefense = 300; secondsPerSmelt = 5; MiningHP = 2000; MiningXP = 500; break;
            case MITHRIL: Name = "Mithril"; Color = new Color(.75f,.75f,1); Multiplier = 30; MiningDefense = 450; secondsPerSmelt = 5.5; MiningHP = 4000; MiningXP = 800; break;
            case ADAMANTITE: Name = "Adamantite"; Color = Color.gray; Multiplier = 50; MiningDefense = 650; secondsPerSmelt = 6; MiningHP = 7500; MiningXP = 1500; break;
            case METEORIUM: Name = "Meteorium"; Color = new Color(1,0,1); Multiplier = 100; MiningDefense = 900; secondsPerSmelt = 5; MiningHP = 10000; MiningXP = 3000; break;
            case ETHERIUM: Name = "Etherium"; Color = new Color(.75f,.75f,1,.8f); Multiplier = 250; MiningDefense = 1200; secondsPerSmelt = 10; MiningHP = 25000; MiningXP = 5000; break;
            case TRITANIUM: Name = "Tritanium"; Color = new Color(1,.8f,5); Multiplier = 500; MiningDefense = 1800; secondsPerSmelt = 30; MiningHP = 50000; MiningXP = 10000; break;
            case ORICHALCUM: Name = "Orichalcum"; Color = new Color(1,.5f,.5f); Multiplier = 1000; MiningDefense = 5000; secondsPerSmelt = 40; MiningHP = 100000; MiningXP = 25000; break;

            case CRYSTAL: Name = "Crystal"; Color = new Color(.9f,.9f,1); Multiplier = 2.25; MiningDefense = 3; secondsPerSmelt = 2; MiningHP = 50; MiningXP = 8; break;
            case RUBY: Name = "Ruby"; Color = Color.red; Multiplier = 8.5; MiningDefense = 25; secondsPerSmelt = 3; MiningHP = 600; MiningXP = 100; break;
            case SAPPHIRE: Name = "Sapphire"; Color = Color.blue ; Multiplier = 27; MiningDefense = 90; secondsPerSmelt = 6; MiningHP = 3000; MiningXP = 1000; break;
            case DIAMOND: Name = "Diamond"; Color = Color.cyan; Multiplier = 300; MiningDefense = 500; secondsPerSmelt = 12; MiningHP = 35000; MiningXP = 10000; break;
            case STARGEM: Name = "Star Gem"; Color = Color.yellow; Multiplier = 1300; MiningDefense = 6000; secondsPerSmelt = 20; MiningHP = 500000; MiningXP = 50000; break;
        }
    }


    /// <summary>
    /// Static, so one cache serves all instances; it gains one entry per new type number requested
    /// and is never emptied.
    /// </summary>
    static List<MetalSprite> metalSprites = new List<MetalSprite>();
    class MetalSprite
    {
        public int metalNum;
        public Sprite sprite;
    }
    /// <summary>
    /// Searches linearly; on a miss it loads "MiningTargets/Metal" plus the type number, e.g.
    /// Metal7, and caches the result even when the load returns null, so a missing resource is not
    /// looked up again.
    /// </summary>
    public Sprite getSprite()
    {
        foreach (MetalSprite ms in metalSprites)
        {
            if (ms.metalNum == MetalType)
                return ms.sprite;
        }

        MetalSprite newms = new MetalSprite();
        newms.metalNum = MetalType;
        newms.sprite = Resources.Load<Sprite>("MiningTargets/Metal" + MetalType);
        metalSprites.Add(newms);
        return newms.sprite;
    }

    /// <summary>
    /// Cases use the raw type numbers that match the constants above; any other number, junk
    /// included, falls to the default text.
    /// </summary>
    public string Description()
    {
        switch (MetalType)
        {
            case 1: return "The most basic of metals.  What age is this, again?";
            case 2: return "This metal is especially suited for catching bandits and robbers.";
            case 3: return "It may not be the toughest ore in the world, but it's still on the podium.";
            case 4: return "Durable and strong, this metal can even remove the wrinkles in your tunic.";
            case 5: return "From a foreign kingdom, where it is used to add 'bling' to one's cart.";
            case 6: return "You may shoot it down, but it won't fall.  Fire away!";
            case 7: return "This metal doesn't come cheap.  It costs an arm and a leek.";
            case 8: return "Using this metal, if you go down, you'll go down in glory.";
            case 9: return "No metal is stronger longer than this one.";
            case 10: return "In previous ages, it was popular to apply this to one's weapon, armor, and hair tips.";
            case 11: return "This ore was often worn by the troup of metal fans, Skid Glow.";
            case 12: return "Used for crafting equipment, particularly for those who really like rings.";
            case 13: return "Metal crafted from the claws of a mythical animal.";
            case 14: return "Among the strongest of all of the metals.  It's out of this world!";
            case 15: return "An otherworldly material which is difficult to extract.  Who're you going to call?";
            case 16: return "An alloy that doesn't even know the meaning of the words 'give up'.";
            case 17: return "... or I glue 'em, or I tape 'em, or I weld 'em...";

            case 1000: return "A rare and valuable gem, coveted throughout the land.  Am I making that clear?";
            case 1001: return "Wearing enough of this gem, you can take your love to town.";
            case 1002: return "It's blue, da ba dee, da ba daa.";
            case 1003: return "Particularly for the Amazon warriors, this gem is forever.";
            case 1004: return "Adorning this precious gem will make you famous.";

            default: return "A mysterious metal...";
        }
    }

    public bool HasGems()
    {
        // True only for numbers from CRYSTAL upward, which includes types produced by the
        // constructor's gem roll.
        return (MetalType >= CRYSTAL);
    }
}

/*
 * Models three kinds of game data and the numbers derived from them. Enemy turns a level number
 * into a foe: it sets HP, XP and boss status, then picks a name by where the level falls in a
 * repeating 1100-level cycle. From that name it loads a prefab once and keeps it in a static
 * name-keyed cache. GlobalData holds static progress, settings and per-kind counters that any code
 * can read or change. Equipment maps an item id to fixed smithing stats, and every combat modifier
 * it reports is derived from SmithingXP, which combines those stats with the metal multiplier and
 * bonus. Equipment also loads and caches sprites by name the same way Enemy caches prefabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Everything is decided in the constructor from one level value. Name is then the key both for
/// loading the prefab in GetPrefab and for the recolouring in SetModifications, so construct the
/// enemy before calling either.
/// </summary>
public class Enemy
{
    public string Name = "A Bad Guy";
    public double MAXHP = 10;
    public double XP = 1;
    /// <summary>
    /// The 30 here is kept only for non-boss enemies; the boss branch of the constructor always
    /// overwrites it.
    /// </summary>
    public double baseSecondsForBoss = 30;
    /// <summary>
    /// Keeps the raw level so that LevelText can rebuild the "stage.step" label later.
    /// </summary>
    double LVL;
    /// <summary>
    /// These two static lists act as a map shared by all enemies: index i of the names list matches
    /// index i of the objects list. They must only ever grow together.
    /// </summary>
    private static List<string> EnemyObjectNames = new List<string>();
    private static List<GameObject> EnemyObjects = new List<GameObject>();
    public GameObject CurrentPrefab;
    public Animator animator;
    public bool isBoss = false;
    /// <summary>
    /// Stays empty unless SetModifications rolls a colour for a Space Blob.
    /// </summary>
    public string EnemyVersion = "";
    public const int FLY   = 1;

    public int type = FLY;
    /// <summary>
    /// Stats grow with tier = (int)(Level/11)+1, so levels 0 to 10 are tier 1 and levels 11 to 21
    /// are tier 2. The enemy kind cycles with the converted level instead, so stats keep rising
    /// while the cast of enemies repeats.
    /// </summary>
    public Enemy(double Level)
    {
        LVL = Level;
        // The last level of each block of 11 is a boss: 10, 21, 32, and so on, because Level+1 is
        // then a multiple of 11.
        if ((Level + 1) % 11 == 0)
        {
            isBoss = true;
        }
        // The exponent itself grows with tier. Tier 1 gives 1^0.7/1.8 ≈ 0.556, and tier 2 gives
        // 2^0.7/1.8 ≈ 1.6245/1.8 ≈ 0.902.
        double statExp = System.Math.Pow(((int)(Level/11))+1, .7) / 1.8;
        // HP = tier^statExp × 10. Tier 1 gives 10, and tier 2 gives 2^0.902 × 10 ≈ 18.7, so growth
        // speeds up as tiers rise.
        MAXHP = (System.Math.Pow(((int)(Level/11))+1, statExp) * 10);
        // XP grows only with the square root of the tier: 1 at tier 1 and about 1.414 at tier 2.
        XP = System.Math.Sqrt(((int)(Level/11))+1);
        // This name is a placeholder; every branch below replaces it through SetEnemy.
        this.Name = "Fly";
        type = FLY;
        // Level 10 gives CL 11, and level 1099 wraps to CL 0. This cycles the enemy choice below
        // every 1100 levels.
        int CL = convertedLevel((int)Level);
        if (isBoss)
        {
            // Applied on top of the tier values, so a level-10 boss ends with XP 5 and MAXHP 100.
            XP = XP * 5; //xp boost for bosses
            MAXHP = MAXHP * 10;
            double multiplierExponentBonus = Level / 100;
            // The time allowance shrinks as levels rise, because both the base and the exponent
            // grow. Level 10 gives 60 / (10/7)^0.8 ≈ 60/1.33 ≈ 45 s, and level 21 gives 60 /
            // 3^0.91 ≈ 22 s.
            baseSecondsForBoss = 60 / System.Math.Pow((Level / 7), .7 + multiplierExponentBonus);
            // Boss CL values are always multiples of 11, so each band holds several bosses. The
            // single boss at the close of a region (CL 110, 330, 550 or 770) gets a different name
            // and 2.5 times the HP. Level 1099 wraps to CL 0 and so falls in the first band.
            if (CL <= 99)
            { SetEnemy("Mushroom Prince"); }
            else if (CL <= 110)
            {
                SetEnemy("Troll");
                // The multiplier is applied after the ×10 boss boost, so a tier-10 region-end boss
                // has 25 times the HP of a normal enemy of its tier.
                MAXHP = MAXHP * 2.5;
            }
            else if (CL <= 319)
            { SetEnemy("King Carnivo"); }
            else if (CL <= 330)
            {
                SetEnemy("Giant Earwig");
                MAXHP = MAXHP * 2.5;
            }
            else if (CL <= 539)
            { SetEnemy("Man O War"); }
            else if (CL <= 550)
            {
                SetEnemy("Great White");
                MAXHP = MAXHP * 2.5;
            }
            else if (CL <= 759)
            { SetEnemy("Skeletiny"); }
            else if (CL <= 770)
            {
                SetEnemy("Dead Giant");
                MAXHP = MAXHP * 2.5;
            }
            else if (CL <= 1089)
            { SetEnemy("Troll"); }
            else if (CL <= 1100)
            {
                MAXHP = MAXHP * 2.5;
                SetEnemy("Ogre");
            }
            else
            {
                MAXHP = MAXHP * 5;
                SetEnemy("Space Blob");
            }
        }
        else /// not a boss
        {
            // Regular enemies are chosen by region, with the edges at CL 110, 330, 550, 770 and
            // 990. Inside each region, a third kind appears only past a threshold (CL 22, 220,
            // 460, 670 or 890).
            if (CL < 110)
            { // tier 1 grass
                // Each check draws a fresh random number. Past the threshold the odds come out at
                // roughly 33% for the third kind and about 33.5% for each of the other two. Before
                // the threshold they are a 50/50 split.
                if (CL > 22 && UnityEngine.Random.Range(0f, 1f) < .33) //1/3 slugs after tier 2
                {
                    SetEnemy("Slug");
                }
                else if (UnityEngine.Random.Range(0f, 1f) < .5) { SetEnemy("Mushroom"); }
                else { SetEnemy("Fly"); }
            }
            else if(CL < 330){ // cave levels
                // Carnivoplants join only in the second half of the cave region (CL above 220);
                // earlier cave enemies are Mushroom or Serpent.
                if (CL > 220 && UnityEngine.Random.Range(0f, 1f) < .33) //carnivoplant 1/3
                {
                    SetEnemy("Carnivoplant");
                }
                else if (UnityEngine.Random.Range(0f, 1f) < .5) { SetEnemy("Mushroom"); }
                else { SetEnemy("Serpent"); }
            }else if(CL < 550) { // ocean levels
                // In the ocean region, serpents come back as the extra third kind once CL passes
                // 460.
                if (CL > 460 && UnityEngine.Random.Range(0f, 1f) < .33)
                {
                    SetEnemy("Serpent");
                }
                else if (UnityEngine.Random.Range(0f, 1f) < .5) { SetEnemy("Fly"); }
                else { SetEnemy("Bitey Fish"); }
            }else if(CL < 770) { // tomb levels
                // In the tomb region, flies come back as the extra third kind once CL passes 670.
                if (CL > 670 && UnityEngine.Random.Range(0f, 1f) < .33)
                {
                    SetEnemy("Fly");
                }
                else if (UnityEngine.Random.Range(0f, 1f) < .5) { SetEnemy("Skeleton"); }
                else { SetEnemy("Zombie"); }
            }else if(CL < 990) { // castle levels
                // Spiders join the castle region only once CL passes 890.
                if (CL > 890 && UnityEngine.Random.Range(0f, 1f) < .33)
                {
                    SetEnemy("Spider");
                }
                else if (UnityEngine.Random.Range(0f, 1f) < .5) { SetEnemy("Knight"); }
                else { SetEnemy("Bat"); }
            }
            else // beyond!
            {
                // Every non-boss enemy from CL 990 up to 1099 is a Space Blob.
                SetEnemy("Space Blob");
            }
        }

        
    }
    /// <summary>
    /// Looks Name up in the shared static cache with a linear scan, so each kind is loaded from
    /// Resources at most once per run.
    /// </summary>
    public GameObject GetPrefab()
    {
        for (int i = 0; i < EnemyObjectNames.Count; i++)
        {
            if (EnemyObjectNames[i] == Name)
            {
                return EnemyObjects[i];
            }
        }
        // The name and the loaded object are appended one after the other, so the two lists stay
        // index-aligned.
        EnemyObjectNames.Add(Name);
        // The path is the name appended directly, for example "Enemies/EnemyPrefabMushroom
        // Prince". The prefab must be saved under that exact name, spaces included.
        GameObject prefab = Resources.Load<GameObject>("Enemies/EnemyPrefab"+Name);
        EnemyObjects.Add(prefab);
        return prefab;
    }
    /// <summary>
    /// Only Space Blobs are changed. This reads e.Name, so it must run after the constructor, on
    /// the object that will actually be shown.
    /// </summary>
    public static void SetModifications(Enemy e, GameObject prefab)
    {// invoke after setting state of enemy and prefab is correct/modified
        if (e.Name == "Space Blob")
        {
            Color c = Color.green;
            string type = "";
            // The integer overload of Random.Range excludes its upper bound, so it yields 0 to 7.
            // Every case is covered, so both the colour and its label are always replaced.
            switch (UnityEngine.Random.Range(0,8))
            {
                case 0: c = Color.cyan; type = "Cyan"; break;
                case 1: c = Color.yellow; type = "Yellow"; break;
                case 2: c = Color.red; type = "Red"; break;
                case 3: c = Color.green; type = "Green"; break;
                case 4: c = new Color(1f, .5f, .25f); type = "Orange"; break;
                case 5: c = Color.magenta; type = "Magenta"; break;
                case 6: c = Color.gray; type = "Gray"; break;
                case 7: c = Color.blue; type = "Blue"; break;
            }
            // Records which colour was rolled, so other code can tell the variants apart.
            e.EnemyVersion = type;
            // The prefab must have each of these named children, each with a UI Image.
            // Transform.Find returns null for a missing child, and the GetComponent call would
            // then throw.
            prefab.transform.Find("BackArm1").GetComponent<Image>().color = c;
            prefab.transform.Find("BackArm2").GetComponent<Image>().color = c;
            prefab.transform.Find("BackArm3").GetComponent<Image>().color = c;
            prefab.transform.Find("BackTusk").GetComponent<Image>().color = c;
            prefab.transform.Find("Body").GetComponent<Image>().color = c;
            prefab.transform.Find("EyeClosed").GetComponent<Image>().color = c;
            prefab.transform.Find("LeftBlob").GetComponent<Image>().color = c;
            prefab.transform.Find("RightBlob").GetComponent<Image>().color = c;
            prefab.transform.Find("LowerBlob").GetComponent<Image>().color = c;
            prefab.transform.Find("FrontArm").GetComponent<Image>().color = c;
            prefab.transform.Find("FrontArm2").GetComponent<Image>().color = c;
            prefab.transform.Find("FrontArm3").GetComponent<Image>().color = c;
            prefab.transform.Find("FrontTusk").GetComponent<Image>().color = c;
            if (e.isBoss)
            {
            }
        }

    }
    /// <summary>
    /// Only the name changes here; the matching prefab is fetched later by GetPrefab from this
    /// name.
    /// </summary>
    private void SetEnemy(string enemyName)
    {
        this.Name = enemyName;
    }
    /// <summary>
    /// Level 109 gives 110, and level 1100 gives 1 again. The result is always in 0 to 1099 for
    /// non-negative levels.
    /// </summary>
    private int convertedLevel(int Level)
    {
        return (Level+1) % 1100;
    }
    public string LevelText()
    {
        // Formats the level as stage.step. Level 25 gives "3.3", level 10 (a boss) gives "1.10",
        // and level 11 gives "2.0".
        return (int)((LVL/11)+1) + "." + (LVL%11);
    }
    private void Update(float seconds)
    {
        
    }
}

/// <summary>
/// Static state shared by the whole process. It lives as long as the app does, so every scene reads
/// and writes the same values.
/// </summary>
public class GlobalData
{
    public static DateTime dateTimeAtSceneLoad;
    public static DateTime dateTimeOfSaveLoad;
    public static int TutorialProgress = 0;
    public static bool RatingClicked = false;
    public static int lastSaveBackupIndex = 0;
    /// <summary>
    /// 0.25 is the fraction used for idle earnings; the Double Idle flags below sit alongside it.
    /// </summary>
    public static float IdleRate = .25f; //idle baseline now 25%
    /// <summary>
    /// 60 × 60 × 2 = 7200 seconds.
    /// </summary>
    public static float MaxIdleSeconds = 60f * 60f * 2f; // 2 hour idle cap
    public static double totalSecondsPlayed = 0;
    public static double TriGems = 0f;
    /// <summary>
    /// Each of these arrays has three slots, matching the three-entry unlocked flags further down.
    /// </summary>
    public static double[] HighMinerTotalLevel = new double[3] { 0, 0, 0 };
    public static double[] HighCombatTotalLevel = new double[3] { 0, 0, 0 };
    public static double[] HighSmithTotalLevel = new double[3] { 0, 0, 0 };
    public static double[] MiningAscendBonusPickaxe = new double[3] { 0, 0, 0 };
    public static double[] MiningAscendBonusCart = new double[3] { 0, 0, 0 };
    public static double[] MiningAscendBonusAuto = new double[3] { 0, 0, 0 };

    public static double[] SmithingAscendBonusHammer = new double[3] { 0, 0, 0 };
    public static double[] SmithingAscendBonusAnvil = new double[3] { 0, 0, 0 };
    public static double[] SmithingAscendBonusForge = new double[3] { 0, 0, 0 };
    public static double[] SmithingAscendBonusAuto = new double[3] { 0, 0, 0 };

    public static double[] CombatAscendBonusStrength = new double[3] { 0, 0, 0 };
    public static double[] CombatAscendBonusSpeed = new double[3] { 0, 0, 0 };
    public static double[] CombatAscendBonusWit = new double[3] { 0, 0, 0 };
    public static double[] CombatAscendBonusStamina = new double[3] { 0, 0, 0 };
    public static double[] CombatAscendBonusLuck = new double[3] { 0, 0, 0 };
    /// <summary>
    /// Only slot 0 of each skill starts unlocked.
    /// </summary>
    public static bool[] MinersUnlocked = new bool[3] { true, false, false };
    public static bool[] SmithsUnlocked = new bool[3] { true, false, false };
    public static bool[] CombatUnlocked = new bool[3] { true, false, false };
    public static double MiningAscensionPoints = 0;
    public static double SmithingAscensionPoints = 0;
    public static double CombatAscensionPoints = 0;
    public static double AdsViewed = 0;

    /// <summary>
    /// Each Counts/CountTypes pair works as a map: CountTypes[i] is an id and Counts[i] is how many
    /// times it was recorded. Both lists must change together, or later lookups will read the wrong
    /// count.
    /// </summary>
    public static List<double> MiningCounts = new List<double>(); 
    public static List<int> MiningCountTypes = new List<int>();
    public static List<double> SmithingCounts = new List<double>();
    public static List<int> SmithingCountTypes = new List<int>(); 
    public static List<double> CombatCounts = new List<double>();
    public static List<int> CombatCountTypes = new List<int>(); 

    /// <summary>
    /// Each of the three multipliers takes one slot from each high-level array, rotated so that all
    /// nine slots feed exactly one skill. Mining uses miner[0], smith[2] and combat[1].
    /// </summary>
    public static double MiningXPMultiplier()
    {
        // Each point of level adds 1%. For example, miner[0]=150, smith[2]=50 and combat[1]=0 give
        // 1 + 1.5 + 0.5 = 3.0.
        return 1 + (GlobalData.HighMinerTotalLevel[0] / 100) + (GlobalData.HighSmithTotalLevel[2] / 100) + (GlobalData.HighCombatTotalLevel[1] / 100);
    }
    public static double SmithingXPMultiplier()
    {
        // Smithing draws on miner[1], smith[0] and combat[2].
        return 1 + (GlobalData.HighMinerTotalLevel[1] / 100) + (GlobalData.HighSmithTotalLevel[0] / 100) + (GlobalData.HighCombatTotalLevel[2] / 100);
    }
    public static double CombatXPMultiplier()
    {
        // Combat draws on miner[2], smith[1] and combat[0].
        return 1 + (GlobalData.HighMinerTotalLevel[2] / 100) + (GlobalData.HighSmithTotalLevel[1] / 100) + (GlobalData.HighCombatTotalLevel[0] / 100);
    }

    public static double AdXPMultiplier()
    {
        // Each ad viewed adds 1%, so 20 ads give 1.2.
        return 1 + (GlobalData.AdsViewed / 100);
    }
    /// <summary>
    /// Returns true only when the metal is seen for the first time, so callers can react to a new
    /// discovery. Repeat calls return false after incrementing the count.
    /// </summary>
    public static bool AddMetalCount(int metal)
    {
        for(int i = 0; i<MiningCountTypes.Count; i++)
        {
            if (MiningCountTypes[i] == metal)
            {
                MiningCounts[i]++;
                return false;
            }
        }
        // A new id is appended with a count of 1 at the same index as its count.
        MiningCountTypes.Add(metal);
        MiningCounts.Add(1);
        return true;
    }
    /// <summary>
    /// Same first-seen logic as AddMetalCount, applied to equipment ids.
    /// </summary>
    public static bool AddSmithingCount(int equipment)
    {
        for (int i = 0; i < SmithingCountTypes.Count; i++)
        {
            if (SmithingCountTypes[i] == equipment)
            {
                SmithingCounts[i]++;
                return false;
            }
        }
        SmithingCountTypes.Add(equipment);
        SmithingCounts.Add(1);
        return true;
    }
    /// <summary>
    /// Same first-seen logic again, applied to enemy ids.
    /// </summary>
    public static bool AddCombatCount(int enemy)
    {
        for (int i = 0; i < CombatCountTypes.Count; i++)
        {
            if (CombatCountTypes[i] == enemy)
            {
                CombatCounts[i]++;
                return false;
            }
        }
        CombatCountTypes.Add(enemy);
        CombatCounts.Add(1);
        return true;
    }
    /// <summary>
    /// Returns 0 for any id never recorded, so callers cannot tell "never recorded" apart from a
    /// stored count of zero.
    /// </summary>
    public static double MiningMetalCount(int metal)
    {
        for (int i = 0; i < MiningCountTypes.Count; i++)
        {
            if (MiningCountTypes[i] == metal)
            {
                return MiningCounts[i];
            }
        }
        return 0;
    }
    public static double SmithingEquipmentCount(int equipment)
    {
        for (int i = 0; i < SmithingCountTypes.Count; i++)
        {
            if (SmithingCountTypes[i] == equipment)
            {
                return SmithingCounts[i];
            }
        }
        return 0;
    }
    public static double CombatEnemyCount(int enemy)
    {
        for (int i = 0; i < CombatCountTypes.Count; i++)
        {
            if (CombatCountTypes[i] == enemy)
            {
                return CombatCounts[i];
            }
        }
        return 0;
    }

    public static double AllTimeHighCombatLevel = 1;
    public static double AllTimeHighMiningDPS = 1;
    public static double AllTimeHighSmithingDPS = 1;
    public static double AllTimeHighCombatDPS = 1;
    public static double TimesMiningSkillsUsed = 0;
    public static double TimesCombatSkillsUsed = 0;
    public static double TimesSmithingSkillsUsed = 0;
    public static double MiningAscensions = 0;
    public static double SmithingAscensions = 0;
    public static double CombatAscensions = 0;
    public static double MiningClicks = 0;
    public static double SmithingClicks = 0;
    public static double CombatClicks = 0;
    public static List<string> AchievementsUnlockedNames = new List<string>();

    public static bool ScreenRotationEnabled = false;
    /// <summary>
    /// These are the only two values assigned to Numberstyle in this code.
    /// </summary>
    public const int NUMBER_STYLE_SUFFIX = 0;
    public const int NUMBER_STYLE_SCIENTIFIC = 1;
    public static int Numberstyle = NUMBER_STYLE_SUFFIX;

    public static float MusicVolume = .8f;
    public static float MiningSEVolume = 1f;
    public static float SmithingSEVolume = 1f;
    public static float CombatSEVolume = 1f;

    public static bool MiningAdSkipUnlocked = false;
    public static bool SmithAdSkipUnlocked = false;
    public static bool CombatAdSkipUnlocked = false;
    public static bool MiningDoubleAP = false;
    public static bool SmithDoubleAP = false;
    public static bool CombatDoubleAP = false;
    public static bool MiningDoubleIdle = false;
    public static bool SmithDoubleIdle = false;
    public static bool CombatDoubleIdle = false;
    public static bool MiningDoubleDamage = false;
    public static bool SmithDoubleDamage = false;
    public static bool CombatDoubleDamage = false;
}
/// <summary>
/// Each item is fixed by its type id in the constructor. Only metal and bonus vary between items of
/// the same type, and they scale the derived values.
/// </summary>
public class Equipment
{
    /// <summary>
    /// These defaults survive only when the constructor gets an id it does not know.
    /// </summary>
    public int equipmentType = DAGGER;
    public int equipmentFamily = WEAPON;
    public Metal metal = new Metal(0, false);
    public string Name = "Unknown Item";
    public double SuccessPenalty;
    public double MetalRequired = 2;
    public double bonus = 0;
    public double SmithingHP = 10;
    double BaseSmithingXP = 2;

    /// <summary>
    /// Family ids start at 1000, so they can never collide with the item type ids (1 to 37).
    /// </summary>
    public const int WEAPON = 1000;
    public const int BODYARMOR = 1001;
    public const int HELMET = 1002;
    public const int SHIELD = 1003;
    /// <summary>
    /// Type ids follow a pattern: weapons are 1, 5, 9 and so on, shields 2, 6, and so on, helmets
    /// 3, 7, and so on, and body armour 4, 8, and so on. So tier = (id+3)/4 in integer division;
    /// Club (5) is tier 2 and Katana (37) is tier 10.
    /// </summary>
    public const int DAGGER = 1;
    public const int CLUB = 5;
    public const int HANDAXE = 9;
    public const int SHORTSWORD = 13;
    public const int MAUL = 17;
    public const int BATTLEAXE = 21;
    public const int BROADSWORD = 25;
    public const int MORNINGSTAR = 29;
    public const int DRINKINGHORN = 33;
    public const int KATANA = 37;
    public const int POTLID = 2;
    public const int BUCKLER = 6;
    public const int ROUNDSHIELD = 10;
    public const int KITESHIELD = 14;
    public const int HEATERSHIELD = 18;
    public const int TARGE = 22;
    public const int PAVIS = 26;
    public const int WARSHIELD = 30;
    public const int AEGIS = 34;
    public const int HAT = 3;
    public const int SALLET = 7;
    public const int CHAINCOIF = 11;
    public const int BASCINET = 15;
    public const int FLUTEDHELM = 19;
    public const int CLOSEDHELM = 23;
    public const int WINGEDHELM = 27;
    public const int GREATHELM = 31;
    public const int BATTLECROWN = 35;
    public const int QUILTEDTUNIC = 4;
    public const int RINGMAIL = 8;
    public const int CHAINMAIL = 12;
    public const int HALFPLATE = 16;
    public const int HAUBERK = 20;
    public const int REINFORCEDCHAINMAIL = 24;
    public const int BATTLESUIT = 28;
    public const int FULLPLATE = 32;
    public const int HEROESARMOR = 36;

    private Sprite itemSprite;
    private Sprite equippedItemSprite;
    /// <summary>
    /// An unmatched id leaves the field defaults in place, but equipmentType still takes the given
    /// value, so Description then returns its fallback string.
    /// </summary>
    public Equipment(int type)
    {
        equipmentType = type;
        switch (type)
        {
            //tier 1
            case DAGGER:
                Name = "Dagger";
                BaseSmithingXP = 2;
                MetalRequired = 2;
                SuccessPenalty = 0;
                SmithingHP = 10;
                equipmentFamily = WEAPON;
                break;
            case POTLID:
                Name = "Potlid Shield";
                BaseSmithingXP = 4;
                MetalRequired = 3;
                SuccessPenalty = .6;
                SmithingHP = 25;
                equipmentFamily = SHIELD;
                break;
            case HAT:
                Name = "Hat";
                BaseSmithingXP = 6;
                MetalRequired = 4;
                SuccessPenalty = 1;
                SmithingHP = 40;
                equipmentFamily = HELMET;
                break;
            case QUILTEDTUNIC:
                Name = "Quilted Tunic";
                BaseSmithingXP = 12;
                MetalRequired = 5;
                SuccessPenalty = 1.4;
                SmithingHP = 80;
                equipmentFamily = BODYARMOR;
                break;


            //tier 2
            case CLUB:
                Name = "Club";
                BaseSmithingXP = 20;
                MetalRequired = 7;
                SuccessPenalty = 1.8;
                SmithingHP = 150;
                equipmentFamily = WEAPON;
                break;
            case BUCKLER:
                Name = "Buckler";
                BaseSmithingXP = 30;
                MetalRequired = 8;
                SuccessPenalty = 2.2;
                SmithingHP = 250;
                equipmentFamily = SHIELD;
                break;
            case SALLET:
                Name = "Sallet";
                BaseSmithingXP = 50;
                MetalRequired = 8;
                SuccessPenalty = 2.6;
                SmithingHP = 400;
                equipmentFamily = HELMET;
                break;
            case RINGMAIL:
                Name = "Ringmail";
                BaseSmithingXP = 75;
                MetalRequired = 10;
                SuccessPenalty = 3;
                SmithingHP = 650;
                equipmentFamily = BODYARMOR;
                break;

            //tier 3
            case HANDAXE:
                Name = "Handaxe";
                BaseSmithingXP = 90;
                MetalRequired = 9;
                SuccessPenalty = 3.5;
                SmithingHP = 1000;
                equipmentFamily = WEAPON;
                break;
            case ROUNDSHIELD:
                Name = "Roundshield";
                BaseSmithingXP = 120;
                MetalRequired = 11;
                SuccessPenalty = 3.75;
                SmithingHP = 1500;
                equipmentFamily = SHIELD;
                break;
            case CHAINCOIF:
                Name = "Chain Coif";
                BaseSmithingXP = 150;
                MetalRequired = 12;
                SuccessPenalty = 4;
                SmithingHP = 2200;
                equipmentFamily = HELMET;
                break;
            case CHAINMAIL:
                Name = "Chainmail";
                BaseSmithingXP = 180;
                MetalRequired = 15;
                SuccessPenalty = 4.5;
                SmithingHP = 3000;
                equipmentFamily = BODYARMOR;
                break;

            //tier 4 
            case SHORTSWORD:
                Name = "Shortsword";
                BaseSmithingXP = 220;
                MetalRequired = 14;
                SuccessPenalty = 5;
                SmithingHP = 4000;
                equipmentFamily = WEAPON;
                break;
            case KITESHIELD:
                Name = "Kite Shield";
                BaseSmithingXP = 270;
                MetalRequired = 15;
                SuccessPenalty = 5.5;
                SmithingHP = 6000;
                equipmentFamily = SHIELD;
                break;
            case BASCINET:
                Name = "Bascinet";
                BaseSmithingXP = 300;
                MetalRequired = 14;
                SuccessPenalty = 6;
                SmithingHP = 9000;
                equipmentFamily = HELMET;
                break;
            case HALFPLATE:
                Name = "Half Plate";
                BaseSmithingXP = 350;
                MetalRequired = 17;
                SuccessPenalty = 6.5;
                SmithingHP = 12500;
                equipmentFamily = BODYARMOR;
                break;

            //tier 5
            case MAUL:
                Name = "Maul";
                BaseSmithingXP = 400;
                MetalRequired = 17;
                SuccessPenalty = 7;
                SmithingHP = 20000;
                equipmentFamily = WEAPON;
                break;
            case HEATERSHIELD:
                Name = "Heater Shield";
                BaseSmithingXP = 500;
                MetalRequired = 18;
                SuccessPenalty = 7.5;
                SmithingHP = 27000;
                equipmentFamily = SHIELD;
                break;
            case FLUTEDHELM:
                Name = "Fluted Helm";
                BaseSmithingXP = 650;
                MetalRequired = 17;
                SuccessPenalty = 8;
                SmithingHP = 40000;
                equipmentFamily = HELMET;
                break;
            case HAUBERK:
                Name = "Hauberk";
                BaseSmithingXP = 750;
                MetalRequired = 21;
                SuccessPenalty = 8.5;
                SmithingHP = 55000;
                equipmentFamily = BODYARMOR;
                break;

            //tier 6
            case BATTLEAXE:
                Name = "Battleaxe";
                BaseSmithingXP = 900;
                MetalRequired = 25;
                SuccessPenalty = 9;
                SmithingHP = 75000;
                equipmentFamily = WEAPON;
                break;
            case TARGE:
                Name = "Targe";
                BaseSmithingXP = 1000;
                MetalRequired = 25;
                SuccessPenalty = 10;
                SmithingHP = 125000;
                equipmentFamily = SHIELD;
                break;
            case CLOSEDHELM:
                Name = "Closed Helm";
                BaseSmithingXP = 1250;
                MetalRequired = 25;
                SuccessPenalty = 11.5;
                SmithingHP = 175000;
                equipmentFamily = HELMET;
                break;
            case REINFORCEDCHAINMAIL:
                Name = "Reinforced Chainmail";
                BaseSmithingXP = 1600;
                MetalRequired = 30;
                SuccessPenalty = 13;
                SmithingHP = 250000;
                equipmentFamily = BODYARMOR;
                break;

            //tier 7
            case BROADSWORD:
                Name = "Broadsword";
                BaseSmithingXP = 2000;
                MetalRequired = 30;
                SuccessPenalty = 15;
                SmithingHP = 400000;
                equipmentFamily = WEAPON;
                break;
            case PAVIS:
                Name = "Pavis";
                BaseSmithingXP = 2500;
                MetalRequired = 32;
                SuccessPenalty = 16.5;
                SmithingHP = 550000;
                equipmentFamily = SHIELD;
                break;
            case WINGEDHELM:
                Name = "Winged Helm";
                BaseSmithingXP = 3000;
                MetalRequired = 32;
                SuccessPenalty = 18;
                SmithingHP = 700000;
                equipmentFamily = HELMET;
                break;
            case BATTLESUIT:
                Name = "Battle Suit";
                BaseSmithingXP = 3750;
                MetalRequired = 40;
                SuccessPenalty = 20;
                SmithingHP = 950000;
                equipmentFamily = BODYARMOR;
                break;

            //tier 8
            case MORNINGSTAR:
                Name = "Morningstar";
                BaseSmithingXP = 4500;
                MetalRequired = 40;
                SuccessPenalty = 25;
                SmithingHP = 1250000;
                equipmentFamily = WEAPON;
                break;
            case WARSHIELD:
                Name = "Warshield";
                BaseSmithingXP = 5500;
                MetalRequired = 42;
                SuccessPenalty = 28;
                SmithingHP = 1750000;
                equipmentFamily = SHIELD;
                break;
            case GREATHELM:
                Name = "Greathelm";
                BaseSmithingXP = 6500;
                MetalRequired = 42;
                SuccessPenalty = 30;
                SmithingHP = 2500000;
                equipmentFamily = HELMET;
                break;
            case FULLPLATE:
                Name = "Full Plate";
                BaseSmithingXP = 7500;
                MetalRequired = 50;
                SuccessPenalty = 35;
                SmithingHP = 5000000;
                equipmentFamily = BODYARMOR;
                break;
            //tier 9
            case DRINKINGHORN:
                Name = "Drinking Horn";
                BaseSmithingXP = 9000;
                MetalRequired = 50;
                SuccessPenalty = 40;
                SmithingHP = 8000000;
                equipmentFamily = WEAPON;
                break;
            case AEGIS:
                Name = "Aegis";
                BaseSmithingXP = 11000;
                MetalRequired = 50;
                SuccessPenalty = 50;
                SmithingHP = 15000000;
                equipmentFamily = SHIELD;
                break;
            case BATTLECROWN:
                Name = "Battle Crown";
                BaseSmithingXP = 13000;
                MetalRequired = 50;
                SuccessPenalty = 55;
                SmithingHP = 25000000;
                equipmentFamily = HELMET;
                break;
            case HEROESARMOR:
                Name = "Heroes' Armor";
                BaseSmithingXP = 15000;
                MetalRequired = 100;
                SuccessPenalty = 65;
                SmithingHP = 50000000;
                equipmentFamily = BODYARMOR;
                break;
            //tier 10
            case KATANA:
                Name = "Katana";
                BaseSmithingXP = 20000;
                MetalRequired = 100;
                SuccessPenalty = 75;
                SmithingHP = 250000000;
                equipmentFamily = WEAPON;
                break;
        }
    }
    /// <summary>
    /// Shares one static, name-keyed cache with EquippedItemSprite. Whichever method is called
    /// first loads both sprites for the name.
    /// </summary>
    public Sprite ItemSprite()
    {
        for (int i = 0; i < EquipmentNames.Count; i++)
        {
            if (EquipmentNames[i] == Name)
            {
                return EquipmentSprites[i];
            }
        }

        // All three lists are appended together, so one index reaches a name, its item sprite and
        // its equipped sprite.
        EquipmentNames.Add(Name);
        Sprite itemSprite = Resources.Load<Sprite>("Items/" + Name);
        EquipmentSprites.Add(itemSprite);
        
        Sprite equippedItemSprite = itemSprite;
        // Shields reuse their item sprite; every other family loads a separate sprite, such as
        // "Items/Hauberk_Equipped".
        if (equipmentFamily != SHIELD) {
            equippedItemSprite = Resources.Load<Sprite>("Items/" + Name + "_Equipped");
        }
        EquippedEquipmentSprites.Add(equippedItemSprite);
        return itemSprite;
    }
    /// <summary>
    /// Repeats the cache-fill steps of ItemSprite. A change to either method must be copied to the
    /// other, or the parallel lists drift out of step.
    /// </summary>
    public Sprite EquippedItemSprite()
    {
        for (int i = 0; i < EquipmentNames.Count; i++)
        {
            if (EquipmentNames[i] == Name)
            {
                return EquippedEquipmentSprites[i];
            }
        }

        EquipmentNames.Add(Name);
        Sprite itemSprite = Resources.Load<Sprite>("Items/" + Name);
        EquipmentSprites.Add(itemSprite);

        Sprite equippedItemSprite = itemSprite;
        if (equipmentFamily != SHIELD) {
            equippedItemSprite = Resources.Load<Sprite>("Items/" + Name + "_Equipped");
        }
        EquippedEquipmentSprites.Add(equippedItemSprite);
        return equippedItemSprite;
    }
    /// <summary>
    /// These are static, so the cache is shared by every Equipment and lasts for the whole run.
    /// </summary>
    private static List<string> EquipmentNames = new List<string>();
    private static List<Sprite> EquipmentSprites = new List<Sprite>();
    private static List<Sprite> EquippedEquipmentSprites = new List<Sprite>();

    /// <summary>
    /// All of the family modifiers below are computed from this value.
    /// </summary>
    public double TotalValue()
    {
        return SmithingXP(); //best representation of power
    }
    public double DamageModifier()
    {
        if(equipmentFamily == WEAPON)
        {
            // A weapon with value 8 deals 1 + 8/10 = 1.8 times damage; any other family returns 1.
            return 1 + (TotalValue() / 10);
        }
        return 1;
    }
    public double BossTimeModifier()
    {
        if (equipmentFamily == SHIELD)
        {
            // A shield with value 25 gives 1 + 25/25 = 2.
            return 1 + (TotalValue() / 25);
        }
        return 1;
    }
    public double CritDamageBonusModifier()
    {
        if (equipmentFamily == HELMET)
        {
            // Helmets start at 2, not 1, so even a value-0 helmet doubles the crit bonus; all
            // other families return 1.
            return  2 + (TotalValue() / 25);
        }
        return 1;
    }
    public double XPMultiplier()
    {
        if (equipmentFamily == BODYARMOR)
        {
            // The square root damps growth: body armour with value 30 gives √4 = 2.
            return Math.Sqrt(1 + (TotalValue() / 10));
        }
        return 1;
    }
    /// <summary>
    /// Scales the base HP by the metal multiplier, and doubles it for metal type 0. A Dagger (10
    /// HP) of type 0 whose multiplier is 1 gives 20.
    /// </summary>
    public double TotalSmithingHP()
    {
        double multiplier = metal.Multiplier;
        if (metal.MetalType == 0)
        {
            multiplier *= 2;
        }
        return SmithingHP * multiplier;
    }
    public String Description()
    {
        // The tier numbers match (id+3)/4, and the family word matches the id's place in the cycle
        // of four.
        switch (equipmentType)
        {
            case DAGGER: return "Tier 1 Weapon";
            case POTLID: return "Tier 1 Shield";
            case HAT: return "Tier 1 Helmet";
            case QUILTEDTUNIC: return "Tier 1 Armor";

            case CLUB: return "Tier 2 Weapon";
            case BUCKLER: return "Tier 2 Shield";
            case SALLET: return "Tier 2 Helmet";
            case RINGMAIL: return "Tier 2 Armor";

            case HANDAXE: return "Tier 3 Weapon";
            case ROUNDSHIELD: return "Tier 3 Shield";
            case CHAINCOIF: return "Tier 3 Helmet";
            case CHAINMAIL: return "Tier 3 Armor";

            case SHORTSWORD: return "Tier 4 Weapon";
            case KITESHIELD: return "Tier 4 Shield";
            case BASCINET: return "Tier 4 Helmet";
            case HALFPLATE: return "Tier 4 Armor";

            case MAUL: return "Tier 5 Weapon";
            case HEATERSHIELD: return "Tier 5 Shield";
            case FLUTEDHELM: return "Tier 5 Helmet";
            case HAUBERK: return "Tier 5 Armor";

            case BATTLEAXE: return "Tier 6 Weapon";
            case TARGE: return "Tier 6 Shield";
            case CLOSEDHELM: return "Tier 6 Helmet";
            case REINFORCEDCHAINMAIL: return "Tier 6 Armor";

            case BROADSWORD: return "Tier 7 Weapon";
            case PAVIS: return "Tier 7 Shield";
            case WINGEDHELM: return "Tier 7 Helmet";
            case BATTLESUIT: return "Tier 7 Armor";

            case MORNINGSTAR: return "Tier 8 Weapon";
            case WARSHIELD: return "Tier 8 Shield";
            case GREATHELM: return "Tier 8 Helmet";
            case FULLPLATE: return "Tier 8 Armor";

            case DRINKINGHORN: return "Tier 9 Party Weapon";
            case AEGIS: return "Tier 9 Shield";
            case BATTLECROWN: return "Tier 9 Helmet";
            case HEROESARMOR: return "Tier 9 Armor";

            case KATANA: return "Tier 10 Weapon";
        }
        // Reached only for ids that no case above handles.
        return "huh";
    }
    public double SmithingXP()
    {
        // BaseSmithingXP × √(metal multiplier) × (1 + bonus/3). A Dagger (base 2) with multiplier
        // 4 and bonus 3 gives 2 × 2 × 2 = 8.
        return BaseSmithingXP * Math.Sqrt(metal.Multiplier) * (1 + (bonus / 3));
    }
    public string GetName()
    {
        string bonusString = "";
        if(bonus > 0)
        {
            // The prefix appears only for a positive bonus; zero or negative bonuses show nothing.
            bonusString = "+" + bonus + " ";
        }
        // Builds the display name as an optional bonus, then the metal name, then the item name,
        // for example "+2 " + metal name + " Dagger".
        return bonusString + metal.Name + " " + Name;
    }
}

/*
 * Runs the smithing screen: taps and timed automatic swings first smelt ingots of a chosen metal,
 * then hammer the current item's hit points down, and a finished item is rolled against a success
 * rate, pays XP and may replace the gear held in CombatScript. XP buys hammer, auto, forge and
 * anvil levels, and SetValues turns those levels, the per-character ascension bonuses from
 * GlobalData and the achievement multiplier into DPS, SPS, MaxQuality, SuccessRate, prices and the
 * upgrade panels. Update drives the timed parts each frame: the ad banner, hold-to-repeat
 * upgrades, the three skill timers and the smelt-then-hammer loop switched by smeltingOre. Many
 * values are public statics shared with other scripts. Start must run first because it caches the
 * UI objects that nearly every other method writes to.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/// <summary>
/// Implements IPointerClickHandler, so a click the EventSystem delivers to this object is handled
/// as a Tap.
/// </summary>
public class SmithingScript : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Base XP for the XP-type ad banner. Update sets it to the larger of 100 and half the current
    /// XP when that banner is chosen, and TapAdBanner passes it to AddXP, which applies the same
    /// two multipliers the banner text shows. Example: 5,000 XP gives a base of 2,500.
    /// </summary>
    public static double adRewardXP = 1;

    /// <summary>
    /// Update raises secondsSinceAdShown while no banner is showing and tries to open one once it
    /// reaches this limit. The starting value of 90 puts the first attempt 210 seconds after load.
    /// Closing a banner resets the count to 0, so later attempts come 300 seconds apart. If no ad
    /// is ready, the count stays at or above the limit and the attempt repeats every frame.
    /// </summary>
    private float secondsPerAdCheck = 300;
    private float secondsSinceAdShown = 90;

    public static bool ValuesInitialized;
    /// <summary>
    /// Per-run upgrade levels. Ascend returns them to 1, and the auto level to 0. SetValues adds
    /// this character's ascension bonus from GlobalData to each level when it derives stats and the
    /// displayed levels.
    /// </summary>
    public static double HammerLevel = 1, ForgeLevel = 1, AnvilLevel = 1;
    /// <summary>
    /// Derived stats. The first SetValues call overwrites these initial values, and every later
    /// level change recomputes them.
    /// </summary>
    public static double DPS = 1, SPS = .5, MaxQuality = 1, SuccessRate = .50;
    /// <summary>
    /// Equipment type being smithed. ClickLastMetal stops at 1, and SetValues hides the Next button
    /// from type 37 up.
    /// </summary>
    public static int CurrentItemType = 1;
    /// <summary>
    /// Static so the static SetMetalPanelText can write to it. It is assigned in Start.
    /// </summary>
    public static Text MetalPanelText;

    /// <summary>
    /// secondsSinceAttack starts above the 0.8 s threshold in Swing, so the first hit plays the
    /// full attack instead of the quick one. secondsSinceAuto collects time toward the next
    /// automatic swing or automatic smelt tick. secondsSinceItemSet measures time since the item
    /// was set or shown.
    /// </summary>
    private double secondsSinceAttack = 1, secondsSinceAuto, secondsSinceItemSet;
    /// <summary>
    /// Upgrade prices in XP. SetValues recomputes them as 2 + 3L², or 5 + 3L² for auto, so these
    /// initial values last only until its first call.
    /// </summary>
    public double CostHammer = 10,
            CostAutoSmith = 10,
            CostForge = 10,
            CostAnvil = 10;
    private Animator SmithAnimator, ItemAnimator;
    private Image SmithingItemImage;
    private Equipment CurrentItem;
    private Metal CurrentMetal;
    private Text SmithingProgresText, SmithingObjectText, AutoSkillText, TripleDamageSkillText, DoubleXPSkillText, ForgeProgressText, HammerText, AutoSmithText, ForgeText, AnvilText;
    /// <summary>
    /// Static because the static SetXPText writes it. It stays null until Start runs, so AddXP
    /// depends on Start having run.
    /// </summary>
    private static Text XPText;
    private Transform AnvilButton, HammerButton, AutoButton, ForgeButton;
    private TextMeshProUGUI HammerCurrLevelText, AnvilCurrLevelText, ForgeCurrLevelText, AutoCurrLevelText, HammerLvlText, AutoLvlText, ForgeLvlText, AnvilLvlText;
    private TextMeshProUGUI AdBannerText;
    /// <summary>
    /// Skill unlocks are static and survive until Ascend clears them. The Active flags and the Left
    /// timers belong to this instance and drive the effect that is running.
    /// </summary>
    public static bool AutoSkillUnlocked;
    public static bool TripleDamageSkillUnlocked;
    public static bool DoubleXPSkillUnlocked;
    public bool AutoSkillActive;
    public bool TripleDamageActive;
    public bool DoubleXPActive;
    public double SecondsAutoSkillLeft;
    public double SecondsTripleDamageLeft;
    public double SecondsDoubleXPLeft;
    /// <summary>
    /// Cooldowns are static so TapAdBanner can zero them together with the MiningScript and
    /// CombatScript ones. Update keeps lowering an idle cooldown below zero, and SetSkillText
    /// treats any value at or below zero as ready.
    /// </summary>
    public static double SecondsAutoSkillCooldown;
    public static double SecondsTripleDamageCooldown;
    public static double SecondsDoubleXPCooldown;
    /// <summary>
    /// Spendable XP. AddXP raises it with multipliers applied, while upgrades and skill unlocks
    /// subtract their price directly.
    /// </summary>
    public static double XP;
    public static double CurrentSmithingProgress;
    /// <summary>
    /// Sum of all XP credited through AddXP this run. Purchases do not reduce it. SetButtons shows
    /// the Ascend button once it passes 999, and Ascend resets it to 0.
    /// </summary>
    public static double CurrentRunXPSpent;
    /// <summary>
    /// While true, taps and automatic ticks feed the smelt timer instead of swinging, and the
    /// Triple Damage and Double XP timers pause.
    /// </summary>
    private bool smeltingOre;
    private double secondsForSmelt;
    /// <summary>
    /// Ingots finished for the current item. Stock is debited only when this reaches the item's
    /// MetalRequired.
    /// </summary>
    private double oreSmelted;
    /// <summary>
    /// Record whether each upgrade shine is lit, so SetButtonColors calls SetActive only when
    /// affordability changes.
    /// </summary>
    private bool HammerUpgradeOn, AnvilUpgradeOn, ForgeUpgradeOn, AutoUpgradeOn;

    /// <summary>
    /// Starts at 0 after Ascend. While this plus its bonus is below 1, SetValues sets SPS to 0 and
    /// no automatic swings happen.
    /// </summary>
    public static double AutoSmithLevel;

    public static bool MapOn = false;
    private Transform AscendButton;
    /// <summary>
    /// Index into the per-character GlobalData arrays. SetCharacter handles the indexes 0, 1 and 2.
    /// </summary>
    public static int CharacterIndex;

    private Transform AutoSkillShine, XPSkillShine, DMGSkillShine, AutoSkillButton, XPSkillButton, DMGSkillButton;
    private float secondsCurrentAdShown;
    /// <summary>
    /// adBannerShowing switches Update between counting toward the next banner and timing the
    /// banner being shown. AdType records which reward that banner offers, and TapAdBanner reads
    /// it.
    /// </summary>
    private bool adBannerShowing;
    private int AdType = AD_TYPE_XP;

    /// <summary>
    /// AdType values, set in Update when a banner opens.
    /// </summary>
    private const int AD_TYPE_XP = 1, AD_TYPE_GEMS = 2, AD_TYPE_SKILLS = 3;

    public static double FreeSmelts;

    #region Side Buttons
    //Achievements
    GameObject LastButton, NextButton;

    /// <summary>
    /// Tier count last seen by CheckSmithingAchievements. A fresh count higher than this triggers
    /// the green flash.
    /// </summary>
    private int AchievementsUnlocked;
    private bool AchievementPending;
    private bool AchievementsActive;
    /// <summary>
    /// One hold timer is shared by all four upgrade buttons. Releasing any of them clears it.
    /// </summary>
    private float HoldButtonSecondsHeld;
    private float HoldButtonSecondsSinceAdd;
    private bool HoldingHammer, HoldingAuto, HoldingForge, HoldingAnvil;

    #endregion

    public static bool StoreOpen = false, SettingsOpen = false;
    private bool ShowingAchievementAnimation;

    #region Achievement Progress Variables
    /// <summary>
    /// 1 plus 0.2 for each met tier, set by CheckSmithingAchievements. SetValues multiplies it into
    /// DPS.
    /// </summary>
    private double AchievementMultiplier = 1;

    #endregion

    // Use this for initialization
    void Start()
    {
        // Start caches UI children by hierarchy path. Later methods use these references without
        // null checks, so renaming a child in the scene makes them throw.
        AdBannerText = transform.Find("UI/AdBanner/Text").transform.GetComponent<TextMeshProUGUI>();
        transform.GetComponent<AscendScript>().CharacterType = 2;

        LastButton = transform.Find("BackButton").gameObject;
        NextButton = transform.Find("NextButton").gameObject;

        XPSkillShine = transform.Find("UI").transform.Find("DoubleXPSkill").transform.Find("ShineImage").transform;
        DMGSkillShine = transform.Find("UI").transform.Find("TripleDamageSkill").transform.Find("ShineImage").transform;
        AutoSkillShine = transform.Find("UI").transform.Find("AutoClickSkill").transform.Find("ShineImage").transform;

        XPSkillButton = transform.Find("UI").transform.Find("DoubleXPSkill").transform;
        DMGSkillButton = transform.Find("UI").transform.Find("TripleDamageSkill").transform;
        AutoSkillButton = transform.Find("UI").transform.Find("AutoClickSkill").transform;

        SmithAnimator = transform.Find("SmithPanel/Smith(Clone)").transform.GetComponent<Animator>();
        ItemAnimator = transform.Find("SmithingItem").transform.GetComponent<Animator>();
        SmithingItemImage = transform.Find("SmithingItem").transform.GetComponent<Image>();
        HammerButton = transform.Find("UI").transform.Find("HammerButton").transform;
        AutoButton = transform.Find("UI").transform.Find("AutoButton").transform;
        ForgeButton = transform.Find("UI").transform.Find("ForgeButton").transform;
        AnvilButton = transform.Find("UI").transform.Find("AnvilButton").transform;

        HammerText = transform.Find("UI").transform.Find("HammerButton").transform.Find("Text").transform.GetComponent<Text>();
        AutoSmithText = transform.Find("UI").transform.Find("AutoButton").transform.Find("Text").transform.GetComponent<Text>();
        ForgeText = transform.Find("UI").transform.Find("ForgeButton").transform.Find("Text").transform.GetComponent<Text>();
        AnvilText = transform.Find("UI").transform.Find("AnvilButton").transform.Find("Text").transform.GetComponent<Text>();

        HammerLvlText = transform.Find("UI").transform.Find("HammerButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();
        AutoLvlText = transform.Find("UI").transform.Find("AutoButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();
        ForgeLvlText = transform.Find("UI").transform.Find("ForgeButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();
        AnvilLvlText = transform.Find("UI").transform.Find("AnvilButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();

        HammerCurrLevelText = transform.Find("UI").transform.Find("HammerButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();
        AutoCurrLevelText = transform.Find("UI").transform.Find("AutoButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();
        AnvilCurrLevelText = transform.Find("UI").transform.Find("AnvilButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();
        ForgeCurrLevelText = transform.Find("UI").transform.Find("ForgeButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();

        ForgeProgressText = transform.Find("Forge").transform.Find("Text").transform.GetComponent<Text>();
        SmithingObjectText = transform.Find("ItemName").transform.GetComponent<Text>();
        SmithingProgresText = transform.Find("ItemProgressText").transform.GetComponent<Text>();
        XPText = transform.Find("UI").transform.Find("XPText").transform.GetComponent<Text>();
        DoubleXPSkillText = transform.Find("UI").transform.Find("DoubleXPSkill").transform.Find("Text").transform.GetComponent<Text>();
        TripleDamageSkillText = transform.Find("UI").transform.Find("TripleDamageSkill").transform.Find("Text").transform.GetComponent<Text>();
        AutoSkillText = transform.Find("UI").transform.Find("AutoClickSkill").transform.Find("Text").transform.GetComponent<Text>();
        AscendButton = transform.Find("UI").transform.Find("AscendButton").transform;

        MetalPanelText = transform.Find("MetalsPanel").transform.Find("Text").transform.GetComponent<Text>();

        // CurrentMetal must be non-null before SetNewEquipment runs, because that method reads
        // CurrentMetal.MetalType and assigns it to the new item.
        CurrentMetal = new Metal(0, false);
        
        // This order matters. SetCharacter sets CharacterIndex and SmithAnimator before SetValues
        // indexes the bonus arrays. SetNewEquipment then creates CurrentItem, which SetValues,
        // CheckSmithingAchievements and StartSmelt all read. CheckSmithingAchievements(true)
        // records the tier count without a flash and applies the multiplier.
        SetCharacter(CharacterIndex);
        SetNewEquipment();
        CheckSmithingAchievements(true);
        SetMetalPanelText();
        SetForgeText();
        SetButtons();

        // Begins the first smelt with a metal chosen for the new item's requirement.
        StartSmelt(CurrentItem.MetalRequired);
    }

    /// <summary>
    /// Static so other code can credit smithing XP. The amount is scaled by SmithingXPMultiplier ×
    /// AdXPMultiplier. Example: 100 with multipliers 2 and 1.5 adds 300 to both XP and
    /// CurrentRunXPSpent. It does not refresh the upgrade shines; callers that need them call
    /// SetButtonColors.
    /// </summary>
    public static void AddXP(double Amount)
    {
        Amount *= GlobalData.SmithingXPMultiplier() * GlobalData.AdXPMultiplier();

        XP += Amount;
        CurrentRunXPSpent += Amount;

        SetXPText();
    }

    private void SetButtons()
    {
        // The Ascend button appears once more than 999 XP has been earned this run, or at any time
        // after the first ascension.
        if (CurrentRunXPSpent > 999 || GlobalData.SmithingAscensions > 0)
        {
            AscendButton.gameObject.SetActive(true);
        }
        else
        {
            AscendButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each shine follows whether XP covers that upgrade's price. Example: with XP 14 and
    /// CostHammer 14 the hammer shine turns on, and after spending down to 0 the next call turns it
    /// off.
    /// </summary>
    private void SetButtonColors()
    {
        if (!HammerUpgradeOn && XP >= CostHammer)
        {
            transform.Find("UI").transform.Find("HammerButton/ShineImage").gameObject.SetActive(true);
            HammerUpgradeOn = true;
        }
        else if (HammerUpgradeOn && XP < CostHammer)
        {
            transform.Find("UI").transform.Find("HammerButton/ShineImage").gameObject.SetActive(false);
            HammerUpgradeOn = false;
        }

        if (!AnvilUpgradeOn && XP >= CostAnvil)
        {
            transform.Find("UI").transform.Find("AnvilButton/ShineImage").gameObject.SetActive(true);
            AnvilUpgradeOn = true;
        }
        else if (AnvilUpgradeOn && XP < CostAnvil)
        {
            transform.Find("UI").transform.Find("AnvilButton/ShineImage").gameObject.SetActive(false);
            AnvilUpgradeOn = false;
        }

        if (!AutoUpgradeOn && XP >= CostAutoSmith)
        {
            transform.Find("UI").transform.Find("AutoButton/ShineImage").gameObject.SetActive(true);
            AutoUpgradeOn = true;
        }
        else if (AutoUpgradeOn && XP < CostAutoSmith)
        {
            transform.Find("UI").transform.Find("AutoButton/ShineImage").gameObject.SetActive(false);
            AutoUpgradeOn = false;
        }

        if (!ForgeUpgradeOn && XP >= CostForge)
        {
            transform.Find("UI").transform.Find("ForgeButton/ShineImage").gameObject.SetActive(true);
            ForgeUpgradeOn = true;
        }
        else if (ForgeUpgradeOn && XP < CostForge)
        {
            transform.Find("UI").transform.Find("ForgeButton/ShineImage").gameObject.SetActive(false);
            ForgeUpgradeOn = false;
        }
    }

    /// <summary>
    /// Static price for one upgrade from a given level, using the same formula as SetValues.
    /// Hammer, forge and anvil cost 5 XP at level 1, 14 at level 2 and 29 at level 3. Auto costs 3
    /// more than those, so 5 at level 0 and 8 at level 1.
    /// </summary>
    public static double UpgradeHammerCost(double fromLevel)
    {
        return 2 + (fromLevel * fromLevel * 3);
    }

    public static double UpgradeAutoCost(double fromLevel)
    {
        return 5 + (fromLevel * fromLevel * 3);
    }

    public static double UpgradeForgeCost(double fromLevel)
    {
        return 2 + (fromLevel * fromLevel * 3);
    }

    public static double UpgradeAnvilCost(double fromLevel)
    {
        return 2 + (fromLevel * fromLevel * 3);
    }

    /// <summary>
    /// Recomputes every derived stat and all four upgrade panels from the levels, the character's
    /// ascension bonuses and AchievementMultiplier, then refreshes the XP text, skill text, shines
    /// and navigation buttons. It reads CurrentItem, so it must not run before SetNewEquipment has
    /// created one.
    /// </summary>
    public void SetValues()
    {
        ValuesInitialized = true;

        // Example: hammer level 4 with no bonus and a multiplier of 1.4 gives DPS 5.6. The
        // double-damage flag makes that 11.2, and character 2 multiplies the result by 2.5 again.
        DPS = (HammerLevel + GlobalData.SmithingAscendBonusHammer[CharacterIndex]) * AchievementMultiplier;
        if(GlobalData.SmithDoubleDamage)
        {
            DPS *= 2;
        }
        if(CharacterIndex == 2)
        {
            DPS *= 2.5;
        }

        // Example: auto 3 and hammer 1 give 1 + 0.2 = 1.2 swings per second. Auto 1 with hammer 10
        // gives 0.1, which is raised to 0.5. Auto 20 with hammer 1 gives 2.9, which is capped at
        // 2. Hammer levels therefore slow automatic swings until the floor is reached.
        SPS = 1 + ((AutoSmithLevel + GlobalData.SmithingAscendBonusAuto[CharacterIndex] - HammerLevel) * .1);
        if ((AutoSmithLevel + GlobalData.SmithingAscendBonusAuto[CharacterIndex]) < 1)
            SPS = 0;
        else if (SPS > 2)
            SPS = 2;
        else if (SPS < .5)
            SPS = .5;

        // Forge level 1 with no bonus gives 0, so no quality bonus can roll in Swing until the
        // forge is upgraded.
        MaxQuality = ForgeLevel - 1 + GlobalData.SmithingAscendBonusForge[CharacterIndex];

        // Level 1 with no bonus gives exactly 1.0, and each level adds 0.15. Character 1
        // multiplies the result by 1.5. Each item's SuccessPenalty is subtracted at roll time, not
        // here.
        SuccessRate = .85 + ((AnvilLevel + GlobalData.SmithingAscendBonusAnvil[CharacterIndex]) * .15);
        if(CharacterIndex == 1)
        {
            SuccessRate *= 1.5;
        }

        CostHammer = 2 + (HammerLevel * HammerLevel * 3);
        CostAutoSmith = 5 + (AutoSmithLevel * AutoSmithLevel * 3);
        CostForge = 2 + (ForgeLevel * ForgeLevel * 3);
        CostAnvil = 2 + (AnvilLevel * AnvilLevel * 3);

        AutoSmithText.text = IdleNumber.StringVersionA(SPS) + "/s";
        // The displayed chance is capped at 100 even when SuccessRate minus the penalty exceeds 1.
        AnvilText.text = "Success: " + Math.Min(100, (SuccessRate - CurrentItem.SuccessPenalty) * 100) + "%";
        ForgeText.text = "Max: +" + IdleNumber.StringVersionA(MaxQuality);
        HammerText.text = IdleNumber.StringVersionA(DPS) + " DMG";

        HammerLvlText.text = IdleNumber.StringVersionA(CostHammer) + " XP";
        AutoLvlText.text = IdleNumber.StringVersionA(CostAutoSmith) + " XP";
        ForgeLvlText.text = IdleNumber.StringVersionA(CostForge) + " XP";
        AnvilLvlText.text = IdleNumber.StringVersionA(CostAnvil) + " XP";

        HammerCurrLevelText.text = (HammerLevel + GlobalData.SmithingAscendBonusHammer[CharacterIndex]).ToString();
        AutoCurrLevelText.text = (AutoSmithLevel + GlobalData.SmithingAscendBonusAuto[CharacterIndex]).ToString();
        ForgeCurrLevelText.text = (ForgeLevel + GlobalData.SmithingAscendBonusForge[CharacterIndex]).ToString();
        AnvilCurrLevelText.text = (AnvilLevel + GlobalData.SmithingAscendBonusAnvil[CharacterIndex]).ToString();

        SetXPText();

        SetSkillText();

        SetButtonColors();

        // Next is hidden from type 37 up, or when the next item's chance would fall under 10%, the
        // same test ClickNextMetal applies. Example: SuccessRate 1.0 and a next penalty of 0.95
        // leave 0.05, so Next is hidden.
        if (CurrentItem.equipmentType >= 37 || SuccessRate - new Equipment(CurrentItem.equipmentType + 1).SuccessPenalty < .10)
        {
            NextButton.SetActive(false);
        }
        else
        {
            NextButton.SetActive(true);
        }
        if (CurrentItem.equipmentType <= 1)
        {
            LastButton.SetActive(false);
        }
        else
        {
            LastButton.SetActive(true);
        }

        // Keeps, for each character, the highest sum reached of all four levels plus their
        // bonuses.
        if (AnvilLevel + HammerLevel + AutoSmithLevel + ForgeLevel + GlobalData.SmithingAscendBonusHammer[CharacterIndex] + GlobalData.SmithingAscendBonusAnvil[CharacterIndex] + GlobalData.SmithingAscendBonusForge[CharacterIndex] + GlobalData.SmithingAscendBonusAuto[CharacterIndex] > GlobalData.HighSmithTotalLevel[CharacterIndex])
        {
            GlobalData.HighSmithTotalLevel[CharacterIndex] = AnvilLevel + HammerLevel + AutoSmithLevel + ForgeLevel + GlobalData.SmithingAscendBonusHammer[CharacterIndex] + GlobalData.SmithingAscendBonusAnvil[CharacterIndex] + GlobalData.SmithingAscendBonusForge[CharacterIndex] + GlobalData.SmithingAscendBonusAuto[CharacterIndex];
        }
    }

    /// <summary>
    /// An unlocked skill panel has three states: active with seconds left, ready when its cooldown
    /// is at or below zero, or counting down. A locked panel shows the price. Unlocking Auto Tap
    /// reveals the Triple Damage button, and unlocking Triple Damage reveals Double XP, so the
    /// skills become reachable in that order.
    /// </summary>
    private void SetSkillText()
    {
        if (AutoSkillUnlocked)
        {
            DMGSkillButton.gameObject.SetActive(true);
            if (AutoSkillActive)
            {
                // The cast truncates the seconds, so 14.7 seconds left shows as 14.
                AutoSkillText.text = "Auto Tap\nActive\n(" + (int)SecondsAutoSkillLeft + "s)";
                AutoSkillShine.gameObject.SetActive(true);
            }
            else if(SecondsAutoSkillCooldown <= 0)
            {
                AutoSkillText.text = "Auto Tap\n(READY!)";
                AutoSkillShine.gameObject.SetActive(true);
            }
            else
            {
                AutoSkillText.text = "Auto Tap\n(" + (int)SecondsAutoSkillCooldown + "s)";
                AutoSkillShine.gameObject.SetActive(false);
            }
        }
        else
        {
            DMGSkillButton.gameObject.SetActive(false);
            AutoSkillText.text = "Auto Tap\n100 XP";

            // Before unlocking, the shine is on only while the price is affordable.
            if(XP >= 100)
            {
                AutoSkillShine.gameObject.SetActive(true);
            }
            else
            {
                AutoSkillShine.gameObject.SetActive(false);
            }
        }

        if (TripleDamageSkillUnlocked)
        {
            XPSkillButton.gameObject.SetActive(true);
            if (TripleDamageActive)
            {
                TripleDamageSkillText.text = "3x DMG\nActive\n(" + (int)SecondsTripleDamageLeft + "s)";
                DMGSkillShine.gameObject.SetActive(true);
            }
            else if (SecondsTripleDamageCooldown <= 0)
            {
                TripleDamageSkillText.text = "3x DMG\n(READY!)";
                DMGSkillShine.gameObject.SetActive(true);
            }
            else
            {
                TripleDamageSkillText.text = "3x DMG\n(" + (int)SecondsTripleDamageCooldown + "s)";
                DMGSkillShine.gameObject.SetActive(false);
            }
        }
        else
        {
            XPSkillButton.gameObject.SetActive(false);
            TripleDamageSkillText.text = "3x DMG Skill\n10k XP";

            // The 10,000 threshold matches the price charged in ClickTripleDamageSkill.
            if (XP >= 10000)
            {
                DMGSkillShine.gameObject.SetActive(true);
            }
            else
            {
                DMGSkillShine.gameObject.SetActive(false);
            }
        }

        if (DoubleXPSkillUnlocked)
        {
            if (DoubleXPActive)
            {
                DoubleXPSkillText.text = "2x XP\nActive\n(" + (int)SecondsDoubleXPLeft + "s)";
                XPSkillShine.gameObject.SetActive(true);
            }
            else if (SecondsDoubleXPCooldown <= 0)
            {
                DoubleXPSkillText.text = "2x XP\n(READY!)";
                XPSkillShine.gameObject.SetActive(true);
            }
            else
            {
                DoubleXPSkillText.text = "2x XP\n(" + (int)SecondsDoubleXPCooldown + "s)";
                XPSkillShine.gameObject.SetActive(false);
            }
        }
        else
        {
            DoubleXPSkillText.text = "Double XP Skill\n1m XP";

            if (XP >= 1000000)
            {
                XPSkillShine.gameObject.SetActive(true);
            }
            else
            {
                XPSkillShine.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// When the skill is unlocked and neither active nor cooling down, it starts for 15 s and
    /// counts one skill use. When it is locked, it is bought for 100 XP if affordable. The purchase
    /// lowers XP only, not CurrentRunXPSpent.
    /// </summary>
    public void ClickAutoTapSkill()
    {
        SoundScript.PlayBloop(2);
        if (AutoSkillUnlocked)
        {
            // A press while the skill is active or cooling down returns before the text refresh
            // and changes nothing.
            if (AutoSkillActive || SecondsAutoSkillCooldown > 0)
            {
                return;
            }

            AddSkillCount();
            AutoSkillActive = true;
            SecondsAutoSkillLeft = 15;
        }
        else if (XP >= 100)
        {
            XP -= 100;
            AutoSkillUnlocked = true;
            SetXPText();
            SetButtonColors();
        }

        SetSkillText();
    }
    /// <summary>
    /// Same flow with a 30 s effect and a 10,000 XP price. Update runs its timer only while
    /// hammering, not while smelting.
    /// </summary>
    public void ClickTripleDamageSkill()
    {
        SoundScript.PlayBloop(2);
        if (TripleDamageSkillUnlocked)
        {
            if (TripleDamageActive || SecondsTripleDamageCooldown > 0)
            {
                return;
            }

            AddSkillCount();
            TripleDamageActive = true;
            SecondsTripleDamageLeft = 30;
        }
        else if (XP >= 10000)
        {
            XP -= 10000;
            TripleDamageSkillUnlocked = true;

            SetXPText();
            SetButtonColors();
        }

        SetSkillText();
    }
    /// <summary>
    /// Same flow with a 60 s effect and a 1,000,000 XP price. While it is active, Swing pays each
    /// finished item's XP twice.
    /// </summary>
    public void ClickDoubleXPSkill()
    {
        SoundScript.PlayBloop(2);
        if (DoubleXPSkillUnlocked)
        {
            if (DoubleXPActive || SecondsDoubleXPCooldown > 0)
            {
                return;
            }

            AddSkillCount();
            DoubleXPActive = true;
            SecondsDoubleXPLeft = 60;
        }
        else if (XP >= 1000000)
        {
            XP -= 1000000;
            DoubleXPSkillUnlocked = true;

            SetXPText();

            SetButtonColors();
        }

        SetSkillText();
    }
    
    /// <summary>
    /// Replaces CurrentItem with a fresh item of CurrentItemType, restarts hammer progress and
    /// leaves the screen in the smelting state with no ingots done. SetSmithingText, SetForgeText,
    /// SetValues and the metal panel are refreshed for the new item.
    /// </summary>
    private void SetNewEquipment()
    {
        secondsSinceItemSet = 0;
        CurrentSmithingProgress = 0;
        CurrentItem = new Equipment(CurrentItemType);
        CurrentItem.metal = CurrentMetal;
        SmithingProgresText.text = "" + 0 + " / " + CurrentItem.TotalSmithingHP();

        // Ingots from a smelt that finished for the old item, left unused because hammering had
        // begun, go back to stock, and the same metal is kept. In every other case a random metal
        // with enough stock is chosen, falling back to Metal(0) when RandomMetal returns null.
        if (!smeltingOre && oreSmelted > 0 && CurrentMetal.MetalType != 0)
        {
            ResourceManager.AddMetal(CurrentMetal.MetalType, oreSmelted);
        }
        else
        {
            CurrentItem.metal = ResourceManager.RandomMetal(CurrentItem.MetalRequired);

            if (CurrentItem.metal == null)
            {
                CurrentItem.metal = new Metal(0, false);
            }
        }

        // This check also covers a kept metal. If its stock cannot cover the new item's
        // requirement, another random metal is picked. Example: returning 3 ingots into a stock of
        // 4 when the new item needs 5 triggers a re-pick.
        if(ResourceManager.GetMetalCount(CurrentItem.metal.MetalType) < CurrentItem.MetalRequired)
        {
            CurrentItem.metal = ResourceManager.RandomMetal(CurrentItem.MetalRequired);

            if (CurrentItem.metal == null)
            {
                CurrentItem.metal = new Metal(0, false);
            }
        }
        CurrentMetal = CurrentItem.metal;

        SmithingItemImage.sprite = CurrentItem.ItemSprite();
        // Family 1001 items are shown untinted here, and the others take the metal's color. When a
        // smelt finishes, Update tints the image with the metal color either way.
        if (CurrentItem.equipmentFamily != 1001)
        {
            SmithingItemImage.color = CurrentItem.metal.Color;
        }
        else
        {
            SmithingItemImage.color = Color.white;
        }

        smeltingOre = true;
        oreSmelted = 0;

        SetSmithingText();
        SetForgeText();
        // SetValues runs after the item changes because the success text and the Next and Back
        // visibility depend on the new item's type and penalty.
        SetValues();

        SetMetalPanelText();
    }


    /// <summary>
    /// Pays CostHammer and adds a level if XP covers it. Otherwise it only shows the current
    /// damage. Update also calls this repeatedly while the button is held.
    /// </summary>
    public void ClickUpgradeHammer()
    {
        SoundScript.PlayBloop(2);
        if (XP >= CostHammer)
        {
            XP -= CostHammer;
            HammerLevel++;
            SetValues();
            GlobalFunctions.ShowFloatingText(HammerButton, "DMG +1", Color.yellow, 2.5f);
        }
        else
        {
            GlobalFunctions.ShowFloatingText(HammerButton, "Damage: " + DPS, Color.yellow, 2.5f);
        }
    }

    /// <summary>
    /// Bound to press and release. Release clears the shared hold time, so repeats begin again only
    /// 0.5 s into the next press.
    /// </summary>
    public void HoldHammer(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0;
        }
        HoldingHammer = down;
    }
    public void HoldAuto(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0;
        }
        HoldingAuto = down;
    }
    public void HoldAnvil(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0;
        }
        HoldingAnvil = down;
    }
    public void HoldForge(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0;
        }
        HoldingForge = down;
    }

    /// <summary>
    /// For characters 0, 1 and 2, it replaces the animated smith under SmithPanel with that
    /// character's prefab and shows the bonus badge for its perk: the anvil badge for 1 and the
    /// hammer badge for 2. Any other index only sets CharacterIndex. Instantiate names the copy
    /// "Smith(Clone)", which is the path the next call finds and destroys.
    /// </summary>
    public void SetCharacter(int cindex)
    {
        CharacterIndex = cindex;
        if (cindex == 0)
        {
            Destroy(transform.Find("SmithPanel/Smith(Clone)").gameObject);
            GameObject smith = Instantiate<GameObject>(Resources.Load<GameObject>("Characters/Smith/Smith"));
            smith.transform.SetParent(transform.Find("SmithPanel").transform, false);
            SmithAnimator = smith.transform.GetComponent<Animator>();

            transform.Find("UI/AnvilButton/BonusText").gameObject.SetActive(false);
            transform.Find("UI/HammerButton/BonusText").gameObject.SetActive(false);
        }
        else if (cindex == 1)
        {
            Destroy(transform.Find("SmithPanel/Smith(Clone)").gameObject);
            GameObject smith = Instantiate<GameObject>(Resources.Load<GameObject>("Characters/Smith2/Smith"));
            smith.transform.SetParent(transform.Find("SmithPanel").transform, false);
            SmithAnimator = smith.transform.GetComponent<Animator>();

            transform.Find("UI/AnvilButton/BonusText").gameObject.SetActive(true);
            transform.Find("UI/HammerButton/BonusText").gameObject.SetActive(false);
        }
        else if (cindex == 2)
        {
            Destroy(transform.Find("SmithPanel/Smith(Clone)").gameObject);
            GameObject smith = Instantiate<GameObject>(Resources.Load<GameObject>("Characters/KnightSmith/Smith"));
            smith.transform.SetParent(transform.Find("SmithPanel").transform, false);
            SmithAnimator = smith.transform.GetComponent<Animator>();

            transform.Find("UI/AnvilButton/BonusText").gameObject.SetActive(false);
            transform.Find("UI/HammerButton/BonusText").gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// Ascending resets per-run levels, skills and XP for the chosen smith but keeps the global
    /// counters. smeltingOre is cleared before SetNewEquipment, so the ingots of a finished smelt,
    /// already taken from stock, are returned to it instead of lost.
    /// </summary>
    public void Ascend(int chosenCharacterIndex)
    {
        SetCharacter(chosenCharacterIndex);
        GlobalData.SmithDoubleDamage = false;
        GlobalData.SmithingAscensions++;
        smeltingOre = false;
        HammerLevel = 1;
        AutoSmithLevel = 0;
        AnvilLevel = 1;
        ForgeLevel = 1;
        AutoSkillUnlocked = false;
        DoubleXPSkillUnlocked = false;
        TripleDamageSkillUnlocked = false;
        SecondsAutoSkillLeft = 0;
        SecondsDoubleXPLeft = 0;
        SecondsTripleDamageLeft = 0;
        AutoSkillActive = false;
        DoubleXPActive = false;
        TripleDamageActive = false;
        XP = 0;
        CurrentRunXPSpent = 0;
        CharacterIndex = chosenCharacterIndex;
        // The item type goes back to 1 before SetNewEquipment builds the first item of the new
        // run.
        CurrentItemType = 1;
        // A smelt still running has taken nothing from stock, so it has nothing to return.
        if (oreSmelted < CurrentItem.MetalRequired)
        {
            CurrentMetal = new Metal(0, false);
        }
        SetNewEquipment();
        SetForgeText();
        SetValues();
        SetXPText();
        SetSkillText();

        // The tier count is recomputed after the ascension counter rises, so the multiplier, and
        // the flash if a tier was reached, update at once.
        CheckSmithingAchievements(false);

        // The counter rises by one per call, so each milestone value is hit exactly once.
        if (GlobalData.SmithingAscensions == 1 || GlobalData.SmithingAscensions == 5 || GlobalData.SmithingAscensions == 25 || GlobalData.SmithingAscensions == 100 || GlobalData.SmithingAscensions == 1000)
        {
            ShowAchievementAnimation();
            GlobalFunctions.ShowAchievementMessage(2, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(GlobalData.SmithingAscensions) + " Smithing Ascensions!");
        }
    }
    /// <summary>
    /// Same flow as ClickUpgradeHammer. SetButtons is also refreshed here.
    /// </summary>
    public void ClickUpgradeForge()
    {
        SoundScript.PlayBloop(2);
        if (XP >= CostForge)
        {
            XP -= CostForge;
            ForgeLevel += 1;
            SetValues();
            SetButtons();
            GlobalFunctions.ShowFloatingText(ForgeButton, "Max Bonus +1", Color.yellow, 2.5f);
        }
        else
        {
            GlobalFunctions.ShowFloatingText(ForgeButton, "Max Bonus: +" + MaxQuality, Color.yellow, 2.5f);
        }
    }
    /// <summary>
    /// The refusal text shows the current SPS. A purchase can leave SPS unchanged once it sits at
    /// the 2 cap.
    /// </summary>
    public void ClickUpgradeAutosmith()
    {
        SoundScript.PlayBloop(2);
        if (XP >= CostAutoSmith)
        {
            XP -= CostAutoSmith;
            AutoSmithLevel++;
            SetValues();
            GlobalFunctions.ShowFloatingText(AutoButton, "+ Auto-Tap Speed", Color.yellow, 2.5f);
        }
        else
        {
            GlobalFunctions.ShowFloatingText(AutoButton, "Swings Per Second: " + SPS, Color.yellow, 2.5f);
        }

    }
    public void ClickUpgradeAnvil()
    {
        SoundScript.PlayBloop(2);
        if (XP >= CostAnvil)
        {
            XP -= CostAnvil;
            AnvilLevel += 1;
            SetValues();
            GlobalFunctions.ShowFloatingText(AnvilButton, "+ Success Rate", Color.yellow, 2.5f);
        }
        else
        {
            // Shows SuccessRate before any item penalty, so it can read above 100%.
            GlobalFunctions.ShowFloatingText(AnvilButton, "Base Success: " + (SuccessRate * 100) + "%", Color.yellow, 2.5f);
        }
    }

    /// <summary>
    /// Moves to the next item type only if its success chance would be at least 10%. Otherwise it
    /// logs and stays on the current item.
    /// </summary>
    public void ClickNextMetal()
    {
        SoundScript.PlayTap(2);
        // The item image is hidden here and shown again only when a smelt finishes in Update.
        SmithingItemImage.gameObject.SetActive(false);
        Equipment next = new Equipment(CurrentItemType + 1);
        if (SuccessRate - next.SuccessPenalty < .10)
        {
            Debug.Log("Upgrade your Anvil First!");
        }
        else
        {
            CurrentItemType += 1;
            SetNewEquipment();
        }
    }
    public void ClickLastMetal()
    {
        SoundScript.PlayTap(2);
        SmithingItemImage.gameObject.SetActive(false);
        if (CurrentItemType <= 1)
        {
            return;
        }
        CurrentItemType -= 1;
        SetNewEquipment();
    }

    /// <summary>
    /// The success shown is SuccessRate minus the item penalty, capped at 100%. Example: 1.15 − 0.3
    /// shows "85%". While smelting, the progress line reads "Smelting Metal..." instead of hit
    /// points.
    /// </summary>
    private void SetSmithingText()
    {
        SmithingObjectText.text = CurrentItem.GetName() + "\n(Success: " + string.Format("{0:0}", Math.Min(1, SuccessRate - CurrentItem.SuccessPenalty) * 100) + "%" + ", " + CurrentItem.MetalRequired + " Metal)";
        if (smeltingOre)
        {
            SmithingProgresText.text = "Smelting Metal...";
        }
        else
        {
            SmithingProgresText.text = "" + IdleNumber.StringVersionA(CurrentSmithingProgress) + " / " + IdleNumber.StringVersionA(CurrentItem.TotalSmithingHP());
        }
    }

    private void SetForgeText()
    {
        double amountNeeded = CurrentItem.MetalRequired;
        if (smeltingOre)
        {
            // Shows the ingot in progress counting from 1, and the timer as a percent of one
            // ingot's time. Example: 2 of 5 done and 1.5 of 3 seconds gives "3 / 5" and "50%".
            ForgeProgressText.text = "Smelting " + CurrentMetal.Name + "...\n" + (oreSmelted + 1) + " / " + amountNeeded + "\n" + (string.Format("{0:0}", 100 * secondsForSmelt / CurrentMetal.secondsPerSmelt)) + "%";
        }
        else
        {
            ForgeProgressText.text = "";
        }
    }
    /// <summary>
    /// Every tap counts toward the tap achievements, even one that only feeds the smelt. While
    /// smelting, a tap adds DPS/10 seconds to the smelt timer, so DPS 5 saves half a second. Taps
    /// are ignored during an ascension.
    /// </summary>
    public void Tap()
    {
        if (AscendScript.SmithAscending)
        {
            return;
        }
        AddClick();

        if (smeltingOre)
        {
            secondsForSmelt += DPS/10;
        }
        else
        {
            Swing();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Tap();
    }

    /// <summary>
    /// Closes the banner. Without ad skip, it asks AdScript to play the ad that matches AdType.
    /// With ad skip, it counts the view and grants the reward at once. The skills reward zeroes the
    /// cooldowns of this screen, MiningScript and CombatScript together.
    /// </summary>
    public void TapAdBanner()
    {
        if (AscendScript.SmithAscending)
        {
            return;
        }
        transform.Find("UI/AdBanner").transform.GetComponent<Animator>().Play("AdAnimatorClose");
        if (GlobalData.SmithAdSkipUnlocked == false)
        {
            if (AdType == AD_TYPE_XP)
            {
                GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("SmithingXP");
            }
            else if (AdType == AD_TYPE_GEMS)
            {
                GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("Gems");
            }
            else if (AdType == AD_TYPE_SKILLS)
            {
                GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("Skills");
            }
        }
        else
        {
            GlobalData.AdsViewed += 1;
            if(AdType == AD_TYPE_GEMS)
            {
                PopupTextScript.ShowVersatileText(2, "+3 trigems rewarded!" + "\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10.0f);
                GlobalData.TriGems += 3;
            }
            else if(AdType == AD_TYPE_XP)
            {
                // AddXP applies the same two multipliers used in the popup text, so the amount
                // shown equals the amount credited.
                double xpReward = (double)(adRewardXP);
                
                PopupTextScript.ShowVersatileText(2, IdleNumber.StringVersionA(xpReward * GlobalData.SmithingXPMultiplier() * GlobalData.AdXPMultiplier()) + " Smithing XP Rewarded!" + "\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10.0f);
                AddXP(xpReward);
            }
            else
            {
                PopupTextScript.ShowVersatileText(2, "All skills are ready!" + "\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10.0f);
                SecondsAutoSkillCooldown = 0;
                SecondsDoubleXPCooldown = 0;
                SecondsTripleDamageCooldown = 0;

                MiningScript.SecondsAutoSkillCooldown = 0;
                MiningScript.SecondsDoubleXPCooldown = 0;
                MiningScript.SecondsTripleDamageCooldown = 0;

                CombatScript.SecondsAutoSkillCooldown = 0;
                CombatScript.SecondsDoubleXPCooldown = 0;
                CombatScript.SecondsTripleDamageCooldown = 0;
            }
        }
    }
    private static void SetXPText()
    {
        XPText.text = "XP: " + IdleNumber.StringVersionA(XP);
    }

    public void ClickSkillsButton()
    {
    }
    /// <summary>
    /// Applies one hit. It may play an animation, adds damage, may raise the item's quality bonus,
    /// and on reaching full hit points rolls for success. Success hands the item to CombatScript
    /// when it is better, pays XP and starts the next smelt. Failure drops progress to half and
    /// clears the bonus.
    /// </summary>
    public void Swing()
    {
        if (AscendScript.SmithAscending)
        {
            return;
        }
        // The swing animation is skipped for the first 0.2 s after the item appears, so the start
        // animation can play, but the damage below still applies. After more than 0.8 s since the
        // last swing it plays the full attack, otherwise the quick one.
        if (secondsSinceItemSet > .2)
        {
            if (secondsSinceAttack > .8)
            {
                SmithAnimator.Play("SmithAttack", -1, 0);
                secondsSinceAttack = 0;
                ItemAnimator.ResetTrigger("SmithingItemHit");
                ItemAnimator.Play("SmithingItemHit", -1, 0);
                SoundScript.PlaySmithSwing(.3f);
            }
            else
            {
                SmithAnimator.Play("SmithQuickAttack", -1, 0);
                secondsSinceAttack = 0;
                ItemAnimator.ResetTrigger("SmithingItemHit");
                ItemAnimator.Play("SmithingItemQuickHit", -1, 0);
                SoundScript.PlaySmithSwing(.05f);
            }
        }

        // Triple Damage adds twice DPS, so DPS 5 hits for 15. The all-time damage record uses this
        // boosted value.
        double dmg = DPS;
        if (TripleDamageActive)
        {
            dmg += DPS * 2;
            CheckAchDPS(dmg);
        }
        else
        {
            CheckAchDPS(dmg);
        }

        CurrentSmithingProgress += dmg;
        if (CurrentSmithingProgress > CurrentItem.TotalSmithingHP())
        {
            CurrentSmithingProgress = CurrentItem.TotalSmithingHP();
        }
        // The chance to roll quality is dmg / (2 × hit points), so 5 damage on a 50-point item
        // gives 5%. The float range is truncated to a whole number from 0 to MaxQuality, and the
        // total is capped. Example: MaxQuality 3, bonus 2 and a roll of 2.6 give 2 + 2 = 4, capped
        // to 3.
        if (CurrentItem.bonus < MaxQuality && UnityEngine.Random.Range(0f, 1f) < (dmg / (CurrentItem.TotalSmithingHP() * 2)))
        {
            CurrentItem.bonus += (int)UnityEngine.Random.Range(0, (float)(MaxQuality + 1));
            if (CurrentItem.bonus > MaxQuality)
            {
                CurrentItem.bonus = MaxQuality;
            }
        }

        SetSmithingText();

        if (CurrentSmithingProgress >= CurrentItem.TotalSmithingHP())
        {
            // A failed roll keeps half the hit points as progress, so the next attempt needs only
            // the other half.
            if (!SmithingSuccess())
            {
                GlobalFunctions.ShowFloatingText(SmithingProgresText.transform, "Smithing Failed!", Color.red, 2.5f);
                CurrentSmithingProgress = CurrentItem.TotalSmithingHP()/2;
                CurrentItem.bonus = 0;
                SetSmithingText();
                return;
            }

            SoundScript.PlayWoosh(2, 1.0f);

            // Families 1000 to 1003 map to CombatScript's Weapon, Armor, Helmet and Shield. A new
            // copy with the same type, bonus and metal type fills the slot only when the slot is
            // empty or holds a lower TotalValue. Other families only pay XP.
            switch (CurrentItem.equipmentFamily)
            {
                case 1000:
                    if (CombatScript.Weapon == null || CombatScript.Weapon.TotalValue() < CurrentItem.TotalValue())
                    {
                        CombatScript.Weapon = new Equipment(CurrentItem.equipmentType);
                        CombatScript.Weapon.bonus = CurrentItem.bonus;
                        CombatScript.Weapon.metal = new Metal(CurrentItem.metal.MetalType, false);
                        CombatScript.NewWeaponPending = true;
                        CombatScript.SetEquipment();
                        CombatScript.ShowEquipmentPop(1);
                    }
                    break;
                case 1001:
                    if (CombatScript.Armor == null || CombatScript.Armor.TotalValue() < CurrentItem.TotalValue())
                    {
                        CombatScript.Armor = new Equipment(CurrentItem.equipmentType);
                        CombatScript.Armor.bonus = CurrentItem.bonus;
                        CombatScript.Armor.metal = new Metal(CurrentItem.metal.MetalType, false);
                        CombatScript.NewArmorPending = true;
                        CombatScript.SetEquipment();
                        CombatScript.ShowEquipmentPop(3);
                    }
                    break;
                case 1002:
                    if (CombatScript.Helmet == null || CombatScript.Helmet.TotalValue() < CurrentItem.TotalValue())
                    {
                        CombatScript.Helmet = new Equipment(CurrentItem.equipmentType);
                        CombatScript.Helmet.bonus = CurrentItem.bonus;
                        CombatScript.Helmet.metal = new Metal(CurrentItem.metal.MetalType, false);
                        CombatScript.NewHelmetPending = true;
                        CombatScript.SetEquipment();
                        CombatScript.ShowEquipmentPop(4);
                    }
                    break;
                case 1003:
                    if (CombatScript.Shield == null || CombatScript.Shield.TotalValue() < CurrentItem.TotalValue())
                    {
                        CombatScript.Shield = new Equipment(CurrentItem.equipmentType);
                        CombatScript.Shield.bonus = CurrentItem.bonus;
                        CombatScript.Shield.metal = new Metal(CurrentItem.metal.MetalType, false);
                        CombatScript.NewShieldPending = true;
                        CombatScript.SetEquipment();
                        CombatScript.ShowEquipmentPop(2);
                    }
                    break;
            }


            // The distinct-type achievement check runs only when AddSmithingCount returns true,
            // and the message appears at 4, 8, 15, 25 and 35 types.
            if (GlobalData.AddSmithingCount(CurrentItem.equipmentType))
            {
                int count = GlobalData.SmithingCountTypes.Count;
                if (count == 4 || count == 8 || count == 15 || count == 25 || count == 35)
                {
                    CheckSmithingAchievements(false);
                    GlobalFunctions.ShowAchievementMessage(2, transform.Find("UI").transform, "Achievement Unlocked!  " + count + " Equipment Types Smithed!");
                }
            }

            // The tutorial moves on to step 5 once item type 1 has been smithed at least twice.
            if (GlobalData.TutorialProgress < 5)
            {
                if (GlobalData.SmithingEquipmentCount(1) >= 2)
                {
                    PopupTextScript.ShowTextOnPortrait("Fine work!  When you craft new equipment, if it's better than what the warrior is using, it'll automatically be transfered!\n\nLet's swipe right again!", 100);
                    GlobalData.TutorialProgress = 5;
                }
            }

            CheckTotalSmithingCount();

            ItemAnimator.SetTrigger("Finish");
            SmithAnimator.SetTrigger("Finish");
            // Double XP pays the item's XP a second time, and each payment goes through AddXP's
            // multipliers. The bonus is then cleared, and StartSmelt picks a metal for another
            // item of the same type.
            AddXP(CurrentItem.SmithingXP());
            if (DoubleXPActive)
            {
                AddXP(CurrentItem.SmithingXP());
            }
            SetButtonColors();
            SetButtons();
            CurrentItem.bonus = 0;
            StartSmelt(CurrentItem.MetalRequired);
        }
    }

    /// <summary>
    /// A chance at or below 0 never succeeds, and one above 1 always does.
    /// </summary>
    private bool SmithingSuccess()
    {
        double successChance = SuccessRate - CurrentItem.SuccessPenalty;
        if (UnityEngine.Random.Range(0f, 1f) < successChance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resets the ingot count and timer and picks a random metal with at least ingotsNeeded in
    /// stock, falling back to Metal(0). Stock is not debited until Update finishes the last ingot.
    /// </summary>
    public void StartSmelt(double ingotsNeeded)
    {
        smeltingOre = true;
        oreSmelted = 0;
        secondsForSmelt = 0;
        
        CurrentMetal = ResourceManager.RandomMetal(ingotsNeeded);

        if(CurrentMetal == null)
        {
            CurrentMetal = new Metal(0, false);
        }

        CurrentItem.metal = CurrentMetal;
        
        SetForgeText();
        SetSmithingText();
    }
    
    /// <summary>
    /// Toggles the store. SetData is called on closing as well as opening.
    /// </summary>
    public void ClickStore()
    {
        SoundScript.PlayTap(2);
        StoreOpen = !StoreOpen;
        transform.Find("UI/Store").gameObject.SetActive(StoreOpen);
        transform.Find("UI/Store").GetComponent<StoreScript>().SetData(2);
    }

    public void ClickSettings()
    {
        SoundScript.PlayTap(2);
        SettingsOpen = !SettingsOpen;
        transform.Find("UI/Settings").gameObject.SetActive(SettingsOpen);
        if (SettingsOpen)
        {
            transform.Find("UI/Settings").GetComponent<SettingsScript>().SetData(2);
        }
    }

    /// <summary>
    /// Opening or closing the panel clears the green flash that ShowAchievementAnimation set.
    /// </summary>
    public void ClickAchievements()
    {
        SoundScript.PlayTap(2);
        ShowingAchievementAnimation = false;
        transform.Find("UI/AchievementsButton").GetComponent<Image>().color = Color.white;
        AchievementsActive = !AchievementsActive;
        transform.Find("UI/AchievementsPrefab").gameObject.SetActive(AchievementsActive);
        SetAchievementPanel();
    }

    /// <summary>
    /// Grants 5 trigems on every call, then claims the highest tier that is met but unclaimed in
    /// one row. The rows are 1 types, 2 taps, 3 ascensions, 4 damage, 5 total count and 6 skill
    /// uses. The else-if chains claim at most one tier per call. The panel is rebuilt afterwards,
    /// so the button hides when nothing is left to claim.
    /// </summary>
    public void TapAchievementRewardButton(int index)
    {
        GlobalData.TriGems += 5;
        GlobalFunctions.ShowAchievementMessage(2, transform.Find("UI").transform, "+5 Trigems Rewarded!");
        switch (index)
        {
            case 3:
                if (GlobalData.SmithingAscensions > 999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Ascension 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Ascension 5");
                }
                else if (GlobalData.SmithingAscensions > 99 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Ascension 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Ascension 4");
                }
                else if (GlobalData.SmithingAscensions > 24 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Ascension 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Ascension 3");
                }
                else if (GlobalData.SmithingAscensions > 4 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Ascension 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Ascension 2");
                }
                else if (GlobalData.SmithingAscensions > 0 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Ascension 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Ascension 1");
                }
                break;
            case 2:
                if (GlobalData.SmithingClicks > 99999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Tap 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Tap 5");
                }
                else if (GlobalData.SmithingClicks > 19999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Tap 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Tap 4");
                }
                else if (GlobalData.SmithingClicks > 4999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Tap 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Tap 3");
                }
                else if (GlobalData.SmithingClicks > 999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Tap 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Tap 2");
                }
                else if (GlobalData.SmithingClicks > 99 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Tap 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Tap 1");
                }
                break;
            case 6:
                if (GlobalData.TimesSmithingSkillsUsed > 49999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Skill 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Skill 5");
                }
                else if (GlobalData.TimesSmithingSkillsUsed > 4999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Skill 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Skill 4");
                }
                else if (GlobalData.TimesSmithingSkillsUsed > 499 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Skill 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Skill 3");
                }
                else if (GlobalData.TimesSmithingSkillsUsed > 74 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Skill 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Skill 2");
                }
                else if (GlobalData.TimesSmithingSkillsUsed > 4 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Skill 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Skill 1");
                }
                break;
            case 1:
                int count = GlobalData.SmithingCountTypes.Count;
                if (count > 34 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Types 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Types 5");
                }
                else if (count > 24 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Types 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Types 4");
                }
                else if (count > 14 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Types 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Types 3");
                }
                else if (count > 7 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Types 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Types 2");
                }
                else if (count > 2 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Types 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Types 1");
                }
                break;
            case 5:
                double totalCount = 0;
                foreach (double smithedCount in GlobalData.SmithingCounts)
                {
                    totalCount += smithedCount;
                }
                if (totalCount > 999999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Count 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Count 5");
                }
                else if (totalCount > 99999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Count 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Count 4");
                }
                else if (totalCount > 9999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Count 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Count 3");
                }
                else if (totalCount > 999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Count 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Count 2");
                }
                else if (totalCount > 99 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing Count 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing Count 1");
                }
                break;
            case 4:
                if (GlobalData.AllTimeHighSmithingDPS > 99999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing DPS 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing DPS 5");
                }
                else if (GlobalData.AllTimeHighSmithingDPS > 9999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing DPS 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing DPS 4");
                }
                else if (GlobalData.AllTimeHighSmithingDPS > 999 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing DPS 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing DPS 3");
                }
                else if (GlobalData.AllTimeHighSmithingDPS > 99 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing DPS 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing DPS 2");
                }
                else if (GlobalData.AllTimeHighSmithingDPS > 9 && !GlobalData.AchievementsUnlockedNames.Contains("Smithing DPS 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Smithing DPS 1");
                }
                break;
        }

        SetAchievementPanel();
    }

    /// <summary>
    /// A met tier lights its star and shows the row's claim button unless that tier's name is
    /// already claimed. An unmet tier writes its goal and progress into the row's label,
    /// overwriting what an earlier call wrote.
    /// </summary>
    private void SetAchievement(bool unlocked, int achievementPrefabNumber, int starNumber, string achievementName, string incompleteText, double progressNum, double neededProgress)
    {
        if (unlocked)
        {
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + achievementPrefabNumber + "/DataObject/Star" + starNumber).transform.GetComponent<Image>().color = Color.white;
            if (!GlobalData.AchievementsUnlockedNames.Contains(achievementName))
            {
                transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + achievementPrefabNumber + "/Image/Button").gameObject.SetActive(true);
            }
        }
        else
        {
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + achievementPrefabNumber + "/DataObject/NameLabel").transform.GetComponent<TextMeshProUGUI>().text = incompleteText;
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + achievementPrefabNumber + "/DataObject/ProgressText").transform.GetComponent<TextMeshProUGUI>().text = IdleNumber.StringVersionA(progressNum) + " / " + IdleNumber.StringVersionA(neededProgress);
        }
    }

    /// <summary>
    /// Every row is first reset to "All unlocked!". Each row then hides its claim button and runs
    /// its tiers from highest to lowest, so the label left standing is the lowest unmet goal.
    /// Example: with 30 ascensions, tiers 5 and 4 write "Ascend 100 Times." last with 30 / 100, and
    /// tiers 3, 2 and 1 are met.
    /// </summary>
    private void SetAchievementPanel()
    {
        for (int i = 1; i <= 6; i++)
        {
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + i + "/DataObject/NameLabel").transform.GetComponent<TextMeshProUGUI>().text = "All unlocked!";
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + i + "/DataObject/ProgressText").transform.GetComponent<TextMeshProUGUI>().text = "";
        }

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement3/Image/Button").gameObject.SetActive(false);
        SetAchievement(GlobalData.SmithingAscensions > 999, 3, 5, "Smithing Ascension 5", "Ascend 1000 Times.", GlobalData.SmithingAscensions, 1000);
        SetAchievement(GlobalData.SmithingAscensions > 99, 3, 4, "Smithing Ascension 4", "Ascend 100 Times.", GlobalData.SmithingAscensions, 100);
        SetAchievement(GlobalData.SmithingAscensions > 24, 3, 3, "Smithing Ascension 3", "Ascend 25 Times.", GlobalData.SmithingAscensions, 25);
        SetAchievement(GlobalData.SmithingAscensions > 4, 3, 2, "Smithing Ascension 2", "Ascend 5 Times.", GlobalData.SmithingAscensions, 5);
        SetAchievement(GlobalData.SmithingAscensions > 0, 3, 1, "Smithing Ascension 1", "Ascend 1 Time.", GlobalData.SmithingAscensions, 1);

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement2/Image/Button").gameObject.SetActive(false);
        SetAchievement(GlobalData.SmithingClicks > 99999, 2, 5, "Smithing Tap 5", "Tap to smith 100k times.", GlobalData.SmithingClicks, 100000);
        SetAchievement(GlobalData.SmithingClicks > 19999, 2, 4, "Smithing Tap 4", "Tap to smith 20k times.", GlobalData.SmithingClicks, 20000);
        SetAchievement(GlobalData.SmithingClicks > 4999, 2, 3, "Smithing Tap 3", "Tap to smith 5k times.", GlobalData.SmithingClicks, 5000);
        SetAchievement(GlobalData.SmithingClicks > 999, 2, 2, "Smithing Tap 2", "Tap to smith 1k times.", GlobalData.SmithingClicks, 1000);
        SetAchievement(GlobalData.SmithingClicks > 99, 2, 1, "Smithing Tap 1", "Tap to smith 100 times.", GlobalData.SmithingClicks, 100);

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement6/Image/Button").gameObject.SetActive(false);
        SetAchievement(GlobalData.TimesSmithingSkillsUsed > 49999, 6, 5, "Smithing Skill 5", "Use Smithing Skills 50k Times.", GlobalData.TimesSmithingSkillsUsed, 50000);
        SetAchievement(GlobalData.TimesSmithingSkillsUsed > 4999, 6, 4, "Smithing Skill 4", "Use Smithing Skills 5k Times.", GlobalData.TimesSmithingSkillsUsed, 5000);
        SetAchievement(GlobalData.TimesSmithingSkillsUsed > 499, 6, 3, "Smithing Skill 3", "Use Smithing Skills 500 Times.", GlobalData.TimesSmithingSkillsUsed, 500);
        SetAchievement(GlobalData.TimesSmithingSkillsUsed > 74, 6, 2, "Smithing Skill 2", "Use Smithing Skills 75 Times.", GlobalData.TimesSmithingSkillsUsed, 75);
        SetAchievement(GlobalData.TimesSmithingSkillsUsed > 4, 6, 1, "Smithing Skill 1", "Use Smithing Skills 5 Times.", GlobalData.TimesSmithingSkillsUsed, 5);

        int count = GlobalData.SmithingCountTypes.Count;
        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement1/Image/Button").gameObject.SetActive(false);
        SetAchievement(count > 34, 1, 5, "Smithing Types 5", "Smith 35 types of equipment.", count, 35);
        SetAchievement(count > 24, 1, 4, "Smithing Types 4", "Smith 25 types of equipment.", count, 25);
        SetAchievement(count > 14, 1, 3, "Smithing Types 3", "Smith 15 types of equipment.", count, 15);
        SetAchievement(count > 7, 1, 2, "Smithing Types 2", "Smith 8 types of equipment.", count, 8);
        SetAchievement(count > 3, 1, 1, "Smithing Types 1", "Smith 4 types of equipment.", count, 4);

        double totalCount = 0;
        foreach (double smithedCount in GlobalData.SmithingCounts)
        {
            totalCount += smithedCount;
        }
        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement5/Image/Button").gameObject.SetActive(false);
        SetAchievement(totalCount > 999999, 5, 5, "Smithing Count 5", "Smith 1m total equipment.", totalCount, 1000000);
        SetAchievement(totalCount > 99999, 5, 4, "Smithing Count 4", "Smith 100k total equipment.", totalCount, 100000);
        SetAchievement(totalCount > 9999, 5, 3, "Smithing Count 3", "Smith 10k total equipment.", totalCount, 10000);
        SetAchievement(totalCount > 999, 5, 2, "Smithing Count 2", "Smith 1k total equipment.", totalCount, 1000);
        SetAchievement(totalCount > 99, 5, 1, "Smithing Count 1", "Smith 100 total equipment.", totalCount, 100);

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement4/Image/Button").gameObject.SetActive(false);
        SetAchievement(GlobalData.AllTimeHighSmithingDPS > 99999, 4, 5, "Smithing DPS 5", "Reach 100k Hammer Damage.", GlobalData.AllTimeHighSmithingDPS, 100000);
        SetAchievement(GlobalData.AllTimeHighSmithingDPS > 9999, 4, 4, "Smithing DPS 4", "Reach 10k Hammer Damage.", GlobalData.AllTimeHighSmithingDPS, 10000);
        SetAchievement(GlobalData.AllTimeHighSmithingDPS > 999, 4, 3, "Smithing DPS 3", "Reach 1k Hammer Damage.", GlobalData.AllTimeHighSmithingDPS, 1000);
        SetAchievement(GlobalData.AllTimeHighSmithingDPS > 99, 4, 2, "Smithing DPS 2", "Reach 100 Hammer Damage.", GlobalData.AllTimeHighSmithingDPS, 100);
        SetAchievement(GlobalData.AllTimeHighSmithingDPS > 9, 4, 1, "Smithing DPS 1", "Reach 10 Hammer Damage.", GlobalData.AllTimeHighSmithingDPS, 10);

        // The tiers are recounted so the footer's count and multiplier match the rows just drawn.
        CheckSmithingAchievements(false);

        transform.Find("UI/AchievementsPrefab/TextBackground/Text").GetComponent<TextMeshProUGUI>().text = "Smithing Achievements: " + AchievementsUnlocked + "/30\nDMG Multiplier: x" + IdleNumber.StringVersionA(AchievementMultiplier);
    }

    /// <summary>
    /// Counts met tiers over six rows of five thresholds, 30 in all. Each counts 0.2 toward the
    /// damage multiplier: 10 met gives ×3. On first load the count is stored without the notice,
    /// so a later check shows it only for a tier met since.
    /// </summary>
    private void CheckSmithingAchievements(bool firstLoad)
    {
        int count = 0;

        if (GlobalData.SmithingAscensions > 0)
            count++;
        if (GlobalData.SmithingAscensions > 4)
            count++;
        if (GlobalData.SmithingAscensions > 24)
            count++;
        if (GlobalData.SmithingAscensions > 99)
            count++;
        if (GlobalData.SmithingAscensions > 999)
            count++;

        if (GlobalData.SmithingClicks > 99)
            count++;
        if (GlobalData.SmithingClicks > 999)
            count++;
        if (GlobalData.SmithingClicks > 4999)
            count++;
        if (GlobalData.SmithingClicks > 19999)
            count++;
        if (GlobalData.SmithingClicks > 99999)
            count++;

        if (GlobalData.TimesSmithingSkillsUsed > 4)
            count++;
        if (GlobalData.TimesSmithingSkillsUsed > 74)
            count++;
        if (GlobalData.TimesSmithingSkillsUsed > 499)
            count++;
        if (GlobalData.TimesSmithingSkillsUsed > 4999)
            count++;
        if (GlobalData.TimesSmithingSkillsUsed > 49999)
            count++;

        int smithingTypes = GlobalData.SmithingCountTypes.Count;
        if (smithingTypes > 3)
            count++;
        if (smithingTypes > 7)
            count++;
        if (smithingTypes > 14)
            count++;
        if (smithingTypes > 24)
            count++;
        if (smithingTypes > 34)
            count++;

        double totalCount = 0;
        foreach (double smithedCount in GlobalData.SmithingCounts)
        {
            totalCount += smithedCount;
        }
        if (totalCount > 99)
            count++;
        if (totalCount > 999)
            count++;
        if (totalCount > 9999)
            count++;
        if (totalCount > 99999)
            count++;
        if (totalCount > 999999)
            count++;

        if (GlobalData.AllTimeHighSmithingDPS > 9)
            count++;
        if (GlobalData.AllTimeHighSmithingDPS > 99)
            count++;
        if (GlobalData.AllTimeHighSmithingDPS > 999)
            count++;
        if (GlobalData.AllTimeHighSmithingDPS > 9999)
            count++;
        if (GlobalData.AllTimeHighSmithingDPS > 99999)
            count++;

        if (firstLoad)
        {
            AchievementsUnlocked = count;
        }
        // Only a rise in the count flashes the button. Recomputing an unchanged count changes
        // nothing visible.
        if (firstLoad == false && AchievementsUnlocked < count)
        {
            AchievementPending = true;
            AchievementsUnlocked = count;
            ShowAchievementAnimation();
        }
        AchievementMultiplier = (count * .2) + 1;
        // SetValues runs here so DPS picks up the new multiplier. This is also why
        // CheckSmithingAchievements needs CurrentItem to exist.
        SetValues();
    }

    /// <summary>
    /// The tap count rises by one, so each threshold value is matched exactly once.
    /// </summary>
    private void AddClick()
    {
        GlobalData.SmithingClicks += 1;
        if (GlobalData.SmithingClicks == 100 || GlobalData.SmithingClicks == 1000 || GlobalData.SmithingClicks == 5000 || GlobalData.SmithingClicks == 20000 || GlobalData.SmithingClicks == 100000)
        {
            CheckSmithingAchievements(false);
            ShowAchievementAnimation();
            GlobalFunctions.ShowAchievementMessage(2, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(GlobalData.SmithingClicks) + " Smithing Taps!");
        }
    }
    /// <summary>
    /// Called when a skill is activated, not when one is bought.
    /// </summary>
    private void AddSkillCount()
    {
        GlobalData.TimesSmithingSkillsUsed += 1;
        if (GlobalData.TimesSmithingSkillsUsed == 5 || GlobalData.TimesSmithingSkillsUsed == 75 || GlobalData.TimesSmithingSkillsUsed == 500 || GlobalData.TimesSmithingSkillsUsed == 5000 || GlobalData.TimesSmithingSkillsUsed == 50000)
        {
            ShowAchievementAnimation();
            CheckSmithingAchievements(false);
            GlobalFunctions.ShowAchievementMessage(2, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(GlobalData.TimesSmithingSkillsUsed) + " Smithing Skills Used!");
        }
    }
    /// <summary>
    /// Keeps the highest single hit ever made. The message appears only when a new record equals
    /// one of the round values exactly. A jump such as 9 to 12 still updates the record, which
    /// counts toward tiers on the next CheckSmithingAchievements call.
    /// </summary>
    private void CheckAchDPS(double dmg)
    {
        if (dmg > GlobalData.AllTimeHighSmithingDPS)
        {
            GlobalData.AllTimeHighSmithingDPS = dmg;
            if (dmg == 10 || dmg == 100 || dmg == 1000 || dmg == 10000 || dmg == 100000)
            {
                ShowAchievementAnimation();
                CheckSmithingAchievements(false);
                GlobalFunctions.ShowAchievementMessage(2, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(dmg) + " Hammer Damage!");
            }
        }
    }
    /// <summary>
    /// Sums the per-type counts after AddSmithingCount has added the new item, and shows a message
    /// when the total equals a milestone exactly.
    /// </summary>
    private void CheckTotalSmithingCount()
    {
        double totalCount = 0;
        foreach (double smithedCount in GlobalData.SmithingCounts)
        {
            totalCount += smithedCount;
        }
        if (totalCount == 100 || totalCount == 1000 || totalCount == 10000 || totalCount == 100000 || totalCount == 1000000)
        {
            CheckSmithingAchievements(false);
            GlobalFunctions.ShowAchievementMessage(2, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(totalCount) + " Total Equipment Smithed!");
        }
    }

    /// <summary>
    /// Called from the map. It selects the equipment type, builds the item, then ClickMap toggles
    /// the map closed when it was open.
    /// </summary>
    public void ClickSmithButton(int equipmentNumber)
    {
        SoundScript.PlayTap(2);
        CurrentItemType = equipmentNumber;
        SetNewEquipment();
        ClickMap();
    }

    /// <summary>
    /// The achievements button stays green until ClickAchievements clears it.
    /// </summary>
    private void ShowAchievementAnimation()
    {
        ShowingAchievementAnimation = true;
        transform.Find("UI/AchievementsButton").GetComponent<Image>().color = Color.green;
    }

    /// <summary>
    /// Toggles the map. Open is called whether the map is being shown or hidden.
    /// </summary>
    public void ClickMap()
    {
        SoundScript.PlayTap(2);
        MapOn = !MapOn;
        transform.Find("UI/Map").gameObject.SetActive(MapOn);
        transform.Find("UI/Map").GetComponent<SmithingMapScript>().Open();
    }

    /// <summary>
    /// Static, so other code can refresh the stock list. The first line is fixed, followed by one
    /// line per metal in ResourceManager's stock. It needs Start to have assigned MetalPanelText.
    /// </summary>
    public static void SetMetalPanelText()
    {
        string str = "Scrap: Inf.";
        foreach(ResourceManager.MetalCount m in ResourceManager.metalCounts)
        {
            str += "\n" + new Metal(m.type, false).Name + ": " + m.count;
        }

        MetalPanelText.text = str;
    }

    /// <summary>
    /// Each frame it handles the ad banner, which pauses during an ascension, then hold-to-repeat
    /// upgrades, then the skill timers, then either automatic swings or smelting depending on
    /// smeltingOre.
    /// </summary>
    void Update()
    {
        if (!AscendScript.SmithAscending)
        {
            //Ads
            if (adBannerShowing == false)
            {
                secondsSinceAdShown += Time.deltaTime;
                if (secondsSinceAdShown >= secondsPerAdCheck)
                {
                    // A banner opens only when an ad can play or ad skip is unlocked. Otherwise
                    // the check repeats on later frames.
                    if(AdScript.AdReady() || GlobalData.SmithAdSkipUnlocked)
                    {
                        if(UnityEngine.Random.Range(0f, 1f) < .33f)
                        {
                            AdType = AD_TYPE_GEMS;
                            AdBannerText.text = "View an Ad. +3 Gems!\n" + IdleNumber.FormatTime(30 - secondsCurrentAdShown) + "s...";
                        }
                        else
                        {
                            bool skillsAdChosen = false;
                            // A skills banner is considered only while some unlocked skill has
                            // more than 60 s of cooldown left. When that holds, about 0.67 × 0.4 ≈
                            // 27% of banners offer skills, and the rest of the non-gem banners
                            // offer XP.
                            if ((AutoSkillUnlocked && SecondsAutoSkillCooldown > 60) || (DoubleXPSkillUnlocked && SecondsDoubleXPCooldown > 60) || (TripleDamageSkillUnlocked && SecondsTripleDamageCooldown > 60))
                            {
                                // 40% of these banners then offer to finish the skill cooldowns.
                                if(UnityEngine.Random.Range(0f, 1f) < .4f)
                                {
                                    AdType = AD_TYPE_SKILLS;
                                    AdBannerText.text = "View an Ad. Complete all skill cooldowns!\n" + IdleNumber.FormatTime(30 - secondsCurrentAdShown) + "s...";
                                    skillsAdChosen = true;
                                }
                            }
                            if (!skillsAdChosen)
                            {
                                AdType = AD_TYPE_XP;
                                // The XP reward is fixed when the banner opens. Later XP changes
                                // do not alter what this banner pays.
                                adRewardXP = Math.Max(100, XP / 2);
                                AdBannerText.text = "View an Ad. +" + IdleNumber.StringVersionA(adRewardXP * GlobalData.SmithingXPMultiplier() * GlobalData.AdXPMultiplier()) + " XP!\n" + IdleNumber.FormatTime(30 - secondsCurrentAdShown) + "s...";
                            }
                        }

                        transform.Find("UI/AdBanner").transform.GetComponent<Animator>().Play("AdAnimator");

                        adBannerShowing = true;
                        secondsCurrentAdShown = 0;
                    }
                }
            }
            else //Showing
            {
                secondsCurrentAdShown += Time.deltaTime;

                if(AdType == AD_TYPE_GEMS)
                {
                    AdBannerText.text = "View an Ad. +3 Gems!";
                }
                else if (AdType == AD_TYPE_XP)
                {
                    AdBannerText.text = "View an Ad. +" + IdleNumber.StringVersionA(adRewardXP * GlobalData.SmithingXPMultiplier() * GlobalData.AdXPMultiplier()) + " XP!";
                }
                else if (AdType == AD_TYPE_SKILLS)
                {
                    AdBannerText.text = "View an Ad.  Complete all skill cooldowns!";
                }
                
                // After 30 s a banner closes on its own, and the wait for the next one restarts
                // from 0.
                if (secondsCurrentAdShown >= 30)
                {
                    transform.Find("UI/AdBanner").transform.GetComponent<Animator>().Play("AdAnimatorClose");
                    adBannerShowing = false;
                    secondsSinceAdShown = 0;
                }
            }
        }

        // A held button repeats its upgrade after 0.5 s, every 0.25 s at first. After 2 s the
        // interval becomes 0.25 / seconds held, so at 4 s it is about 0.06 s. At most one repeat
        // happens per frame.
        if(HoldingHammer || HoldingAuto || HoldingAnvil || HoldingForge)
        {
            HoldButtonSecondsHeld += Time.deltaTime;
            if(HoldButtonSecondsHeld > .5)
            {
                HoldButtonSecondsSinceAdd += Time.deltaTime;
            }
        }
        if(HoldButtonSecondsHeld > .5)
        {
            float holdtime = .25f;
            if (HoldButtonSecondsHeld > 2)
            {
                holdtime /= HoldButtonSecondsHeld;
            }
            if (HoldButtonSecondsSinceAdd >= holdtime)
            {
                // Subtracting rather than zeroing carries leftover time into the next repeat.
                HoldButtonSecondsSinceAdd -= holdtime;
                if (HoldingHammer)
                {
                    ClickUpgradeHammer();
                }
                if (HoldingAuto)
                {
                    ClickUpgradeAutosmith();
                }
                if (HoldingAnvil)
                {
                    ClickUpgradeAnvil();
                }
                if (HoldingForge)
                {
                    ClickUpgradeForge();
                }
            }
        }

        secondsSinceAttack += Time.deltaTime;
        secondsSinceItemSet += Time.deltaTime;

        // Auto Tap's 15 s counts down even while smelting, while Triple Damage and Double XP count
        // down only while hammering. Cooldowns start when an effect ends: 60 s, 180 s and 300 s.
        if(AutoSkillUnlocked || DoubleXPSkillUnlocked || TripleDamageSkillUnlocked)
        {
            //Skills
            if (AutoSkillUnlocked)
            {
                if (AutoSkillActive)
                {
                    SecondsAutoSkillLeft -= Time.deltaTime;
                    if (SecondsAutoSkillLeft <= 0)
                    {
                        AutoSkillActive = false;
                        SecondsAutoSkillCooldown = 60;
                    }
                }
                else
                {
                    SecondsAutoSkillCooldown -= Time.deltaTime;
                }
            }
            if (TripleDamageSkillUnlocked)
            {
                if (TripleDamageActive)
                {
                    if (!smeltingOre)
                    {
                        SecondsTripleDamageLeft -= Time.deltaTime;
                    }
                    if (SecondsTripleDamageLeft <= 0)
                    {
                        TripleDamageActive = false;
                        SecondsTripleDamageCooldown = 180;
                    }
                }
                else
                {
                    SecondsTripleDamageCooldown -= Time.deltaTime;
                }
            }
            if (DoubleXPSkillUnlocked)
            {
                if (DoubleXPActive)
                {
                    if (!smeltingOre)
                    {
                        SecondsDoubleXPLeft -= Time.deltaTime;
                    }
                    if (SecondsDoubleXPLeft <= 0)
                    {
                        DoubleXPActive = false;
                        SecondsDoubleXPCooldown = 300;
                    }

                }
                else
                {
                    SecondsDoubleXPCooldown -= Time.deltaTime;
                }
            }
            SetSkillText();
        }


        if (!smeltingOre)
        {
            // SPS is 0 when the total auto level is below 1; then 1 / SPS is never reached and only
            // Auto Tap's half-second trigger below swings.
            if (SPS > 0 || AutoSkillActive)
            {
                // Auto Tap makes this accumulator run four times as fast. With SPS 1, the
                // half-second branch fires first, so a swing comes about every 0.125 real seconds,
                // limited to one per frame.
                secondsSinceAuto += Time.deltaTime;
                if (AutoSkillActive)
                {
                    secondsSinceAuto += Time.deltaTime*3;
                }
            }
            // Subtracting the interval keeps the remainder, so the average rate holds even when
            // frames are uneven.
            if (secondsSinceAuto >= 1 / SPS)
            {
                secondsSinceAuto -= 1 / SPS;
                Swing();
            }else if(AutoSkillActive && secondsSinceAuto > .5)
            {
                secondsSinceAuto -= .5;
                Swing();
            }

        }
        else
        {
            // Smelting advances with real time, four times as fast under Auto Tap. Each automatic
            // tick adds DPS/50. Example: SPS 2 and DPS 10 add 0.2 twice a second, so 1.4 smelt
            // seconds pass per real second.
            secondsForSmelt += Time.deltaTime;
            if (AutoSkillActive)
            {
                secondsForSmelt += Time.deltaTime * 3;
            }
            if (SPS > 0)
            {
                secondsSinceAuto += Time.deltaTime;
                if (secondsSinceAuto >= 1 / SPS)
                {
                    secondsSinceAuto -= 1 / SPS;
                    secondsForSmelt += DPS / 50;
                }
            }

            // FreeSmelts > 0 finishes one ingot per frame regardless of the timer, and takes no
            // smelting time from it.
            if (secondsForSmelt >= CurrentMetal.secondsPerSmelt || FreeSmelts > 0)
            {
                secondsForSmelt -= FreeSmelts > 0 ? 0 : CurrentMetal.secondsPerSmelt;
                oreSmelted += 1;

                if(FreeSmelts > 0)
                {
                    FreeSmelts -= 1;
                }

                // On the last ingot the full requirement is debited from stock, hammering starts
                // from zero progress, and the item appears with its start animation. Resetting
                // secondsSinceItemSet holds off swing animations for 0.2 s.
                if (oreSmelted >= CurrentItem.MetalRequired)
                {
                    ResourceManager.RemoveMetal(CurrentMetal.MetalType, CurrentItem.MetalRequired);
                    SetMetalPanelText();
                    smeltingOre = false;
                    CurrentSmithingProgress = 0;
                    SmithingItemImage.gameObject.SetActive(true);
                    secondsSinceItemSet = 0;
                    ItemAnimator.ResetTrigger("SmithingItemHit");
                    ItemAnimator.Play("SmithingItemStart", -1, 0);
                    SmithingItemImage.color = CurrentItem.metal.Color;
                    SetSmithingText();
                }
            }
            SetForgeText();
        }
    }
    
}

/*
 * Runs the mining screen of an idle game: taps and auto-swings wear down the current ore, finished
 * ore goes into a cart, and a full cart delivers its ore to ResourceManager and pays XP. XP buys
 * pickaxe, auto-miner and cart levels and unlocks three timed skills. SetValues turns those
 * levels, ascension bonuses and the achievement multiplier into damage, swing rate, cart size and
 * costs, then refreshes the text. Update drives every timer: the ad banner, held upgrade buttons,
 * skill durations and cooldowns, the pause after each ore, auto-swings and the cart trip. Start
 * must look up every UI reference before SetValues or SetNewMetal run, because both write to them
 * straight away.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using UnityEngine.EventSystems;

/// <summary>
/// Most progress fields are static, so they outlive this component and other scripts can read and
/// write them. The per-instance fields hold timers, UI references and cart contents.
/// </summary>
public class MiningScript : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// The three upgrade costs are recomputed in SetValues from the current levels. The initial 10
    /// only lasts until the first SetValues call.
    /// </summary>
    public double CostPickAxe = 10d;
    public double CostAutoMiner = 10d;
    public double CostCart = 10d;
    /// <summary>
    /// XP paid on delivery is the cart's summed ore XP times this factor. SetValues sets it to 0.35
    /// + 0.15 × (cart level + ascend bonus), so level 1 gives 0.5.
    /// </summary>
    private double DeliveryMultiplier = .5d;

    /// <summary>
    /// Ore waiting in the cart, with one entry per metal type and a running count. Delivery and
    /// Ascend both replace it with a new empty list.
    /// </summary>
    private List<ResourceManager.MetalCount> CartMetals = new List<ResourceManager.MetalCount>();

    /// <summary>
    /// Set to true by the first SetValues call and never cleared in this class.
    /// </summary>
    public static bool ValuesInitialized = false;

    /// <summary>
    /// Whether each skill has been bought this run. Ascend clears all three.
    /// </summary>
    public static bool AutoSkillUnlocked = false;
    public static bool TripleDamageSkillUnlocked = false;
    public static bool DoubleXPSkillUnlocked = false;

    /// <summary>
    /// True while a skill's timed effect is running. Update clears each one when its remaining
    /// seconds reach zero.
    /// </summary>
    public bool AutoSkillActive = false;
    public bool TripleDamageActive = false;
    public bool DoubleXPActive = false;

    /// <summary>
    /// Remaining effect time of each skill. Update counts these down only while the cart is not
    /// travelling.
    /// </summary>
    public double SecondsAutoSkillLeft = 0d;
    public double SecondsTripleDamageLeft = 0d;
    public double SecondsDoubleXPLeft = 0d;

    /// <summary>
    /// Cooldowns are static, so TapAdBanner can clear them together with the smithing and combat
    /// ones. Update counts them down whenever the skill is unlocked and not active, so they go
    /// negative; any value at or below zero reads as ready.
    /// </summary>
    public static double SecondsAutoSkillCooldown = 0d;
    public static double SecondsTripleDamageCooldown = 0d;
    public static double SecondsDoubleXPCooldown = 0d;

    /// <summary>
    /// Starts above 0.8 so the first swing plays the full animation rather than the quick one.
    /// </summary>
    private double secondsSinceAttack = 1d;
    /// <summary>
    /// Accumulates auto-swing time. Update spends it in steps of 1/SPS, or 0.5 during the auto
    /// skill.
    /// </summary>
    private double secondsSinceAuto = 0d;

    /// <summary>
    /// Seconds between ad offers. secondsSinceAdShown starts at half this value, so the first offer
    /// can appear 150 seconds in.
    /// </summary>
    private float secondsPerAdCheck = 300f;
    /// <summary>
    /// Seconds the current banner has been on screen. Update closes it at 30.
    /// </summary>
    private float secondsCurrentAdShown = 0f;
    private float secondsSinceAdShown = 150f;
    private bool adBannerShowing = false;

    /// <summary>
    /// Run levels. The pickaxe and cart start at 1 and the auto-miner at 0, which means no
    /// auto-swings until it is bought or an ascension bonus adds to it.
    /// </summary>
    public static double PickAxeLevel = 1d;
    public static double CartLevel = 1d;
    public static double AutoMinerLevel = 0d;
    /// <summary>
    /// Damage per swing, before the ore's defense is taken off. SetValues recomputes it.
    /// </summary>
    public static double DPS = 1d;
    /// <summary>
    /// Auto-swings per second. SetValues clamps it to between 0.5 and 2, or 0 when no auto-miner
    /// level exists.
    /// </summary>
    public static double SPS = 0.5d;
    /// <summary>
    /// Number of ore that fills the cart and sends it off.
    /// </summary>
    public static double CartMax = 10d;

    /// <summary>
    /// Spendable XP. Upgrades and skill unlocks subtract from it directly; earnings come in through
    /// AddXP.
    /// </summary>
    public static double XP = 0;

    /// <summary>
    /// 1 + 0.2 per achievement tier reached. It is set in CheckMiningAchievements and multiplies
    /// DPS in SetValues.
    /// </summary>
    private double AchievementMultiplier = 1d;

    private TextMeshProUGUI AdBannerText;
    private const int ADTYPEXP = 1;
    private const int ADTYPEGEMS = 2;
    private const int ADTYPESKILLS = 3;
    /// <summary>
    /// Selects which reward TapAdBanner grants, and which text Update shows on the banner.
    /// </summary>
    private int AdType = ADTYPEXP;

    private static Text XPText;

    private Transform PickAxeButton;
    private Transform AutoButton;
    private Transform CartButton;

    /// <summary>
    /// Damage dealt to the current ore. Swing caps it at the ore's MiningHP, and SetNewMetal resets
    /// it to 0.
    /// </summary>
    public static double CurrentMiningProgress = 0;
    /// <summary>
    /// Accumulates every amount passed to AddXP during this run. The ascend button appears once it
    /// passes 999, and Ascend resets it.
    /// </summary>
    public static double CurrentRunXPSpent = 0;

    private GameObject LastButton;
    private GameObject NextButton;

    /// <summary>
    /// Index of the metal being mined. It runs from 1 up to 17, the last value that ClickNextMetal
    /// and NextMetalPossible allow.
    /// </summary>
    public static int CurrentMetalType = 1;

    public static bool MapOn = false;
    private GameObject MapButton;

    /// <summary>
    /// Base XP for an XP ad, chosen when the banner appears as the larger of 100 and half of
    /// current XP.
    /// </summary>
    public static double adRewardXP = 1d;

    private TextMeshProUGUI MiningObjectText;
    private Text MiningProgressText;
    private Text CartProgressText;

    private Text PlayTimeText;

    private Transform MiningObject;
    private Image miningObjectImage;

    private Image OreProgress1;
    private Image OreProgress2;
    private Image OreProgress3;

    private Metal CurrentMetal;
    /// <summary>
    /// While true the cart is away for a 10-second trip. Taps are refused, auto-swings and skill
    /// effect timers pause, and the ore delay does not advance.
    /// </summary>
    private bool cartTraveling = false;

    /// <summary>
    /// Set once the 5-second mark of a trip has delivered the cart's ore, so delivery happens only
    /// once per trip.
    /// </summary>
    private bool oreSent = false;
    private double secondsForCart;
    /// <summary>
    /// The two delay timers run one after the other once an ore is finished: 0.5 s before the next
    /// ore appears, then 0.5 s before tapping resumes.
    /// </summary>
    private double secondsMetalDelayed;
    private double secondsMetalDelayed2;
    private bool metalDelayed = false;
    private bool metalDelayed2 = false;

    /// <summary>
    /// Number of ore in the cart. It is compared with CartMax to send the cart off.
    /// </summary>
    private double CartMetalCount;

    /// <summary>
    /// Remember whether each upgrade button's shine is on, so SetButtonColors toggles the shine
    /// only when affordability changes.
    /// </summary>
    private bool PickAxeUpgradeOn = false;
    private bool CartUpgradeOn = false;
    private bool AutoUpgradeOn = false;

    /// <summary>
    /// Achievement tiers counted at the last check. A higher new count flashes the achievements
    /// button.
    /// </summary>
    private int AchievementsUnlocked = 0;

    private Animator MinerAnimator;
    private Animator OreAnimator;
    private Animator CartAnimator;

    private bool AchievementPending;

    /// <summary>
    /// Whether the achievements panel is open. ClickAchievements toggles it.
    /// </summary>
    private bool AchievementsActive = false;

    /// <summary>
    /// Shared by all three hold-to-upgrade buttons. Releasing any of them resets the held time.
    /// </summary>
    private float HoldButtonSecondsHeld = 0f;
    private float HoldButtonSecondsSinceAdd = 0f;

    private bool HoldingPickaxe = false;
    private bool HoldingAuto = false;
    private bool HoldingCart = false;

    public static bool StoreOpen = false;
    public static bool SettingsOpen = false;

    private bool ShowingAchievementAnimation = false;

    /// <summary>
    /// Selects the character and indexes the per-character ascension bonus arrays. Index 1 doubles
    /// cart capacity and delivery, and index 2 doubles damage.
    /// </summary>
    public static int CharacterIndex = 0;

    private GameObject AscendButton;

    private TextMeshProUGUI PickAxeLvlText;
    private TextMeshProUGUI AutoLvlText;
    private TextMeshProUGUI CartLvlText;

    private TextMeshProUGUI PickAxeNextLvlText;
    private TextMeshProUGUI AutoNextLvlText;
    private TextMeshProUGUI CartNextLvlText;

    private TextMeshProUGUI PickAxeText;
    private TextMeshProUGUI AutoMinerText;
    private TextMeshProUGUI CartLevelText;
    private TextMeshProUGUI AutoSkillText;

    private Text TripleDamageSkillText;
    private Text DoubleXPSkillText;

    private Transform AutoSkillShine;
    private Transform XPSkillShine;
    private Transform DMGSkillShine;

    private Transform AutoSkillButton;
    private Transform XPSkillButton;
    private Transform DMGSkillButton;

    /// <summary>
    /// The explosion prefab is loaded once on first use and then shared by all instances.
    /// </summary>
    private static GameObject ExplosionObject;

    /// <summary>
    /// The cost for the next level is 2 + 3 × level². For example, level 3 costs 2 + 27 = 29 XP.
    /// SetValues repeats this formula inline.
    /// </summary>
    public static double UpgradePickaxeCost(double fromLevel)
    {
        return 2d + fromLevel * fromLevel * 3d;
    }

    /// <summary>
    /// Same curve as the pickaxe with a base of 5. Level 0 costs 5 and level 2 costs 17.
    /// </summary>
    public static double UpgradeAutoCost(double fromLevel)
    {
        return 5d + fromLevel * fromLevel * 3d;
    }

    public static double UpgradeCartCost(double fromLevel)
    {
        return 2d + fromLevel * fromLevel * 3d;
    }
    /// <summary>
    /// Every XP gain goes through here. The amount is scaled by both global multipliers before it
    /// is added to XP and to the run total, and the label is refreshed.
    /// </summary>
    public static void AddXP(double Amount)
    {
        Amount *= GlobalData.MiningXPMultiplier() * GlobalData.AdXPMultiplier();
        XP += Amount;
        // The scaled amount also counts toward the run total, which gates the ascend button. Skill
        // and upgrade purchases subtract from XP without touching this total.
        CurrentRunXPSpent += Amount;
        SetXPText();
    }

    /// <summary>
    /// Called when the ad banner is tapped. The banner closes, and then either a real ad is
    /// requested for the current AdType or, when ad skipping is unlocked, the reward is granted at
    /// once.
    /// </summary>
    public void TapAdBanner()
    {
        // Ignored during an ascension, like taps and swings.
        if (AscendScript.MinerAscending) { return; }

        Transform ad = transform.Find("UI/AdBanner");
        ad.GetComponent<Animator>().Play("AdAnimatorClose");

        // Without the skip, the reward is left to AdScript and only the ad key is passed on.
        if (!GlobalData.MiningAdSkipUnlocked)
        {
            if (AdType == ADTYPEXP)
            {
                GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("MiningXP");
            } else if (AdType == ADTYPEGEMS)
            {
                GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("Gems");
            } else if (AdType == ADTYPESKILLS)
            {
                GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("Skills");
            }
        } else
        {
            // The skip path still counts as an ad viewed.
            GlobalData.AdsViewed++;

            if (AdType == ADTYPEGEMS)
            {
                PopupTextScript.ShowVersatileText(1, $"+3 trigems rewarded!\n\nGlobal Reward XP Multiplier: x{IdleNumber.StringVersionA(GlobalData.AdXPMultiplier())}", 10f);
                GlobalData.TriGems += 3;
            }
            else if (AdType == ADTYPEXP)
            {
                // The popup shows the amount after both multipliers, matching what AddXP will add.
                // For example, a base of 250 with multipliers of 2 and 1.5 shows 750.
                double c = adRewardXP;
                PopupTextScript.ShowVersatileText(1, $"{IdleNumber.StringVersionA(c * GlobalData.MiningXPMultiplier() * GlobalData.AdXPMultiplier())} Mining XP Rewarded!\n\nGlobal Reward XP Multiplier: x{IdleNumber.StringVersionA(GlobalData.AdXPMultiplier())}", 10f);
                AddXP(c);
            } else
            {
                // The skills reward clears all nine cooldowns across mining, smithing and combat.
                // Active skills keep their remaining time.
                PopupTextScript.ShowVersatileText(1, $"All skills are ready!\n\nGlobal Reward XP Multiplier: x{IdleNumber.StringVersionA(GlobalData.AdXPMultiplier())}", 10f);
                // MINING
                SecondsAutoSkillCooldown = 0d;
                SecondsDoubleXPCooldown = 0d;
                SecondsTripleDamageCooldown = 0d;
                // SMITHING
                SmithingScript.SecondsAutoSkillCooldown = 0d;
                SmithingScript.SecondsDoubleXPCooldown = 0d;
                SmithingScript.SecondsTripleDamageCooldown = 0d;
                // COMBAT
                CombatScript.SecondsAutoSkillCooldown = 0d;
                CombatScript.SecondsDoubleXPCooldown = 0d;
                CombatScript.SecondsTripleDamageCooldown = 0d;
            }
        }
    }

    /// <summary>
    /// Recomputes every stat derived from levels and bonuses, then refreshes the labels and
    /// buttons. It reads all cached UI references and CurrentMetal, so it must not run before Start
    /// has set them and SetNewMetal has run.
    /// </summary>
    public void SetValues()
    {
        ValuesInitialized = true;
        // Damage = (pickaxe level + ascend bonus) × achievement multiplier, doubled by
        // MiningDoubleDamage and doubled again for character 2. For example, level 4, bonus 1 and
        // multiplier 1.4 give 7, or 28 with both doublings.
        DPS = ((double)PickAxeLevel + GlobalData.MiningAscendBonusPickaxe[CharacterIndex]) * AchievementMultiplier;
        if (GlobalData.MiningDoubleDamage) { DPS *= 2d; }
        if (CharacterIndex == 2) { DPS *= 2d; }
        // Each auto level above the pickaxe level adds 0.1 swings per second, and each level below
        // takes 0.1 away. For example, auto 5, bonus 0 and pickaxe 1 give 1 + 0.4 = 1.4.
        SPS = 1d + (AutoMinerLevel + GlobalData.MiningAscendBonusAuto[CharacterIndex] - PickAxeLevel) * .1d;
        // With no auto level at all, auto-swinging is off. Otherwise the rate is held between 0.5
        // and 2.
        if (AutoMinerLevel + GlobalData.MiningAscendBonusAuto[CharacterIndex] < 1d)
        {
            SPS = 0d;
        }
        else if (SPS > 2d)
        {
            SPS = 2d;
        }
        else if (SPS < .5d)
        {
            SPS = .5d;
        }

        // Each cart level adds 3 slots to a base of 7, so level 1 holds 10. Character 1 doubles
        // this to 20.
        CartMax = 7d + ((CartLevel + GlobalData.MiningAscendBonusCart[CharacterIndex]) * 3d);
        if (CharacterIndex == 1) { CartMax *= 2d; }
        DeliveryMultiplier = .35d + (.15d * (CartLevel + GlobalData.MiningAscendBonusCart[CharacterIndex]));
        if (CharacterIndex == 1) { DeliveryMultiplier *= 2d; }

        // The same formulas as the static Upgrade*Cost methods, applied to the base levels without
        // ascension bonuses.
        CostPickAxe = 2d + PickAxeLevel * PickAxeLevel * 3d;
        CostCart = 2d + CartLevel * CartLevel * 3d;
        CostAutoMiner = 5d + AutoMinerLevel * AutoMinerLevel * 3d;

        AutoMinerText.text = IdleNumber.StringVersionA(SPS) + "/sec";
        CartLevelText.text = "Delivery XP: x" + IdleNumber.StringVersionA(DeliveryMultiplier);
        PickAxeText.text = IdleNumber.StringVersionA(DPS) + " DMG";

        PickAxeNextLvlText.text = IdleNumber.StringVersionA(CostPickAxe) + "xp";
        AutoNextLvlText.text = IdleNumber.StringVersionA(CostAutoMiner) + "xp";
        CartNextLvlText.text = IdleNumber.StringVersionA(CostCart) + "xp";

        // The level labels show base level plus ascension bonus, unlike the costs.
        PickAxeLvlText.text = (PickAxeLevel + GlobalData.MiningAscendBonusPickaxe[CharacterIndex]).ToString();
        CartLvlText.text = (CartLevel + GlobalData.MiningAscendBonusCart[CharacterIndex]).ToString();
        AutoLvlText.text = (AutoMinerLevel + GlobalData.MiningAscendBonusAuto[CharacterIndex]).ToString();

        // Passing false lets the "new metal available" popup fire if the upgrade has just made the
        // next metal reachable.
        SetOrebuttons(false);
        SetXPText();
        SetSkillText();
        SetButtonColors();
        // Keeps the highest total of all six level values reached by this character.
        if (PickAxeLevel + CartLevel + AutoMinerLevel + GlobalData.MiningAscendBonusCart[CharacterIndex] + GlobalData.MiningAscendBonusPickaxe[CharacterIndex] + GlobalData.MiningAscendBonusAuto[CharacterIndex] > GlobalData.HighMinerTotalLevel[CharacterIndex])
        {
            GlobalData.HighMinerTotalLevel[CharacterIndex] = PickAxeLevel + CartLevel + AutoMinerLevel + GlobalData.MiningAscendBonusCart[CharacterIndex] + GlobalData.MiningAscendBonusPickaxe[CharacterIndex] + GlobalData.MiningAscendBonusAuto[CharacterIndex];
        }
    }

    /// <summary>
    /// Shows the back button above metal 1 and the next button when the next metal is reachable.
    /// When clickedBack is true, the popup, sound and "new" badge are suppressed even if the next
    /// button appears.
    /// </summary>
    private void SetOrebuttons(bool clickedBack)
    {
        if (CurrentMetal.MetalType <= 1)
        {
            LastButton.SetActive(false);
        }
        else
        {
            LastButton.SetActive(true);
        }
        // The popup and sound fire only when the next button switches from hidden to shown, so
        // they do not repeat on every refresh.
        if (CurrentMetalType != 17 && NextMetalPossible())
        {
            if (!NextButton.activeSelf && !clickedBack)
            {
                NextButton.transform.Find("NewImage").gameObject.SetActive(true);
                PopupTextScript.ShowVersatileText(1, "New Mining Metal Available!", 3f);
                SoundScript.PlayAchievement(1, 0f);
            }
            NextButton.SetActive(true);
        }
        else
        {
            NextButton.SetActive(false);
        }
    }

    /// <summary>
    /// The ascend button appears once the run total passes 999 or after any earlier ascension. The
    /// map button appears once DPS reaches 3.
    /// </summary>
    private void SetButtons()
    {
        if (CurrentRunXPSpent > 999d || GlobalData.MiningAscensions > 0d)
        {
            AscendButton.gameObject.SetActive(true);
        } else
        {
            AscendButton.gameObject.SetActive(false);
        }

        if (DPS < 3d)
        {
            MapButton.SetActive(false);
        } else
        {
            MapButton.SetActive(true);
        }
    }

    /// <summary>
    /// Lights an upgrade button's shine when its cost is affordable and turns it off when it is
    /// not. The three flags make each Find and SetActive happen only on a change.
    /// </summary>
    private void SetButtonColors()
    {
        if (!PickAxeUpgradeOn && XP >= CostPickAxe)
        {
            transform.Find("UI").transform.Find("PickaxeButton/ShineImage").gameObject.SetActive(true);
            PickAxeUpgradeOn = true;
        } else if (PickAxeUpgradeOn && XP < CostPickAxe)
        {
            transform.Find("UI").transform.Find("PickaxeButton/ShineImage").gameObject.SetActive(false);
            PickAxeUpgradeOn = false;
        }
        if (!CartUpgradeOn && XP >= CostCart)
        {
            transform.Find("UI").transform.Find("CartButton/ShineImage").gameObject.SetActive(true);
            CartUpgradeOn = true;
        }
        else if (CartUpgradeOn && XP < CostCart)
        {
            transform.Find("UI").transform.Find("CartButton/ShineImage").gameObject.SetActive(false);
            CartUpgradeOn = false;
        }
        if (!AutoUpgradeOn && XP >= CostAutoMiner)
        {
            transform.Find("UI").transform.Find("AutoButton/ShineImage").gameObject.SetActive(true);
            AutoUpgradeOn = true;
        }
        else if (AutoUpgradeOn && XP < CostAutoMiner)
        {
            transform.Find("UI").transform.Find("AutoButton/ShineImage").gameObject.SetActive(false);
            AutoUpgradeOn = false;
        }
    }

    /// <summary>
    /// Refreshes the three skill labels and shines. An unlocked skill shows its remaining active
    /// time, READY!, or its remaining cooldown in whole seconds. A locked skill shows its unlock
    /// price, with the shine lit when XP covers it.
    /// </summary>
    private void SetSkillText()
    {
        if (AutoSkillUnlocked)
        {
            DMGSkillButton.gameObject.SetActive(true);
            if (AutoSkillActive)
            {
                // Casting to int truncates, so 14.7 seconds left shows as (14s).
                AutoSkillText.text = $"({(int)SecondsAutoSkillLeft}s)";
                AutoSkillShine.gameObject.SetActive(true);
            } else if (SecondsAutoSkillCooldown <= 0d)
            {
                AutoSkillText.text = $"READY!";
                AutoSkillShine.gameObject.SetActive(true);
            } else
            {
                AutoSkillText.text = $"({(int)SecondsAutoSkillCooldown}s)";
                AutoSkillShine.gameObject.SetActive(false);
            }
        } else
        {
            DMGSkillButton.gameObject.SetActive(false);
            AutoSkillText.text = $"Unlock\n100 XP";
            // While a skill is locked, its shine is on while it is affordable.
            if (XP >= 100d)
            {
                AutoSkillShine.gameObject.SetActive(true);
            }
            else
            {
                AutoSkillShine.gameObject.SetActive(false);
            }
        }
        // Shows time left while active, READY! when the cooldown is at or below zero, or the
        // remaining cooldown otherwise.
        if (TripleDamageSkillUnlocked)
        {
            XPSkillButton.gameObject.SetActive(true);
            if (TripleDamageActive)
            {
                TripleDamageSkillText.text = $"3x DMG\nActive\n({(int)SecondsTripleDamageLeft}s)";
                DMGSkillShine.gameObject.SetActive(true);
            }
            else if (SecondsTripleDamageCooldown <= 0d)
            {
                TripleDamageSkillText.text = $"3x DMG\n(READY!)";
                DMGSkillShine.gameObject.SetActive(true);
            }
            else
            {
                TripleDamageSkillText.text = $"3x DMG\n({(int)SecondsTripleDamageCooldown}s)";
                DMGSkillShine.gameObject.SetActive(false);
            }
        } else
        {
            XPSkillButton.gameObject.SetActive(false);
            TripleDamageSkillText.text = $"3x DMG Skill\n10k XP";
            if (XP >= 10000d)
            {
                DMGSkillShine.gameObject.SetActive(true);
            }
            else
            {
                DMGSkillShine.gameObject.SetActive(false);
            }
        }
        // The unlock price of 1,000,000 XP is the same one ClickDoubleXPSkill checks.
        if (DoubleXPSkillUnlocked)
        {
            if (DoubleXPActive)
            {
                DoubleXPSkillText.text = $"2x XP\nActive\n({(int)SecondsDoubleXPLeft}s)";
                XPSkillShine.gameObject.SetActive(true);
            }
            else if (SecondsDoubleXPCooldown <= 0d)
            {
                DoubleXPSkillText.text = $"2x XP\n(READY!)";
                XPSkillShine.gameObject.SetActive(true);
            }
            else
            {
                DoubleXPSkillText.text = $"2x XP\n({(int)SecondsDoubleXPCooldown}s)";
                XPSkillShine.gameObject.SetActive(false);
            }
        } else
        {
            DoubleXPSkillText.text = $"Double XP Skill\n1m XP";
            if (XP >= 1000000d)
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
    /// When unlocked, this starts the 15-second auto skill if it is neither active nor cooling
    /// down. When locked, it buys the skill for 100 XP. The bloop plays even when the click does
    /// nothing.
    /// </summary>
    public void ClickAutoTapSkill()
    {
        SoundScript.PlayBloop(1);
        if (AutoSkillUnlocked)
        {
            // This early return skips the SetSkillText call at the end, which is harmless because
            // Update refreshes the skill text every frame once any skill is unlocked.
            if (AutoSkillActive || SecondsAutoSkillCooldown > 0d)
            {
                return;
            } else
            {
                AutoSkillActive = true;
                SecondsAutoSkillLeft = 15d;
                MinerAnimator.Play("Dynamite", -1, 0);
                // Each activation counts toward the skill-use achievements. Buying a skill does
                // not.
                AddSkillCount();
            }
        } else if (XP >= 100d)
        {
            // The unlock price is taken straight from XP and does not pass through AddXP, so the
            // run total is unchanged.
            XP -= 100d;
            AutoSkillUnlocked = true;
            SetXPText();
            SetButtonColors();
        }
        SetSkillText();
    }

    /// <summary>
    /// Same flow as the auto skill: a 30-second triple-damage effect, or an unlock price of 10,000
    /// XP.
    /// </summary>
    public void ClickTripleDamageSkill()
    {
        SoundScript.PlayBloop(1);
        if (TripleDamageSkillUnlocked)
        {
            if (TripleDamageActive || SecondsTripleDamageCooldown > 0d)
            {
                return;
            }
            else
            {
                TripleDamageActive = true;
                SecondsTripleDamageLeft = 30d;
                AddSkillCount();
            }
        }
        else if (XP >= 10000d)
        {
            XP -= 10000d;
            TripleDamageSkillUnlocked = true;
            SetXPText();
            SetButtonColors();
        }
        SetSkillText();
    }

    /// <summary>
    /// Same flow again: a 60-second double-XP effect, or an unlock price of 1,000,000 XP.
    /// </summary>
    public void ClickDoubleXPSkill()
    {
        SoundScript.PlayBloop(1);
        if (DoubleXPSkillUnlocked)
        {
            if (DoubleXPActive || SecondsDoubleXPCooldown > 0d)
            {
                return;
            }
            else
            {
                DoubleXPActive = true;
                SecondsDoubleXPLeft = 60d;
                AddSkillCount();
            }
        }
        else if (XP >= 1000000d)
        {
            XP -= 1000000d;
            DoubleXPSkillUnlocked = true;
            SetXPText();
            SetButtonColors();
        }
        SetSkillText();
    }

    /// <summary>
    /// The next metal is reachable only when its defense is strictly below current DPS. With DPS 5,
    /// a next metal of defense 5 stays locked. Metal 17 never has a next one.
    /// </summary>
    private bool NextMetalPossible()
    {
        if (CurrentMetalType >= 17) { return false; }
        // A temporary Metal is built only to read its defense.
        Metal testMetal = new Metal(CurrentMetalType + 1, false);
        if (testMetal.MiningDefense >= DPS)
        {
            return false;
        } else
        {
            return true;
        }
    }

    /// <summary>
    /// Updates one tier of one achievement row. A reached tier turns its star white and shows the
    /// claim button if its name has not been claimed. A tier not reached overwrites the row's label
    /// and progress text.
    /// </summary>
    private void SetAchievement(bool unlocked, int achievementPrefabNumber, int starNumber, string achievementName, string incompleteText, double progressNum, double neededProgress)
    {
        if (unlocked)
        {
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + achievementPrefabNumber + "/DataObject/Star" + starNumber).transform.GetComponent<Image>().color = Color.white;
            // Any one unclaimed reached tier is enough to show the button. The caller hides the
            // button first, so it stays hidden only when every reached tier is claimed.
            if (!GlobalData.AchievementsUnlockedNames.Contains(achievementName))
            {
                transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + achievementPrefabNumber + "/Image/Button").gameObject.SetActive(true);
            }
        } else
        {
            // Callers go from tier 5 down to tier 1, so the last unreached tier written is the
            // lowest one. For example, with 30 taps the row ends up showing "Tap to mine 100
            // times." and "30 / 100".
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + achievementPrefabNumber + "/DataObject/NameLabel").transform.GetComponent<TextMeshProUGUI>().text = incompleteText;
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + achievementPrefabNumber + "/DataObject/ProgressText").transform.GetComponent<TextMeshProUGUI>().text =
                $"{IdleNumber.StringVersionA(progressNum)} / {IdleNumber.StringVersionA(neededProgress)}";
        }
    }

    /// <summary>
    /// Rebuilds the six achievement rows, five tiers each, from the global counters. It then
    /// recounts tiers, which also updates the damage multiplier through SetValues, and writes the
    /// summary line.
    /// </summary>
    private void SetAchievementPanel()
    {
        // Each label starts as "All unlocked!". The value survives only in rows where no tier call
        // overwrites it, which means rows with all five tiers reached.
        for (int i = 1; i < 7; i++)
        {
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + i + "/DataObject/NameLabel").transform.GetComponent<TextMeshProUGUI>().text = "All unlocked!";
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + i + "/DataObject/ProgressText").transform.GetComponent<TextMeshProUGUI>().text =
                string.Empty;
        }

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement3/Image/Button").gameObject.SetActive(false);

        // For whole-number counters, "> 999" means at least 1000. The same off-by-one form is used
        // for every threshold below.
        SetAchievement(GlobalData.MiningAscensions > 999d,      3, 5, "Mining Ascension 5", "Ascend 1000 Times.", GlobalData.MiningAscensions, 1000d);
        SetAchievement(GlobalData.MiningAscensions > 99d,       3, 4, "Mining Ascension 4", "Ascend 100 Times.", GlobalData.MiningAscensions, 100d);
        SetAchievement(GlobalData.MiningAscensions > 24d,       3, 3, "Mining Ascension 3", "Ascend 25 Times.", GlobalData.MiningAscensions, 25d);
        SetAchievement(GlobalData.MiningAscensions > 4d,        3, 2, "Mining Ascension 2", "Ascend 5 Times.", GlobalData.MiningAscensions, 5d);
        SetAchievement(GlobalData.MiningAscensions > 0d,        3, 1, "Mining Ascension 1", "Ascend 1 Time.", GlobalData.MiningAscensions, 1d);

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement2/Image/Button").gameObject.SetActive(false);

        SetAchievement(GlobalData.MiningClicks > 99999d,        2, 5, "Mining Tap 5", "Tap to mine 100k times.", GlobalData.MiningClicks, 100000d);
        SetAchievement(GlobalData.MiningClicks > 19999d,        2, 4, "Mining Tap 4", "Tap to mine 20k times.", GlobalData.MiningClicks, 20000d);
        SetAchievement(GlobalData.MiningClicks > 4999d,         2, 3, "Mining Tap 3", "Tap to mine 5k times.", GlobalData.MiningClicks, 5000d);
        SetAchievement(GlobalData.MiningClicks > 999d,          2, 2, "Mining Tap 2", "Tap to mine 1k times.", GlobalData.MiningClicks, 1000d);
        SetAchievement(GlobalData.MiningClicks > 99d,           2, 1, "Mining Tap 1", "Tap to mine 100 times.", GlobalData.MiningClicks, 100d);

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement6/Image/Button").gameObject.SetActive(false);

        SetAchievement(GlobalData.TimesMiningSkillsUsed > 49999d,   6, 5, "Mining Skill 5", "Use Mining Skills 50k Times.", GlobalData.TimesMiningSkillsUsed, 50000d);
        SetAchievement(GlobalData.TimesMiningSkillsUsed > 4999d,    6, 4, "Mining Skill 4", "Use Mining Skills 5k Times.", GlobalData.TimesMiningSkillsUsed, 5000d);
        SetAchievement(GlobalData.TimesMiningSkillsUsed > 499d,     6, 3, "Mining Skill 3", "Use Mining Skills 500 Times.", GlobalData.TimesMiningSkillsUsed, 500d);
        SetAchievement(GlobalData.TimesMiningSkillsUsed > 74d,      6, 2, "Mining Skill 2", "Use Mining Skills 75 Times.", GlobalData.TimesMiningSkillsUsed, 75d);
        SetAchievement(GlobalData.TimesMiningSkillsUsed > 4d,       6, 1, "Mining Skill 1", "Use Mining Skills 5 Times.", GlobalData.TimesMiningSkillsUsed, 5d);

        // Counts distinct ore types ever mined, read from the size of MiningCountTypes.
        int count = GlobalData.MiningCountTypes.Count;

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement1/Image/Button").gameObject.SetActive(false);

        SetAchievement(count > 21,     1, 5, "Mining Ore Types 5", "Mine 22 types of ore.", count, 22d);
        SetAchievement(count > 16,     1, 4, "Mining Ore Types 4", "Mine 17 types of ore.", count, 17d);
        SetAchievement(count > 11,     1, 3, "Mining Ore Types 3", "Mine 12 types of ore.", count, 12d);
        SetAchievement(count > 6,      1, 2, "Mining Ore Types 2", "Mine 7 types of ore.", count, 7d);
        SetAchievement(count > 2,      1, 1, "Mining Ore Types 1", "Mine 3 types of ore.", count, 3d);

        // Total ore mined is summed from MiningCounts on every call.
        double total = 0d;
        foreach (double d in GlobalData.MiningCounts)
        {
            total += d;
        }

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement5/Image/Button").gameObject.SetActive(false);

        SetAchievement(total > 999999d,    5, 5, "Mining Ore Count 5", "Mine 1m total ore.", total, 1000000d);
        SetAchievement(total > 99999d,     5, 4, "Mining Ore Count 4", "Mine 100k total ore.", total, 100000d);
        SetAchievement(total > 9999d,      5, 3, "Mining Ore Count 3", "Mine 10k total ore.", total, 10000d);
        SetAchievement(total > 999d,       5, 2, "Mining Ore Count 2", "Mine 1k total ore.", total, 1000d);
        SetAchievement(total > 99d,        5, 1, "Mining Ore Count 1", "Mine 100 total ore.", total, 100d);

        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement4/Image/Button").gameObject.SetActive(false);

        SetAchievement(GlobalData.AllTimeHighMiningDPS > 99999d,   4, 5, "Mining DPS 5", "Reach 100k Pickaxe Damage.", GlobalData.AllTimeHighMiningDPS, 100000d);
        SetAchievement(GlobalData.AllTimeHighMiningDPS > 9999d,    4, 4, "Mining DPS 4", "Reach 10k Pickaxe Damage.", GlobalData.AllTimeHighMiningDPS, 10000d);
        SetAchievement(GlobalData.AllTimeHighMiningDPS > 999d,     4, 3, "Mining DPS 3", "Reach 1k Pickaxe Damage.", GlobalData.AllTimeHighMiningDPS, 1000d);
        SetAchievement(GlobalData.AllTimeHighMiningDPS > 99d,      4, 2, "Mining DPS 2", "Reach 100 Pickaxe Damage.", GlobalData.AllTimeHighMiningDPS, 100d);
        SetAchievement(GlobalData.AllTimeHighMiningDPS > 9d,       4, 1, "Mining DPS 1", "Reach 10 Pickaxe Damage.", GlobalData.AllTimeHighMiningDPS, 10d);

        // Recounting here also refreshes AchievementMultiplier before the summary text below reads
        // it.
        CheckMiningAchievements(false);
        transform.Find("UI/AchievementsPrefab/TextBackground/Text").transform.GetComponent<TextMeshProUGUI>().text = $"Mining Achievements: {AchievementsUnlocked}/30\nDMG Multiplier: x{IdleNumber.StringVersionA(AchievementMultiplier)}";
    }

    /// <summary>
    /// Toggles the store panel. SetData runs on both opening and closing.
    /// </summary>
    public void ClickStore()
    {
        SoundScript.PlayTap(1);
        StoreOpen = !StoreOpen;
        transform.Find("UI/Store").gameObject.SetActive(StoreOpen);
        transform.Find("UI/Store").GetComponent<StoreScript>().SetData(1);
    }

    /// <summary>
    /// Toggles the settings panel. SetData runs only when it opens.
    /// </summary>
    public void ClickSettings()
    {
        SoundScript.PlayTap(1);
        SettingsOpen = !SettingsOpen;
        transform.Find("UI/Settings").gameObject.SetActive(SettingsOpen);
        if (SettingsOpen)
        {
            transform.Find("UI/Settings").GetComponent<SettingsScript>().SetData(1);
        }
    }
        
    /// <summary>
    /// Toggles the achievements panel, clears the green highlight on its button, and rebuilds the
    /// panel contents.
    /// </summary>
    public void ClickAchievements()
    {
        SoundScript.PlayTap(1);
        ShowingAchievementAnimation = false;
        transform.Find("UI/AchievementsButton").GetComponent<Image>().color = Color.white;
        AchievementsActive = !AchievementsActive;
        transform.Find("UI/AchievementsPrefab").gameObject.SetActive(AchievementsActive);
        SetAchievementPanel();
    }

    /// <summary>
    /// Counts one tap. When the new count lands exactly on a tier threshold, tiers are recounted
    /// and a message is shown.
    /// </summary>
    private void AddClick()
    {
        GlobalData.MiningClicks++;
        // Exact equality works here because the counter goes up by 1 each time and so hits every
        // threshold value.
        if
        (
            GlobalData.MiningClicks == 100 ||
            GlobalData.MiningClicks == 1000 ||
            GlobalData.MiningClicks == 5000 ||
            GlobalData.MiningClicks == 20000 ||
            GlobalData.MiningClicks == 100000
        )
        {
            CheckMiningAchievements(false);
            GlobalFunctions.ShowAchievementMessage(1, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(GlobalData.MiningClicks) + " Mining Taps!");
        }
    }

    /// <summary>
    /// Counts one skill activation and announces the 5, 75, 500, 5000 and 50000 tiers the same way
    /// AddClick does.
    /// </summary>
    private void AddSkillCount()
    {
        GlobalData.TimesMiningSkillsUsed++;
        if
        (
            GlobalData.TimesMiningSkillsUsed == 5 ||
            GlobalData.TimesMiningSkillsUsed == 75 ||
            GlobalData.TimesMiningSkillsUsed == 500 ||
            GlobalData.TimesMiningSkillsUsed == 5000 ||
            GlobalData.TimesMiningSkillsUsed == 50000
        )
        {
            CheckMiningAchievements(false);
            GlobalFunctions.ShowAchievementMessage(1, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(GlobalData.TimesMiningSkillsUsed) + " Mining Skills Used!");
        }
    }

    /// <summary>
    /// Records a new highest damage from a single swing. The celebration runs only when that new
    /// high equals 10, 100, 1000, 10000 or 100000 exactly. The stored high still rises either way,
    /// and the next recount picks up the tier.
    /// </summary>
    private void CheckAchDPS(double dmg)
    {
        if (dmg > GlobalData.AllTimeHighMiningDPS)
        {
            GlobalData.AllTimeHighMiningDPS = dmg;
            if
            (
                dmg == 10d ||
                dmg == 100d ||
                dmg == 1000d ||
                dmg == 10000d ||
                dmg == 100000d
            )
            {
                ShowAchievementAnimation();
                CheckMiningAchievements(false);
                GlobalFunctions.ShowAchievementMessage(1, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(dmg) + " Pickaxe Damage!");
            }
        }
    }

    /// <summary>
    /// Runs after each finished ore. The total is summed again and the achievement is announced
    /// when it equals a tier value exactly.
    /// </summary>
    private void CheckTotalMiningCount()
    {
        double total = 0d;
        foreach (double d in GlobalData.MiningCounts)
        {
            total += d;
        }
        if
        (
            total == 100d ||
            total == 1000d ||
            total == 10000d ||
            total == 100000d ||
            total == 1000000d
        )
        {
            CheckMiningAchievements(false);
            GlobalFunctions.ShowAchievementMessage(1, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(total) + " Total Ore Mined!");
        }

    }

    /// <summary>
    /// Called by a row's claim button. It always grants 5 gems, then marks as claimed the highest
    /// tier in that row that is reached and not yet claimed. Only one tier is claimed per tap, and
    /// the panel rebuild shows the button again while others remain.
    /// </summary>
    public void TapAchievementRewardButton(int index)
    {
        GlobalData.TriGems += 5;
        GlobalFunctions.ShowAchievementMessage(1, transform.Find("UI").transform, "+5 Trigems Rewarded!");
        // Each index matches the row numbering used in SetAchievementPanel: 1 for ore types, 2 for
        // taps, 3 for ascensions, 4 for damage, 5 for total ore, and 6 for skills.
        switch (index)
        {
            case 3:
                // The else-if chain goes from the top tier down, so the first reached and
                // unclaimed tier is the one recorded.
                if (GlobalData.MiningAscensions > 999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ascension 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ascension 5");
                }
                else if (GlobalData.MiningAscensions > 99d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ascension 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ascension 4");
                }
                else if (GlobalData.MiningAscensions > 24d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ascension 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ascension 3");
                }
                else if (GlobalData.MiningAscensions > 4d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ascension 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ascension 2");
                }
                else if (GlobalData.MiningAscensions > 0d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ascension 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ascension 1");
                }
                break;
            case 2:
                if (GlobalData.MiningClicks > 99999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Tap 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Tap 5");
                }
                else if (GlobalData.MiningClicks > 19999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Tap 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Tap 4");
                }
                else if (GlobalData.MiningClicks > 4999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Tap 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Tap 3");
                }
                else if (GlobalData.MiningClicks > 999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Tap 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Tap 2");
                }
                else if (GlobalData.MiningClicks > 99d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Tap 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Tap 1");
                }
                break;
            case 6:
                if (GlobalData.TimesMiningSkillsUsed > 49999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Skill 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Skill 5");
                }
                else if (GlobalData.TimesMiningSkillsUsed > 4999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Skill 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Skill 4");
                }
                else if (GlobalData.TimesMiningSkillsUsed > 499d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Skill 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Skill 3");
                }
                else if (GlobalData.TimesMiningSkillsUsed > 74d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Skill 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Skill 2");
                }
                else if (GlobalData.TimesMiningSkillsUsed > 4d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Skill 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Skill 1");
                }
                break;
            case 1:
                int count = GlobalData.MiningCountTypes.Count;
                if (count > 21 && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Types 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Types 5");
                }
                else if (count > 16 && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Types 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Types 4");
                }
                else if (count > 11 && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Types 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Types 3");
                }
                else if (count > 6 && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Types 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Types 2");
                }
                else if (count > 2 && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Types 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Types 1");
                }
                break;
            case 5:
                double total = 0d;
                foreach (double d in GlobalData.MiningCounts)
                {
                    total += d;
                }
                if (total > 999999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Count 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Count 5");
                }
                else if (total > 99999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Count 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Count 4");
                }
                else if (total > 9999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Count 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Count 3");
                }
                else if (total > 999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Count 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Count 2");
                }
                else if (total > 99d && !GlobalData.AchievementsUnlockedNames.Contains("Mining Ore Count 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining Ore Count 1");
                }
                break;
            case 4:
                if (GlobalData.AllTimeHighMiningDPS > 99999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining DPS 5"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining DPS 5");
                }
                else if (GlobalData.AllTimeHighMiningDPS > 9999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining DPS 4"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining DPS 4");
                }
                else if (GlobalData.AllTimeHighMiningDPS > 999d && !GlobalData.AchievementsUnlockedNames.Contains("Mining DPS 3"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining DPS 3");
                }
                else if (GlobalData.AllTimeHighMiningDPS > 99d && !GlobalData.AchievementsUnlockedNames.Contains("Mining DPS 2"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining DPS 2");
                }
                else if (GlobalData.AllTimeHighMiningDPS > 9d && !GlobalData.AchievementsUnlockedNames.Contains("Mining DPS 1"))
                {
                    GlobalData.AchievementsUnlockedNames.Add("Mining DPS 1");
                }
                break;
        }
        SetAchievementPanel();
    }

    /// <summary>
    /// Counts how many of the 30 tiers are reached, using the same thresholds as
    /// SetAchievementPanel. It sets the damage multiplier from that count and calls SetValues, so
    /// damage follows the count on every call.
    /// </summary>
    private void CheckMiningAchievements(bool firstLoad)
    {
        // Each reached threshold adds 1. For example, 150 taps, 2 ascensions and 12 ore types give
        // 1 + 1 + 3 = 5.
        int achCount = 0;
        if (GlobalData.MiningAscensions > 0d)
        {
            achCount++;
        }
        if (GlobalData.MiningAscensions > 4d)
        {
            achCount++;
        }
        if (GlobalData.MiningAscensions > 24d)
        {
            achCount++;
        }
        if (GlobalData.MiningAscensions > 99d)
        {
            achCount++;
        }
        if (GlobalData.MiningAscensions > 999d)
        {
            achCount++;
        }
        if (GlobalData.MiningClicks > 99d)
        {
            achCount++;
        }
        if (GlobalData.MiningClicks > 999d)
        {
            achCount++;
        }
        if (GlobalData.MiningClicks > 4999d)
        {
            achCount++;
        }
        if (GlobalData.MiningClicks > 19999d)
        {
            achCount++;
        }
        if (GlobalData.MiningClicks > 99999d)
        {
            achCount++;
        }
        if (GlobalData.TimesMiningSkillsUsed > 4d)
        {
            achCount++;
        }
        if (GlobalData.TimesMiningSkillsUsed > 74d)
        {
            achCount++;
        }
        if (GlobalData.TimesMiningSkillsUsed > 499d)
        {
            achCount++;
        }
        if (GlobalData.TimesMiningSkillsUsed > 4999d)
        {
            achCount++;
        }
        if (GlobalData.TimesMiningSkillsUsed > 49999d)
        {
            achCount++;
        }
        // Ore-type thresholds are 3, 7, 12, 17 and 22 distinct types.
        int count = GlobalData.MiningCountTypes.Count;
        if (count > 2)
        {
            achCount++;
        }
        if (count > 6)
        {
            achCount++;
        }
        if (count > 11)
        {
            achCount++;
        }
        if (count > 16)
        {
            achCount++;
        }
        if (count > 21)
        {
            achCount++;
        }
        // Total-ore thresholds are 100, 1k, 10k, 100k and 1m.
        double total = 0d;
        foreach (double d in GlobalData.MiningCounts)
        {
            total += d;
        }
        if (total > 99d)
        {
            achCount++;
        }
        if (total > 999d)
        {
            achCount++;
        }
        if (total > 9999d)
        {
            achCount++;
        }
        if (total > 99999d)
        {
            achCount++;
        }
        if (total > 999999d)
        {
            achCount++;
        }
        if (GlobalData.AllTimeHighMiningDPS > 9d)
        {
            achCount++;
        }
        if (GlobalData.AllTimeHighMiningDPS > 99d)
        {
            achCount++;
        }
        if (GlobalData.AllTimeHighMiningDPS > 999d)
        {
            achCount++;
        }
        if (GlobalData.AllTimeHighMiningDPS > 9999d)
        {
            achCount++;
        }
        if (GlobalData.AllTimeHighMiningDPS > 99999d)
        {
            achCount++;
        }


        // The first-load call takes the tiers already reached as seen, so a later check flashes
        // the button only for a tier reached since.
        if (firstLoad)
        {
            AchievementsUnlocked = achCount;
        }
        // A higher count flashes the achievements button. A lower count, as after
        // AchievementsUnlocked is raised elsewhere, changes nothing here.
        if (!firstLoad && AchievementsUnlocked < achCount)
        {
            AchievementPending = true;
            AchievementsUnlocked = achCount;
            ShowAchievementAnimation();
        }
        // For example, 5 tiers give ×2, and all 30 give ×7.
        AchievementMultiplier = (achCount * .2d) + 1d;
        // This runs on every recount, including the first load in Start, which is what first fills
        // the stats and labels.
        SetValues();
    }

    /// <summary>
    /// Turns the achievements button green until ClickAchievements resets it to white.
    /// </summary>
    private void ShowAchievementAnimation()
    {
        ShowingAchievementAnimation = true;
        transform.Find("UI/AchievementsButton").GetComponent<Image>().color = Color.green;
    }

    /// <summary>
    /// Starts a fresh target of CurrentMetalType: progress goes back to 0, the HP and defense
    /// labels and sprite are refreshed, and the entry animation restarts.
    /// </summary>
    private void SetNewMetal()
    {
        CurrentMiningProgress = 0d;
        CurrentMetal = new Metal(CurrentMetalType, true);
        MiningProgressText.text = $"{0} / {CurrentMetal.MiningHP}";
        MiningObjectText.SetText($"{CurrentMetal.Name}\n(DEF: {CurrentMetal.MiningDefense})");
        OreAnimator.Play("MiningTargetStart", -1, 0);
        miningObjectImage.sprite = CurrentMetal.getSprite();
    }

    /// <summary>
    /// Buys one pickaxe level if XP covers CostPickAxe. Otherwise it only shows current damage. The
    /// floating text says +1 even though DPS can rise by more after multipliers.
    /// </summary>
    public void ClickUpgradePickaxe()
    {
        SoundScript.PlayBloop(1);
        if (XP >= CostPickAxe)
        {
            XP -= CostPickAxe;
            // SetValues recomputes the next cost from the new level, and SetButtons may then
            // reveal the map button.
            PickAxeLevel++;      
            SetValues();
            SetButtons();
            GlobalFunctions.ShowFloatingText(PickAxeButton, "DMG +" + 1, Color.yellow, 2.5f);
        } else
        {
            GlobalFunctions.ShowFloatingText(PickAxeButton, "Damage: " + DPS, Color.white, 2.5f);
        }
    }

    /// <summary>
    /// Called with true on press and false on release. Update repeats the upgrade while held, and
    /// the shared held time restarts on release.
    /// </summary>
    public void HoldPickaxe(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0f;
        }
        HoldingPickaxe = down;
    }
    public void HoldAuto(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0f;
        }
        HoldingAuto = down;
    }

    public void HoldCart(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0f;
        }
        HoldingCart = down;
    }

    /// <summary>
    /// Swaps the character model under MinerPanel for the prefab of the given index and re-targets
    /// MinerAnimator. It also shows the bonus label on the cart button for character 1 and on the
    /// pickaxe button for character 2. Any other index only changes CharacterIndex.
    /// </summary>
    public void SetCharacter(int cindex)
    {
        CharacterIndex = cindex;
        if (cindex == 0)
        {
            // Instantiate names the copy "Miner(Clone)", which is the name this Find looks for on
            // the next swap.
            Destroy(transform.Find("MinerPanel/Miner(Clone)").gameObject);
            GameObject go = Instantiate(Resources.Load<GameObject>("Characters/Miner/Miner"));
            go.transform.SetParent(transform.Find("MinerPanel").transform, false);
            MinerAnimator = go.transform.GetComponent<Animator>();
            transform.Find("UI/CartButton/BonusText").gameObject.SetActive(false);
            transform.Find("UI/PickaxeButton/BonusText").gameObject.SetActive(false);
        }
        else if (cindex == 1)
        {
            Destroy(transform.Find("MinerPanel/Miner(Clone)").gameObject);
            GameObject go = Instantiate(Resources.Load<GameObject>("Characters/OldMiner/Miner"));
            go.transform.SetParent(transform.Find("MinerPanel").transform, false);
            MinerAnimator = go.transform.GetComponent<Animator>();
            transform.Find("UI/CartButton/BonusText").gameObject.SetActive(true);
            transform.Find("UI/PickaxeButton/BonusText").gameObject.SetActive(false);
        }
        else if (cindex == 2)
        {
            Destroy(transform.Find("MinerPanel/Miner(Clone)").gameObject);
            GameObject go = Instantiate(Resources.Load<GameObject>("Characters/MiningTroll/Miner"));
            go.transform.SetParent(transform.Find("MinerPanel").transform, false);
            MinerAnimator = go.transform.GetComponent<Animator>();
            transform.Find("UI/CartButton/BonusText").gameObject.SetActive(false);
            transform.Find("UI/PickaxeButton/BonusText").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Starts a new run as the chosen character. The ascension count goes up, and levels, skills,
    /// XP, cart contents and metal are reset. The per-character ascension bonus arrays and skill
    /// cooldowns are left alone.
    /// </summary>
    public void Ascend(int newCharIndex)
    {
        this.SetCharacter(newCharIndex);
        GlobalData.MiningAscensions++;
        GlobalData.MiningDoubleDamage = false;
        cartTraveling = false;
        CartMetals = new List<ResourceManager.MetalCount>();
        CartMetalCount = 0d;
        // Levels go back to the starting values of the field initialisers.
        CartLevel = 1d;
        AutoMinerLevel = 0d;
        PickAxeLevel = 1d;
        AutoSkillUnlocked = false;
        DoubleXPSkillUnlocked = false;
        TripleDamageSkillUnlocked = false;
        SecondsAutoSkillLeft = 0d;
        SecondsDoubleXPLeft = 0d;
        SecondsTripleDamageLeft = 0d;
        AutoSkillActive = false;
        DoubleXPActive = false;
        TripleDamageActive = false;
        XP = 0;
        CurrentRunXPSpent = 0;
        CharacterIndex = newCharIndex;
        CurrentMetalType = 1;

        // SetNewMetal must come before SetValues, because SetValues reads CurrentMetal through
        // SetOrebuttons.
        SetNewMetal();
        SetValues();
        SetXPText();
        SetSkillText();
        SetCartText();
        SetCartOres();
        // The raised ascension count can reach a new tier. The recount flashes the button and
        // updates the damage multiplier.
        CheckMiningAchievements(false);
        // Exactly these counts match the five ascension tiers, and the count rises by 1 each time.
        if (GlobalData.MiningAscensions == 1d || GlobalData.MiningAscensions == 5d || GlobalData.MiningAscensions == 25d || GlobalData.MiningAscensions == 100d || GlobalData.MiningAscensions == 1000d)
        {
            ShowAchievementAnimation();
            GlobalFunctions.ShowAchievementMessage(1, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(GlobalData.MiningAscensions) + " Mining Ascensions!");
        }
    }

    /// <summary>
    /// Buys one auto-miner level if affordable. Otherwise it shows the current swings per second.
    /// </summary>
    public void ClickUpgradeAutominer()
    {
        SoundScript.PlayBloop(1);
        if (XP >= CostAutoMiner)
        {
            XP -= CostAutoMiner;
            AutoMinerLevel += 1;
            SetValues();
            GlobalFunctions.ShowFloatingText(AutoButton, "+ Auto-Tap Speed", Color.yellow, 2.5f);
        } else
        {
            GlobalFunctions.ShowFloatingText(AutoButton, "Swings Per Second: " + SPS, Color.white, 2.5f);
        }
    }

    /// <summary>
    /// Buys one cart level, which raises capacity by 3 and the delivery factor by 0.15. It
    /// refreshes the cart text so the new capacity shows. When the level is not affordable, it
    /// shows the delivery factor as a percentage, for example 0.5 as 50%.
    /// </summary>
    public void ClickUpgradeCart()
    {
        SoundScript.PlayBloop(1);
        if (XP >= CostCart)
        {
            XP -= CostCart;
            CartLevel += 1;
            SetValues();
            SetCartText();
            SetButtons();
            GlobalFunctions.ShowFloatingText(CartButton, "+ Ore Capacity\n+ XP/Delivery", Color.yellow, 2.5f);
        } else
        {
            GlobalFunctions.ShowFloatingText(CartButton, "Delivery XP Bonus: " + DeliveryMultiplier * 100d + "%", Color.white, 2.5f);
        }
    }

    /// <summary>
    /// Fills one map entry for a metal number and returns whether that metal has ever been mined.
    /// When the previous entry was mined, an unmined metal still shows its HP, defense and XP, but
    /// its name stays hidden.
    /// </summary>
    private bool SetMapMetal(bool previousGood, int metalNumber)
    {
        Metal metal = new Metal(metalNumber, false);

        Transform go = base.transform.Find("UI/Map/Panel/ScrollPanel/Scroll View/Viewport/Metal" + metalNumber);
        go.Find("Image").transform.GetComponent<Image>().sprite = metal.getSprite();

        // The bonus label is shown only when current DPS meets the metal's defense.
        if (DPS >= metal.MiningDefense)
        {
            go.Find("DataObject/BonusLabel").transform.GetComponent<TextMeshProUGUI>().text = "Total Collected: Some Number...";
        } else
        {
            go.Find("DataObject/BonusLabel").transform.GetComponent<TextMeshProUGUI>().text = string.Empty;
        }

        // Metals never mined are drawn black with a question mark and have no mine button.
        if (!GlobalData.MiningCountTypes.Contains(metal.MetalType))
        {
            go.Find("Image").transform.GetComponent<Image>().color = Color.black;
            go.Find("Image/QuestionMark").gameObject.SetActive(true);
            go.Find("DataObject/MineButton").gameObject.SetActive(false);
            go.Find("DataObject/Name").transform.GetComponent<TextMeshProUGUI>().text = "???";
            if (previousGood)
            {
                go.Find("DataObject/HP").transform.GetComponent<TextMeshProUGUI>().text = $"{IdleNumber.StringVersionA(metal.MiningHP)}";
                go.Find("DataObject/Defense").transform.GetComponent<TextMeshProUGUI>().text = $"{IdleNumber.StringVersionA(metal.MiningDefense)}";
                go.Find("DataObject/XPMult").transform.GetComponent<TextMeshProUGUI>().text = $"{IdleNumber.StringVersionA(metal.MiningXP)}";
            } else
            {
                go.Find("DataObject/HP").transform.GetComponent<TextMeshProUGUI>().text = $"???";
                go.Find("DataObject/Defense").transform.GetComponent<TextMeshProUGUI>().text = $"???";
                go.Find("DataObject/XPMult").transform.GetComponent<TextMeshProUGUI>().text = $"???";
            }
            return false;
        }
        else
        {
            go.Find("Image").transform.GetComponent<Image>().color = Color.white;
            go.Find("Image/QuestionMark").gameObject.SetActive(false);
            go.Find("DataObject/MineButton").gameObject.SetActive(true);
            go.Find("DataObject/Name").transform.GetComponent<TextMeshProUGUI>().text = $"{metal.Name}";
            go.Find("DataObject/HP").transform.GetComponent<TextMeshProUGUI>().text = $"{IdleNumber.StringVersionA(metal.MiningHP)}";
            go.Find("DataObject/Defense").transform.GetComponent<TextMeshProUGUI>().text = $"{IdleNumber.StringVersionA(metal.MiningDefense)}";
            go.Find("DataObject/XPMult").transform.GetComponent<TextMeshProUGUI>().text = $"{IdleNumber.StringVersionA(metal.MiningXP)}";
            return true;
        }
    }

    /// <summary>
    /// Toggles the map panel and calls Open on the map script on both opening and closing.
    /// </summary>
    public void ClickMap()
    {
        SoundScript.PlayTap(1);
        MapOn = !MapOn;
        transform.Find("UI/Map").gameObject.SetActive(MapOn);
        transform.Find("UI/Map").GetComponent<MiningMapScript>().Open();
    }

    /// <summary>
    /// Shows progress against the ore's MiningHP, both formatted through IdleNumber.
    /// </summary>
    private void SetMetalText()
    {
        MiningProgressText.text = IdleNumber.StringVersionA(CurrentMiningProgress) + " / " + IdleNumber.StringVersionA(CurrentMetal.MiningHP);
    }

    /// <summary>
    /// A map mine button jumps straight to the chosen metal and closes the map. Passing true keeps
    /// the "new metal" popup from firing on this jump.
    /// </summary>
    public void ClickMineButton(int metalNumber)
    {
        SoundScript.PlayTap(1);
        CurrentMetalType = metalNumber;
        SetNewMetal();
        // Passing true here suppresses the "new metal" popup while the buttons refresh.
        SetOrebuttons(true);
        ClickMap();
    }

    /// <summary>
    /// Advances to the next metal if DPS exceeds its defense, and otherwise tells the player to
    /// upgrade. The "new" badge is cleared either way.
    /// </summary>
    public void ClickNextMetal()
    {
        NextButton.transform.Find("NewImage").gameObject.SetActive(false);
        SetOrebuttons(false);
        SoundScript.PlayTap(1);
        // SetOrebuttons has just run, but that does not stop this click. NextMetalPossible is
        // checked again here.
        if (!NextMetalPossible())
        {
            Debug.Log("Upgrade your Pickaxe First!");
            PopupTextScript.ShowText(1, "Upgrade your Pickaxe!", 3f);
        }
        else
        {
            CurrentMetalType++;
            SetNewMetal();
            SetOrebuttons(false);
        }
    }

    /// <summary>
    /// Steps back one metal. Nothing happens at metal 1.
    /// </summary>
    public void ClickLastMetal()
    {
        SoundScript.PlayTap(1);
        if (CurrentMetalType <= 1)
        {
            return;
        }
        else
        {
            CurrentMetalType--;
            SetNewMetal();
            SetOrebuttons(true);
        }
    }

    /// <summary>
    /// Runs after ore is added. It refreshes the cart text, shows the early tutorial steps at 3 and
    /// 5 ore, and sends the cart off once it holds CartMax or more.
    /// </summary>
    private void CartCheck()
    {
        SetCartText();
        // The tutorial steps fire only while TutorialProgress is below their step.
        if (GlobalData.TutorialProgress < 2)
        {
            if (CartMetalCount >= 3)
            {
                PopupTextScript.ShowTextOnPortrait("Eureka!  You're doing great!\nMining ore will earn XP to help you mine.\n\nKeep going until you have 5 ore.", 100f);
                GlobalData.TutorialProgress = 2;
            }
        }
        if (GlobalData.TutorialProgress < 3)
        {
            if (CartMetalCount == 5)
            {
                PopupTextScript.ShowTextOnPortrait("Miner skills, from left to right: Pickaxe Strength, Auto-Tap, and Cart XP/Capacity.\n\nKeep mining until your cart is full!", 100f);
                GlobalData.TutorialProgress = 2;
            }
        }
        // Starting the trip resets the trip clock. Update delivers the ore at 5 seconds and brings
        // the cart back at 10.
        if (CartMetalCount >= CartMax)
        {
            secondsForCart = 0;
            cartTraveling = true;
            CartAnimator.Play("CartLeave", -1, 0);
            SoundScript.PlayCartLeave();
            oreSent = false;
            if (GlobalData.TutorialProgress < 3)
            {
                PopupTextScript.ShowTextOnPortrait("When your cart is full, your ore gets shipped off to the blacksmith.\n\nSpeaking of which, try swiping to the right!", 100f);
                GlobalData.TutorialProgress = 3;
            }
        }
    }

    /// <summary>
    /// When the cart is home, the text shows the fill, such as "4 / 10". During a trip, both the
    /// delivering and returning texts count down to the 10-second mark, so 2.4 s in shows 8 sec and
    /// 6.2 s in shows "Returning... (4 sec)".
    /// </summary>
    private void SetCartText()
    {
        if (!cartTraveling)
        {
            CartProgressText.text = CartMetalCount + " / " + CartMax;
        }
        else
        {
            if (!oreSent)
            {
                CartProgressText.text = "Delivering... (" + (10 - ((int)secondsForCart)) + " sec)";
            }
            else
            {
                CartProgressText.text = "Returning... (" + (10 - ((int)secondsForCart)) + " sec)";
            }
        }
    }

    /// <summary>
    /// A manual hit: it counts toward the tap achievements and then swings. Auto-swings call Swing
    /// directly and do not count as taps.
    /// </summary>
    public void Tap()
    {
        if (AscendScript.MinerAscending) { return; }
        AddClick();
        Swing(false);
    }

    /// <summary>
    /// Pointer clicks on this object are the tap input. Clicks are ignored while the cart is away
    /// or during the two pauses after an ore; the cart case also shows a floating notice.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (cartTraveling)
        {
            GlobalFunctions.ShowFloatingText(MiningObject, "Waiting For Cart!", Color.yellow, 2.5f);
        }
        if (metalDelayed || metalDelayed2 || cartTraveling) { return; }
        Tap();
    }

    /// <summary>
    /// Static because the static AddXP calls it. XPText is set in Start, so AddXP needs a Start to
    /// have run first.
    /// </summary>
    private static void SetXPText()
    {
        XPText.text = "XP: " + IdleNumber.StringVersionA(XP);
    }

    /// <summary>
    /// Spawns one explosion effect at a random spot on the mining object and plays its sound.
    /// </summary>
    private void AddExposion()
    {
        if (ExplosionObject == null)
        {
            ExplosionObject = Resources.Load<GameObject>("MiningArt/ExplosionPrefab");
        }
        GameObject go = Instantiate(ExplosionObject);
        go.transform.SetParent(MiningObject, false);
        // The integer overload of Random.Range excludes its upper bound, so x falls in -60..59 and
        // y in -81..-1.
        float randomX = UnityEngine.Random.Range(-60, 60);
        float randomY = UnityEngine.Random.Range(-81, 0);
        go.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(randomX, randomY);
        SoundScript.PlayExplosion(1, .1f);
    }

    /// <summary>
    /// Adds ore of the current metal to the cart one at a time, merging it into an existing entry
    /// of the same type. The loop runs while i &lt; count, so a count of 2.5 adds 3 and a count of
    /// 0 adds none, though the animation and cart check still run.
    /// </summary>
    public void AddCartMetal(double count)
    {
        for (int i = 0; i < count; i++) // i = material count
        {
            bool hasMetal = false;
            for (int j = 0; j < CartMetals.Count; j++) // j = cart materials
            {
                if (CartMetals[j].type == CurrentMetal.MetalType)
                {
                    CartMetals[j].count += 1d;
                    hasMetal = true;
                    break;
                }
            }
            if (!hasMetal)
            {
                CartMetals.Add(new ResourceManager.MetalCount
                {
                    count = 1,
                    type = CurrentMetal.MetalType
                });
            }
            CartMetalCount++;
        }
        // Unlike Swing, this path does not refresh the three ore fill images.
        CartAnimator.Play("CartAddOre", -1, 0);
        SetButtonColors();
        CartCheck();
    }

    /// <summary>
    /// Applies one hit to the current ore. An explosion hit skips the swing animation, while a
    /// normal hit picks the full or quick swing by time since the last one. When the ore's HP is
    /// reached, the ore is counted, put in the cart and paid for, and the next ore is delayed.
    /// </summary>
    public void Swing(bool explosion)
    {
        if (AscendScript.MinerAscending)
        {
            return;
        }
        else if (explosion)
        {
            AddExposion();
        } else if (secondsSinceAttack > 0.8d)
        {
            // A gap over 0.8 s since the last swing plays the full swing. Faster repeats play the
            // quick version at a lower volume.
            MinerAnimator.Play("MinerSwing", -1, 0);
            secondsSinceAttack = 0d;
            OreAnimator.Play("MiningTargetHit", -1, 0);
            SoundScript.PlayMinerSwing(.3f);
        } else
        {
            MinerAnimator.Play("MinerQuickSwing", -1, 0);
            secondsSinceAttack = 0d;
            OreAnimator.Play("MiningTargetQuickHit", -1, 0);
            SoundScript.PlayMinerSwing(.05f);
        }

        // Damage is DPS minus the ore's defense, with a floor of 0.5. For example, DPS 10 against
        // defense 4 deals 6, and DPS 3 against defense 12 still deals 0.5.
        double pointsToAdd = DPS - CurrentMetal.MiningDefense;
        if (pointsToAdd < .5d)
        {
            pointsToAdd = .5d;
        }
        CurrentMiningProgress += pointsToAdd;
        // Triple damage adds twice the hit again, so 6 becomes 18 in total. The achievement check
        // sees the tripled value.
        if (TripleDamageActive)
        {
            CurrentMiningProgress += pointsToAdd * 2d;
            CheckAchDPS(pointsToAdd * 3);
        } else
        {
            CheckAchDPS(pointsToAdd);
        }

        // Progress is capped at MiningHP so the label never shows more than the total.
        if (CurrentMiningProgress > CurrentMetal.MiningHP)
        {
            CurrentMiningProgress = CurrentMetal.MiningHP;
        }

        SetMetalText();
        // Completion triggers at exactly MiningHP, which the cap above guarantees once the hit is
        // large enough.
        if (CurrentMiningProgress >= CurrentMetal.MiningHP)
        {
            // AddMetalCount returns true for the first ore of this type, which can raise the
            // distinct-type count to an achievement tier.
            if (GlobalData.AddMetalCount(CurrentMetal.MetalType))
            {
                // NEW METAL MINED 
                int totalCount = GlobalData.MiningCountTypes.Count;
                if (totalCount == 3 || totalCount == 7 || totalCount == 12 || totalCount == 17 || totalCount == 22)
                {
                    CheckMiningAchievements(false);
                    GlobalFunctions.ShowAchievementMessage(1, transform.Find("UI").transform, "Achievement Unlocked!  " + totalCount + " Ore Types Mined!");
                }
            }
            // Counts toward the total-ore tiers. It must run after AddMetalCount has recorded this
            // ore.
            CheckTotalMiningCount();
            // Adds this ore to the cart, merging it into an entry of the same type the same way
            // AddCartMetal does.
            bool foundMetalinList = false;
            for (int i = 0; i < CartMetals.Count; i++)
            {            
                if (CartMetals[i].type == CurrentMetal.MetalType)
                {
                    CartMetals[i].count += 1d;
                    foundMetalinList = true;
                    break;
                }
            }
            if (!foundMetalinList)
            {
                CartMetals.Add(new ResourceManager.MetalCount
                    {
                        count = 1,
                        type = CurrentMetal.MetalType
                    });
            }
            // Each ore pays its MiningXP through AddXP, and pays it a second time while double XP
            // is active.
            AddXP(CurrentMetal.MiningXP);
            if (DoubleXPActive)
            {
                AddXP(CurrentMetal.MiningXP);
            }
            SetXPText();
            SetButtonColors();
            // The cart count rises before CartCheck, so the ore that reaches CartMax sends the
            // cart straight away.
            CartMetalCount++;
            CartAnimator.Play("CartAddOre", -1, 0);
            CartCheck();
            // This starts the two half-second pauses in Update. New taps and auto-swings are
            // refused until both end.
            metalDelayed = true;
            secondsMetalDelayed = 0d;
            SetCartOres();
        }
    }

    /// <summary>
    /// Shows the cart fill in thirds. With CartMax 10, 1 to 3 ore show one image, 4 to 6 show two,
    /// and 7 or more show three.
    /// </summary>
    private void SetCartOres()
    {
        if (CartMetalCount <= 0d)
        {
            OreProgress1.gameObject.SetActive(false);
            OreProgress2.gameObject.SetActive(false);
            OreProgress3.gameObject.SetActive(false);
        } else if (CartMetalCount <= CartMax / 3d)
        {
            OreProgress1.gameObject.SetActive(true);
            OreProgress2.gameObject.SetActive(false);
            OreProgress3.gameObject.SetActive(false);
        } else if (CartMetalCount <= CartMax * 2d / 3d)
        {
            OreProgress1.gameObject.SetActive(true);
            OreProgress2.gameObject.SetActive(true);
            OreProgress3.gameObject.SetActive(false);
        }
        else
        {
            OreProgress1.gameObject.SetActive(true);
            OreProgress2.gameObject.SetActive(true);
            OreProgress3.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Sends a partly filled cart early. Nothing happens if the cart is empty, already away, or an
    /// ascension is running. Unlike CartCheck, no leave sound is played.
    /// </summary>
    public void ClickSendNow()
    {
        if (CartMetalCount <= 0d || cartTraveling || AscendScript.MinerAscending) { return; }
        secondsForCart = 0;
        cartTraveling = true;
        CartAnimator.Play("CartLeave", -1, 0);
        oreSent = false;
    }

    /// <summary>
    /// Caches every UI reference, installs the saved character, creates the first ore, and loads
    /// the achievement count. The order matters, because SetNewMetal and the first-load recount
    /// both write to the cached text fields.
    /// </summary>
    private void Start()
    {
        // Marks the AscendScript on this object with character type 1.
        GetComponent<AscendScript>().CharacterType = 1;

        AdBannerText = transform.Find("UI/AdBanner/Text").transform.GetComponent<TextMeshProUGUI>();
        MiningObject = transform.Find("MiningObject").transform;
        miningObjectImage = MiningObject.Find("Image").transform.GetComponent<Image>();

        LastButton = transform.Find("BackButton").gameObject;
        NextButton = transform.Find("NextButton").gameObject;
        MapButton = transform.Find("MapButton").gameObject;
        OreProgress1 = transform.Find("Cart/OreProgress1").transform.GetComponent<Image>();
        OreProgress2 = transform.Find("Cart/OreProgress2").transform.GetComponent<Image>();
        OreProgress3 = transform.Find("Cart/OreProgress3").transform.GetComponent<Image>();

        XPSkillShine =  transform.Find("UI").transform.Find("DoubleXPSkill").transform.Find("ShineImage").transform;
        DMGSkillShine = transform.Find("UI").transform.Find("TripleDamageSkill").transform.Find("ShineImage").transform;
        AutoSkillShine = transform.Find("UI").transform.Find("AutoClickSkill").transform.Find("ShineImage").transform;
        XPSkillButton = transform.Find("UI").transform.Find("DoubleXPSkill").transform;
        DMGSkillButton = transform.Find("UI").transform.Find("TripleDamageSkill").transform;
        AutoSkillButton = transform.Find("UI").transform.Find("AutoClickSkill").transform;

        PickAxeButton = transform.Find("UI/PickaxeButton").transform;
        CartButton = transform.Find("UI/CartButton").transform;
        AutoButton = transform.Find("UI/AutoButton").transform;

        // This animator belongs to the scene's existing model. SetCharacter below replaces it with
        // the animator of a freshly created one.
        MinerAnimator = transform.Find("MinerPanel/Miner(Clone)").transform.GetComponent<Animator>();
        OreAnimator = transform.Find("MiningObject").transform.GetComponent<Animator>();
        CartAnimator = transform.Find("Cart").transform.GetComponent<Animator>();

        PickAxeLvlText = transform.Find("UI").transform.Find("PickaxeButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();
        AutoLvlText = transform.Find("UI").transform.Find("AutoButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();
        CartLvlText = transform.Find("UI").transform.Find("CartButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();

        PickAxeNextLvlText = transform.Find("UI").transform.Find("PickaxeButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();
        AutoNextLvlText = AutoButton.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();
        CartNextLvlText = transform.Find("UI").transform.Find("CartButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();

        PickAxeText = transform.Find("UI").transform.Find("PickaxeButton").transform.Find("Text").transform.GetComponent<TextMeshProUGUI>();
        AutoMinerText = transform.Find("UI").transform.Find("AutoButton").transform.Find("Text").transform.GetComponent<TextMeshProUGUI>();
        CartLevelText = transform.Find("UI").transform.Find("CartButton").transform.Find("Text").transform.GetComponent<TextMeshProUGUI>();

        MiningProgressText = transform.Find("MiningObject/ProgressText").transform.GetComponent<Text>();
        CartProgressText = transform.Find("ProgressText").transform.GetComponent<Text>();

        MiningObjectText = transform.Find("MiningObject/Text").transform.GetComponent<TextMeshProUGUI>();

        XPText = transform.Find("UI/XPText").transform.GetComponent<Text>();

        DoubleXPSkillText = transform.Find("UI").transform.Find("DoubleXPSkill").transform.Find("Text").transform.GetComponent<Text>();
        TripleDamageSkillText = transform.Find("UI").transform.Find("TripleDamageSkill").transform.Find("Text").transform.GetComponent<Text>();
        AutoSkillText = transform.Find("UI").transform.Find("AutoClickSkill").transform.Find("Text").transform.GetComponent<TextMeshProUGUI>();

        PlayTimeText = transform.Find("UI/PlayTimeText").transform.GetComponent<Text>();

        AscendButton = transform.Find("UI/AscendButton").gameObject;

        SetCharacter(CharacterIndex);

        SetNewMetal(); // Sets current mining target

        CheckMiningAchievements(true); // Sets full achievement list, no animation  

        SetButtons(); // Do we have enough to enable reset button?
    }

    /// <summary>
    /// Runs each frame in this order: the ad banner timer, hold-to-upgrade repeats, the swing clock
    /// and play time, skill timers, and finally either the mining pauses and auto-swings or the
    /// cart trip.
    /// </summary>
    private void Update()
    {
        // The ad clock stops entirely during an ascension.
        if (!AscendScript.MinerAscending)
        {
            if (!adBannerShowing)
            {
                // The countdown to the next offer only runs while no banner is shown.
                secondsSinceAdShown += Time.deltaTime;
                if (secondsSinceAdShown >= secondsPerAdCheck)
                {
                    // When neither an ad is ready nor skipping is unlocked, the clock stays past
                    // the interval and the check repeats every frame until one is.
                    if (AdScript.AdReady() || GlobalData.MiningAdSkipUnlocked)
                    {
                        // About a third of offers are gems. The rest are XP, unless a skill is on
                        // a cooldown above 60 seconds, in which case 40% of them become a skills
                        // reset.
                        float rand = UnityEngine.Random.Range(0f, 1f);
                        if (rand < 0.33f)
                        {
                            AdType = ADTYPEGEMS;
                            AdBannerText.text = "View an Ad. +3 Gems!\n" + IdleNumber.FormatTime(30f - secondsCurrentAdShown) + "s...";
                        } else
                        {
                            bool somethingOnCooldown = AutoSkillUnlocked && SecondsAutoSkillCooldown > 60d ||
                                DoubleXPSkillUnlocked && SecondsDoubleXPCooldown > 60d ||
                                TripleDamageSkillUnlocked && SecondsTripleDamageCooldown > 60d;

                            // With a skill on a long cooldown, 40% of these offers reset the skills.
                            bool canHaveSkillsReward = somethingOnCooldown && UnityEngine.Random.Range(0f, 1f) < 0.4f;

                            if (canHaveSkillsReward == false)
                            {
                                AdType = ADTYPEXP;
                                // The XP offer is half of current XP with a floor of 100. For
                                // example, 500 XP gives a base of 250, and 80 XP gives 100.
                                adRewardXP = System.Math.Max(100, XP / 2);
                                AdBannerText.text = $"View an Ad. +{IdleNumber.StringVersionA(adRewardXP * GlobalData.MiningXPMultiplier() * GlobalData.AdXPMultiplier())} XP!\n" + IdleNumber.FormatTime(30f - secondsCurrentAdShown) + "s...";
                            } else
                            {
                                AdType = ADTYPESKILLS;
                                AdBannerText.text = "View an Ad. Complete all skill cooldowns!\n" + IdleNumber.FormatTime(30f - secondsCurrentAdShown) + "s...";
                            }
                        }

                        Transform ad = transform.Find("UI/AdBanner");
                        ad.GetComponent<Animator>().Play("AdAnimator");
                        adBannerShowing = true;
                        secondsCurrentAdShown = 0f;
                    }
                }
            }
            else
            {
                // While shown, the banner text is rewritten every frame without the countdown.
                // After 30 seconds it closes and the wait for the next offer restarts from 0.
                secondsCurrentAdShown += Time.deltaTime;
                if (AdType == ADTYPEGEMS)
                {
                    AdBannerText.text = "View an Ad. +3 Gems!";
                }
                else if (AdType == ADTYPEXP)
                {
                    AdBannerText.text = $"View an Ad. +{IdleNumber.StringVersionA(adRewardXP * GlobalData.MiningXPMultiplier() * GlobalData.AdXPMultiplier())} XP!";
                }
                else if (AdType == ADTYPESKILLS)
                {
                   AdBannerText.text = "View an Ad.  Complete all skill cooldowns!";
                }
                if (secondsCurrentAdShown >= 30f)
                {
                    Transform ad = transform.Find("UI/AdBanner");
                    ad.GetComponent<Animator>().Play("AdAnimatorClose");
                    adBannerShowing = false;
                    secondsSinceAdShown = 0f;
                }
            }
        }


        // Holding any upgrade button for over half a second starts automatic repeats.
        if (HoldingPickaxe || HoldingAuto || HoldingCart)
        {
            HoldButtonSecondsHeld += Time.deltaTime;
            if (HoldButtonSecondsHeld > .5f)
            {
                HoldButtonSecondsSinceAdd += Time.deltaTime;
            }
        }
        if (HoldButtonSecondsHeld > .5f)
        {
            // Repeats come every 0.25 s until 2 s of holding. After that the interval is 0.25
            // divided by the seconds held, so 4 s held gives a buy about every 0.0625 s.
            float requirement = .25f;
            if (HoldButtonSecondsHeld > 2f)
            {
                requirement /= HoldButtonSecondsHeld;
            }
            // Subtracting the interval, rather than zeroing the timer, carries the remainder over,
            // so long frames still yield the right number of buys over time.
            if (HoldButtonSecondsSinceAdd >= requirement)
            {
                HoldButtonSecondsSinceAdd -= requirement;
                if (HoldingPickaxe)
                {
                    ClickUpgradePickaxe();
                }
                if (HoldingAuto)
                {
                    ClickUpgradeAutominer();
                }
                if (HoldingCart)
                {
                    ClickUpgradeCart();
                }
            }
        }

        // Feeds the full-or-quick swing choice in Swing.
        secondsSinceAttack += Time.deltaTime;

        PlayTimeText.text = "Play Time: " + IdleNumber.FormatTime(GlobalData.totalSecondsPlayed);

        // Skill timing runs only when at least one skill is unlocked. Active time pauses while the
        // cart is away, and cooldowns tick regardless.
        if (AutoSkillUnlocked || DoubleXPSkillUnlocked || TripleDamageSkillUnlocked)
        {
            if (AutoSkillUnlocked)
            {
                if (AutoSkillActive)
                {
                    if (!cartTraveling)
                    {
                        SecondsAutoSkillLeft -= Time.deltaTime;
                    }
                    if (SecondsAutoSkillLeft <= 0d)
                    {
                        AutoSkillActive = false;
                        // Durations and cooldowns: auto 15 s then 60 s, triple damage 30 s then
                        // 180 s, double XP 60 s then 300 s.
                        SecondsAutoSkillCooldown = 60d;
                    }
                }
                else
                {
                    // Cooldowns keep falling below zero while a skill waits unused. Any value at
                    // or below zero counts as ready.
                    SecondsAutoSkillCooldown -= Time.deltaTime;
                }
            }
            if (TripleDamageSkillUnlocked)
            {
                if (TripleDamageActive)
                {
                    if (!cartTraveling)
                    {
                        SecondsTripleDamageLeft -= Time.deltaTime;
                    }
                    if (SecondsTripleDamageLeft <= 0d)
                    {
                        TripleDamageActive = false;
                        SecondsTripleDamageCooldown = 180d;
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
                    if (!cartTraveling)
                    {
                        SecondsDoubleXPLeft -= Time.deltaTime;
                    }
                    if (SecondsDoubleXPLeft <= 0d)
                    {
                        DoubleXPActive = false;
                        SecondsDoubleXPCooldown = 300d;
                    }
                }
                else
                {
                    SecondsDoubleXPCooldown -= Time.deltaTime;
                }
            }
            SetSkillText();
        }
        // Mining timers advance only with the cart home. A cart leaving during the first pause
        // freezes the next ore until it returns.
        if (!cartTraveling)
        {
            // First pause: after 0.5 s the next ore is created and the second pause begins.
            if (metalDelayed)
            {
                secondsMetalDelayed += Time.deltaTime;
                if (secondsMetalDelayed >= .5d)
                {
                    metalDelayed = false; // set new target metal after .5 seconds of delay
                    SetNewMetal();
                    secondsMetalDelayed2 = 0;
                    metalDelayed2 = true;
                }
            }
            else if (metalDelayed2)
            {
                secondsMetalDelayed2 += Time.deltaTime;
                if (secondsMetalDelayed2 >= .5d)
                {
                    metalDelayed2 = false; // Wait a little before allowing player to tap again
                }
            }
            else
            {
                // The auto skill adds three extra deltas per frame, so swing time builds four
                // times as fast while it is active.
                if (SPS > 0 || AutoSkillActive)
                {
                    secondsSinceAuto += Time.deltaTime;
                    if (AutoSkillActive)
                    {
                        secondsSinceAuto += Time.deltaTime * 3f;
                    }
                }
                // Regular auto-swings come every 1/SPS seconds of accumulated time, so SPS 1.4
                // gives about one every 0.71 s. Only one swing happens per frame.
                if (SPS > 0f && secondsSinceAuto >= 1 / SPS)
                {
                    secondsSinceAuto -= 1 / SPS;
                    Swing(false);
                }
                else if (AutoSkillActive && secondsSinceAuto > .5d)
                {
                    // With no auto-miner this branch drives the skill: every 0.5 units of
                    // accumulated time, about every 0.125 s of real time. When SPS is above zero
                    // the branch above takes the time instead.
                    secondsSinceAuto -= .5d;
                    // No explosions fire during the first 1.5 s of the 15-second skill, but the
                    // time is still consumed.
                    if (SecondsAutoSkillLeft <= 13.5d)
                    {
                        Swing(true);
                    }
                }
            }
        }
        else
        {
            // Trip clock: delivery at 5 s, return at 10 s.
            secondsForCart += Time.deltaTime;
            SetCartText();
            // Each cart entry is handed to ResourceManager, and its XP is summed as MiningXP ×
            // count. For example, 10 ore worth 2 each with a factor of 0.5 pays 10 XP before the
            // global multipliers in AddXP.
            if (!oreSent && secondsForCart >= 5)
            {
                oreSent = true;
                double XPToAdd = 0d;

                for (int i = 0; i < CartMetals.Count; i++)
                {
                    ResourceManager.AddMetal(CartMetals[i].type, CartMetals[i].count);
                    Metal sentMetal = new Metal(CartMetals[i].type, false);
                    XPToAdd += sentMetal.MiningXP * CartMetals[i].count;

                    SmithingScript.SetMetalPanelText();
                }
                // The delivery is paid twice while double XP is active, just as ore XP is in
                // Swing.
                AddXP(XPToAdd * DeliveryMultiplier);
                if (DoubleXPActive)
                {
                    AddXP(XPToAdd * DeliveryMultiplier);
                }
                SetButtonColors();
                // The cart is emptied on delivery, halfway through the trip, so the return leg
                // shows an empty cart.
                CartMetalCount = 0;
                CartMetals = new List<ResourceManager.MetalCount>();
                OreProgress1.gameObject.SetActive(false);
                OreProgress2.gameObject.SetActive(false);
                OreProgress3.gameObject.SetActive(false);
            }
            // At 10 s the cart returns. Mining pauses and auto-swings resume on the next frame.
            if (secondsForCart >= 10)
            {
                CartAnimator.Play("CartReturn", -1, 0);
                cartTraveling = false;
                SetCartText();
            }
        }
    }
}

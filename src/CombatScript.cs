/*
 * Runs the combat screen of an idle game: the hero hits the current enemy on taps and on an
 * automatic swing timer, damage fills the enemy's progress up to its MAXHP, and a kill grants XP,
 * records kill counts and advances the level. XP buys five stats, whose levels SetValues turns
 * into damage, swing rate, boss time, crit chance and XP multiplier, and it also buys three timed
 * skills. Update drives every timer each frame: the ad banner cycle, hold-to-repeat upgrades,
 * skill durations and cooldowns, the background scroll between levels, the post-kill delay before
 * SetNewEnemy, auto swings and the boss time limit. Most game state is static, so other screens
 * can read and reset it, while UI references are cached in Awake and must exist before the static
 * helpers run. Achievements are counted over seven categories of five tiers, and that count feeds
 * the damage multiplier.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using TMPro;

public class CombatScript : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Set to true by SetValues the first time it runs and never cleared in this class.
    /// </summary>
    public static bool ValuesInitialized = false;

    /// <summary>
    /// Upgrade prices in XP. SetValues replaces these starting values with level-based formulas, so
    /// CostStrength becomes 6 at StrengthLevel 1 (2 + 1^2.5 × 4).
    /// </summary>
    public double CostStrength = 10;
    public double CostSpeed = 10;
    public double CostWit = 10;
    public double CostStamina = 10;
    public double CostLuck = 10;

    /// <summary>
    /// Kill-XP multiplier from Wit, recomputed by SetValues as 1 + 0.2 × (WitLevel + ascension
    /// bonus); Wit 1 with no bonus gives 1.2.
    /// </summary>
    public double XPMultiplier = 1;
    /// <summary>
    /// XP reward offered by the current ad banner, fixed when Update picks the XP banner as
    /// max(100, XP / 2). TapAdBanner reads it when the banner is tapped, and AddXP applies the
    /// global multipliers on top.
    /// </summary>
    public static double adRewardXP = 1;
    /// <summary>
    /// While true, each kill raises Level and the scene scrolls on. A boss timeout turns it off,
    /// and the player toggles it with ClickAutoProgress.
    /// </summary>
    public static bool autoProgressOn = true;

    private RectTransform BG1;
    private RectTransform BG2;
    private RectTransform FG1;
    private RectTransform FG2;

    /// <summary>
    /// Level is the current stage and HighestLevel is the furthest stage the Next arrow may reach.
    /// The achievement panel shows stored levels divided by 11.
    /// </summary>
    public static double Level = 1;
    public static double HighestLevel = 1;
    /// <summary>
    /// Purchased stat levels for the current run. Ascend resets Strength, Stamina and Wit to 1 and
    /// Speed and Luck to 0. Per-character ascension bonuses from GlobalData are added everywhere
    /// except in the cost formulas.
    /// </summary>
    public static double StrengthLevel = 1;

    /// <summary>
    /// Equipped items for the run; null means an empty slot, and Ascend clears all four. SetValues
    /// and Swing fold their modifiers into damage, boss time, crit damage and XP.
    /// </summary>
    public static Equipment Weapon;
    public static Equipment Armor;
    public static Equipment Shield;
    public static Equipment Helmet;

    public static double StaminaLevel = 1;

    /// <summary>
    /// Length of the background scroll between levels; Update slides the images 426 units over this
    /// time.
    /// </summary>
    private double secondsToMoveToNextLevel = 0.5;
    /// <summary>
    /// True while Background and Foreground lead at x 0 and the second pair waits at x 426. Update
    /// flips it after each scroll, so the two pairs leapfrog.
    /// </summary>
    private bool firstBGisNumberOne = true;
    private Animator HeroAnimator;
    /// <summary>
    /// Set by BeatEnemy and in Start. While it is set, taps are ignored, active skill time pauses,
    /// and Update spawns the next enemy once secondsDelayed reaches 0.75.
    /// </summary>
    private bool enemyDelayed = false;
    private double secondsDelayed = 0;
    /// <summary>
    /// Seconds since the last swing animation began. Because it starts at 1, which is over 0.5, the
    /// first Swing plays the opening attack.
    /// </summary>
    private double secondsSinceAttack = 1;
    /// <summary>
    /// Seconds spent on the current boss. SetNewEnemy resets it when a boss spawns, and Update
    /// compares it with the boss time limit.
    /// </summary>
    private double secondsOnBoss = 0;

	/// <summary>
	/// Bought once per run with XP in the Click*Skill methods and cleared by Ascend.
	/// </summary>
	public static bool AutoSkillUnlocked = false;
	public static bool TripleDamageSkillUnlocked = false;
	public static bool DoubleXPSkillUnlocked = false;

    /// <summary>
    /// True while a skill's effect runs. Update counts the matching Seconds*Left down and, at zero,
    /// clears this flag and starts the cooldown.
    /// </summary>
    public bool AutoSkillActive = false;
    public bool TripleDamageActive = false;
    public bool DoubleXPActive = false;

    /// <summary>
    /// Remaining active time, set to 15, 30 and 60 seconds by the click methods. It only drops
    /// while no post-kill delay is in progress.
    /// </summary>
    public double SecondsAutoSkillLeft = 0;
    public double SecondsTripleDamageLeft = 0;
    public double SecondsDoubleXPLeft = 0;

    /// <summary>
    /// Static so TapAdBanner's skills reward can set them to 0. Update sets 60, 180 and 300 seconds
    /// when the effects end and counts them down every frame.
    /// </summary>
    public static double SecondsAutoSkillCooldown = 0;
    public static double SecondsTripleDamageCooldown = 0;
    public static double SecondsDoubleXPCooldown = 0;

    /// <summary>
    /// XP is the spendable balance. DPS is damage per swing, since Swing adds it once per hit.
    /// </summary>
    public static double XP = 0;
    public static double DPS = 1;

    /// <summary>
    /// SPS is swings per second for the auto timer and is 0 until Speed is bought;
    /// BossTimeMultiplier scales each boss's base time limit.
    /// </summary>
    public static double SPS = 0.5;
    public static double BossTimeMultiplier = 1;
    /// <summary>
    /// Damage dealt to the current enemy, capped at its MAXHP and reset by SetNewEnemy.
    /// </summary>
    public static double CurrentEnemyProgress = 0;
    /// <summary>
    /// Sum of every amount passed through AddXP this run, after multipliers. SetButtons shows the
    /// Ascend button once it passes 4999, and Ascend resets it to 0.
    /// </summary>
    public static double CurrentRunXPSpent = 0;
    
    public static double SpeedLevel = 0;
    public static double WitLevel = 1;
    public static double LuckLevel = 0;
    /// <summary>
    /// CritChance is a percentage capped at 50. On a crit the hit is multiplied by CritMultiplier,
    /// which is 2 unless a helmet supplies its own factor.
    /// </summary>
    public static double CritChance = 0;
    public static double CritMultiplier = 2;
    /// <summary>
    /// Gathers time toward the next automatic swing. Update subtracts one swing interval each time
    /// a swing fires, so leftover time carries over.
    /// </summary>
    private double secondsSinceAuto = 0;

    private Enemy CurrentEnemy;

    private Text StrengthText;
    private Text StaminaText;
    private Text LuckText;
    private Text WitText;
	private Text SpeedText;      
    private Text CombatProgressText;
    private Text CombatTimerText;
    private Text AutoSkillText;
    private Text TripleDamageSkillText;
    private Text DoubleXPSkillText;
    private Text AutoText;
    private static Text XPText;

    private TextMeshProUGUI StrengthLvlUpText;
    private TextMeshProUGUI WitLvlUpText;
    private TextMeshProUGUI StaminaLvlUpText;
    private TextMeshProUGUI LuckLvlUpText;
    private TextMeshProUGUI SpeedLvlUpText;

    private TextMeshProUGUI StrengthCurrLevelText;
    private TextMeshProUGUI SpeedCurrLevelText;
    private TextMeshProUGUI StamCurrLevelText;
    private TextMeshProUGUI LuckCurrLevelText;
    private TextMeshProUGUI WitCurrLevelText;

    private TextMeshProUGUI AdBannerText;

    public static TextMeshProUGUI WeaponText;
    public static TextMeshProUGUI ArmorText;
    public static TextMeshProUGUI HelmetText;
    public static TextMeshProUGUI ShieldText;
    private Text LevelText;
    private Text EnemyNameText;

    private Transform EnemyTransform;

    /// <summary>
    /// Elapsed scroll time and the flag that runs the scroll in Update. While the flag is set, taps
    /// and auto swings stop.
    /// </summary>
    private double secondsMovingToNextLevel = 0;
    private bool movingToNextLevel = false;
    /// <summary>
    /// Step in the three-part attack combo used by Swing: 1 after the opening attack, then
    /// alternating 2 and 3 while swings keep chaining.
    /// </summary>
    private int attackState = 1;

    private Image AutoClickButtonImage;
    private Image TripleDamageImage;
    private Image DoubleXPImage;
    
    /// <summary>
    /// Back and next arrows. SetButtons hides them by alpha rather than deactivating them, so
    /// ClickLastLevel and ClickNextLevel repeat the range checks.
    /// </summary>
    private Image LastImage;
    private Image NextImage;


    private GameObject AscendButton;

    /// <summary>
    /// Mirror whether each stat button's shine is lit, so SetButtonColors only looks up and toggles
    /// a shine when affordability changes.
    /// </summary>
    private bool StrengthUpgradeOn = false;
    private bool SpeedUpgradeOn = false;
    private bool WitUpgradeOn = false;
    private bool StaminaUpgradeOn = false;
    private bool LuckUpgradeOn = false;

    /// <summary>
    /// Selected hero, 0, 1 or 2, matching the prefabs SetCharacter loads. It indexes the GlobalData
    /// ascension-bonus arrays; hero 1 doubles SPS and hero 2 doubles damage and boss time.
    /// </summary>
    public static int CharIndex;

    /// <summary>
    /// Parts of the hero prefab set by SetHeroObjects. For hero 2 only ShieldImage is assigned, so
    /// SetEquipment skips the other hero images for that hero.
    /// </summary>
    private static Image WeaponImage;
    private static Image ShieldImage;
    private static Image HelmetImage;
    private static Image CapeImage;
    
    private static Image WeaponItemImage;
    private static Image ShieldItemImage;
    private static Image HelmetItemImage;
    private static Image ArmorItemImage;

    /// <summary>
    /// Sprites restored on the hero's hand images when the weapon or shield slot is empty; loaded
    /// in Awake.
    /// </summary>
    private static Sprite EmptyWeaponSprite;
    private static Sprite EmptyShieldSprite;
    private static Sprite EmptyHelmetSprite;
    private static Sprite EmptyArmorSprite;

    private Transform StrengthButton;
    private Transform SpeedButton;
    private Transform WitButton;
    private Transform StaminaButton;
    private Transform LuckButton;

    /// <summary>
    /// Flags for items not yet inspected. While one is set, SetEquipment lights that slot's
    /// sparkle, and opening the item's popup clears the flag.
    /// </summary>
    public static bool NewWeaponPending = false;
    public static bool NewArmorPending = false;
    public static bool NewShieldPending = false;
    public static bool NewHelmetPending = false;

    private static Transform WeaponSparkle;
    private static Transform ArmorSparkle;
    private static Transform ShieldSparkle;
    private static Transform HelmetSparkle;
    private static Transform WeaponItem;
    private static Transform ArmorItem;
    private static Transform HelmetItem;
    private static Transform ShieldItem;

    /// <summary>
    /// Shared popup reused by all four equipment click methods and closed by CloseEquipmentPopup.
    /// </summary>
    private Transform EquipmentPopup;

    private Transform AutoSkillShine;
    private Transform XPSkillShine;
    private Transform DMGSkillShine;

    private Transform AutoSkillButton;
    private Transform XPSkillButton;
    private Transform DMGSkillButton;

    /// <summary>
    /// Static because AddXP and other screens call it. It needs XPText, which Awake assigns, so a
    /// call before this object wakes hits a null reference.
    /// </summary>
    public static void SetXPText()
    {
        XPText.text = "XP: " + IdleNumber.StringVersionA(XP);
    }

    public void CloseEquipmentPopup()
    {
        SoundScript.PlayTap(3);
        EquipmentPopup.gameObject.SetActive(false);
    }

    /// <summary>
    /// Closes the banner, then either asks AdScript for an ad keyed by the banner type or, when ad
    /// skipping is unlocked, grants the reward at once. AdType was chosen by Update when the banner
    /// opened.
    /// </summary>
    public void TapAdBanner()
    {
        if (AscendScript.CombatAscending) { return; }

        transform.Find("UI/AdBanner").transform.GetComponent<Animator>().Play("AdAnimatorClose");

        if (!GlobalData.CombatAdSkipUnlocked)
        {
            if (AdType == ADTYPEXP)
            {
                GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("CombatXP");
            }
            else if (AdType == ADTYPEGEMS)
            {
                GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("Gems");
            }
            else if (AdType == ADTYPESKILLS)
            {
                GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("Skills");
            }
        }
        else
        {
            // With skipping unlocked the view is still counted, and the reward matching AdType is
            // given here directly.
            GlobalData.AdsViewed++;
            if (AdType == ADTYPEGEMS)
            {
                PopupTextScript.ShowVersatileText(3,"+3 trigems rewarded!\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10f);
                GlobalData.TriGems += 3;
            }
            else
            if (AdType == ADTYPEXP)
            {
                // The popup multiplies by the same two global factors that AddXP applies, so the
                // number shown equals the XP added; a reward of 500 with factors 2 and 1.5 shows
                // and adds 1500.
                double rewardXP = CombatScript.adRewardXP;
                PopupTextScript.ShowVersatileText(3,IdleNumber.StringVersionA(rewardXP * GlobalData.CombatXPMultiplier() * GlobalData.AdXPMultiplier()) + " Combat XP Rewarded!\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10f);
                
                CombatScript.AddXP(rewardXP);
            }
            else
            {
                // Any other type is the skills reward: the cooldowns on this, the smithing and the
                // mining screen are all zeroed, and effects already active keep running.
                PopupTextScript.ShowVersatileText(3, "All skills are ready!\n\nGlobal Reward XP Multiplier: x" + IdleNumber.StringVersionA(GlobalData.AdXPMultiplier()), 10f);
                CombatScript.SecondsAutoSkillCooldown = 0;
                CombatScript.SecondsDoubleXPCooldown = 0;
                CombatScript.SecondsTripleDamageCooldown = 0;

                SmithingScript.SecondsAutoSkillCooldown = 0;
                SmithingScript.SecondsDoubleXPCooldown = 0;
                SmithingScript.SecondsTripleDamageCooldown = 0;

                MiningScript.SecondsAutoSkillCooldown = 0;
                MiningScript.SecondsDoubleXPCooldown = 0;
                MiningScript.SecondsTripleDamageCooldown = 0;
            }
        }
    }

    /// <summary>
    /// Every XP gain passes through here. The amount is scaled by the global combat and ad
    /// multipliers, so 36 with factors 2 and 1 adds 72. Spending subtracts from XP directly
    /// elsewhere and leaves CurrentRunXPSpent unchanged.
    /// </summary>
    public static void AddXP(double Amount)
    {
        Amount *= GlobalData.CombatXPMultiplier() * GlobalData.AdXPMultiplier();
        XP += Amount;
        CurrentRunXPSpent += Amount;     
        CombatScript.SetXPText();  
    }

    /// <summary>
    /// Lights a stat button's shine when XP reaches its cost and turns it off when XP falls below.
    /// Each stat's flag remembers the last state, so nothing is toggled when it is unchanged. Call
    /// this after any XP change to keep the shines current.
    /// </summary>
    private void SetButtonColors()
    {
        if (StrengthUpgradeOn == false && XP >= CostStrength)
        {
            StrengthButton.Find("ShineImage").gameObject.SetActive(true);
            StrengthUpgradeOn = true;
        }
        else
        if (StrengthUpgradeOn == true && XP < CostStrength)
        {
            StrengthButton.Find("ShineImage").gameObject.SetActive(false);
            StrengthUpgradeOn = false;
        }

        if (SpeedUpgradeOn == false && XP >= CostSpeed)
        {
            SpeedButton.Find("ShineImage").gameObject.SetActive(true);
            SpeedUpgradeOn = true;
        }
        else
        if (SpeedUpgradeOn == true && XP < CostSpeed)
        {
            SpeedButton.Find("ShineImage").gameObject.SetActive(false);
            SpeedUpgradeOn = false;
        }

        if (StaminaUpgradeOn == false && XP >= CostStamina)
        {
            StaminaButton.Find("ShineImage").gameObject.SetActive(true);
            StaminaUpgradeOn = true;
        }
        else
        if (StaminaUpgradeOn == true && XP < CostStamina)
        {
            StaminaButton.Find("ShineImage").gameObject.SetActive(false);
            StaminaUpgradeOn = false;
        }

        if (WitUpgradeOn == false && XP >= CostWit)
        {
            WitButton.Find("ShineImage").gameObject.SetActive(true);
            WitUpgradeOn = true;
        }
        else
        if (WitUpgradeOn == true && XP < CostWit)
        {
            WitButton.Find("ShineImage").gameObject.SetActive(false);
            WitUpgradeOn = false;
        }

        if (LuckUpgradeOn == false && XP >= CostLuck)
        {
            LuckButton.Find("ShineImage").gameObject.SetActive(true);
            LuckUpgradeOn = true;
        }
        else
        if (LuckUpgradeOn == true && XP < CostLuck)
        {
            LuckButton.Find("ShineImage").gameObject.SetActive(false);
            LuckUpgradeOn = false;
        }
    }

    /// <summary>
    /// Refreshes the Ascend button and the level arrows from run XP, the ascension count, Level and
    /// HighestLevel. It is called after level changes and at the end of each scroll.
    /// </summary>
    void SetButtons()
    {
        // Ascend appears after 5000 XP earned this run, or right away for a player who has
        // ascended before.
        if (CurrentRunXPSpent > 4999 || GlobalData.CombatAscensions > 0)
        {
            AscendButton.gameObject.SetActive(true);
        }
        else
        {
            AscendButton.gameObject.SetActive(false);
        }

        if (Level < HighestLevel)
        {
            NextImage.color = new Color(1, 1, 1, 1);
        }
        else
        {
            NextImage.color = new Color(1, 1, 1, 0);
        }
        if (Level > 1)
        {
            LastImage.color = new Color(1, 1, 1, 1);
        }
        else
        {
            LastImage.color = new Color(1, 1, 1, 0);
        }
    }

    /// <summary>
    /// Swaps background and foreground sprites by 110-level chunk: chunk 0 hills, 1–2 woods, 3–4
    /// sea, 5–6 ice, 7–9 castle, 10 and over space. Level 350 gives chunk 3, so the sea set loads
    /// and seaLevel is set.
    /// </summary>
    private void SetLevelBackgrounds(double prevLvl, bool bypassCheck)
    {
        int levelChunk = (int)(Level / 110d);
        // Unless bypassCheck is set, the sprites are left alone when Level's chunk matches the
        // value computed from prevLvl; callers pass the level they came from.
        if (!bypassCheck && levelChunk == (int)(prevLvl / 11d))
        { return; }

        // Cleared first and set again only by the sea branch; Update reads it to keep the ship
        // foreground still during scrolls.
        seaLevel = false;

        // LEVEL 1 - 110
        if (levelChunk < 1)
        {
            transform.Find("Background").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/Hills1");
            transform.Find("Background2").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/Hills2");

            transform.Find("Foreground").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/HillsFG1");
            transform.Find("Foreground2").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/HillsFG2");

            transform.Find("Foreground").gameObject.SetActive(true);
            transform.Find("Foreground2").gameObject.SetActive(true);

            transform.Find("ForegroundBacklayer").gameObject.SetActive(false);
            transform.Find("ForegroundBacklayer2").gameObject.SetActive(false);
        }
        else
        // LEVEL 110 - 330
        if (levelChunk < 3)
        {
            transform.Find("Background").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/Woods1");
            transform.Find("Background2").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/Woods2");

            transform.Find("Foreground").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/WoodsFG1");
            transform.Find("Foreground2").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/WoodsFG2");

            transform.Find("Foreground").gameObject.SetActive(true);
            transform.Find("Foreground2").gameObject.SetActive(true);

            transform.Find("ForegroundBacklayer").gameObject.SetActive(false);
            transform.Find("ForegroundBacklayer2").gameObject.SetActive(false);
        }
        else
        // LEVEL 330 - 550
        if (levelChunk < 5)
        {
            // The ship foreground stands still during scrolls and the back layers show behind it,
            // unlike every other set.
            seaLevel = true;

            transform.Find("Background").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/Sea1");
            transform.Find("Background2").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/Sea2");

            transform.Find("Foreground").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/Ship");
            transform.Find("Foreground2").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/Ship");

            transform.Find("Foreground").gameObject.SetActive(true);
            transform.Find("Foreground2").gameObject.SetActive(true);

            transform.Find("ForegroundBacklayer").gameObject.SetActive(true);
            transform.Find("ForegroundBacklayer2").gameObject.SetActive(true);
        }
        else
        // LEVEL 550-770
        if (levelChunk < 7)
        {
            // From ice onward only the backgrounds change, and both foreground layers and back
            // layers are hidden.
            seaLevel = false;
            transform.Find("Background").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/IceBG1");
            transform.Find("Background2").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/IceBG2");

            transform.Find("Foreground").gameObject.SetActive(false);
            transform.Find("Foreground2").gameObject.SetActive(false);

            transform.Find("ForegroundBacklayer").gameObject.SetActive(false);
            transform.Find("ForegroundBacklayer2").gameObject.SetActive(false);
        }
        else
        // LEVEL 770 - 1100
        if (levelChunk < 10)
        {
            seaLevel = false;
            transform.Find("Background").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/CastleBG1");
            transform.Find("Background2").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/CastleBG2");

            transform.Find("Foreground").gameObject.SetActive(false);
            transform.Find("Foreground2").gameObject.SetActive(false);

            transform.Find("ForegroundBacklayer").gameObject.SetActive(false);
            transform.Find("ForegroundBacklayer2").gameObject.SetActive(false);
        }
        else
        {
            seaLevel = false;
            transform.Find("Background").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/SpaceBG1");
            transform.Find("Background2").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("CombatBackgrounds/SpaceBG2");

            transform.Find("Foreground").gameObject.SetActive(false);
            transform.Find("Foreground2").gameObject.SetActive(false);

            transform.Find("ForegroundBacklayer").gameObject.SetActive(false);
            transform.Find("ForegroundBacklayer2").gameObject.SetActive(false);
        }
	}

    /// <summary>
    /// Starts the scroll to the next level: clears the attack trigger, sets the run trigger and
    /// raises movingToNextLevel so Update animates the backgrounds. The boss flag only writes to
    /// the log.
    /// </summary>
    void MoveToNextLevel(bool boss)
    {
        if (HeroAnimator != null)
        {
            HeroAnimator.ResetTrigger("Attack");

            // No Run trigger is set while Level is in chunk 2 (levels 220–329), so the hero keeps
            // its current animation there.
            if ((int)(Level / 110d) != 2)
            {
                HeroAnimator.SetTrigger("Run");
            }
        }

        secondsMovingToNextLevel = 0;
        if (boss)
        {
            Debug.Log("level " + (Level));
        }
        movingToNextLevel = true;
    }

    /// <summary>
    /// With auto progress off, kills no longer raise Level, and the player steps forward with the
    /// Next arrow.
    /// </summary>
    public void ClickAutoProgress()
    {
        SoundScript.PlayTap(3);
        autoProgressOn = !autoProgressOn;
        SetAutoText();
    }

    private void SetAutoText()
    {
        if (autoProgressOn)
        {
            transform.Find("UI").transform.Find("AutoButton").transform.Find("Text").transform.GetComponent<Text>().text = "Auto On";
        }
        else
        {
            transform.Find("UI").transform.Find("AutoButton").transform.Find("Text").transform.GetComponent<Text>().text = "Auto Off";
        }
    }

    /// <summary>
    /// Static price formulas growing with the square of the level: UpgradeStrengthCost(3) = 2 + 3 ×
    /// 3 × 4 = 38, and UpgradeWitCost(3) = 5 + 90 = 95.
    /// </summary>
    public static double UpgradeStrengthCost(double fromLevel)
    {
        return 2 + (fromLevel * fromLevel * 4);
    }
    public static double UpgradeSpeedCost(double fromLevel)
    {
        return 5 + (fromLevel * fromLevel * 4);
    }
    public static double UpgradeStaminaCost(double fromLevel)
    {
        return 5 + (fromLevel * fromLevel * 4);
    }
    public static double UpgradeWitCost(double fromLevel)
    {
        return 5 + (fromLevel * fromLevel * 10);
    }
    public static double UpgradeLuckCost(double fromLevel)
    {
        return 5 + (fromLevel * fromLevel * 4);
    }

    /// <summary>
    /// Recomputes every derived stat from purchased levels, ascension bonuses, the achievement
    /// multiplier, the character and the gear, then rewrites the stat, cost and skill labels, the
    /// equipment display and the shines. Any change to a level, item, character or achievement
    /// count must be followed by this call.
    /// </summary>
    public void SetValues()
    {
        CombatScript.ValuesInitialized = true;

        // Damage per swing is (Strength + bonus) × achievement multiplier, doubled by the global
        // double-damage flag, times the weapon modifier, and doubled again for hero 2. Strength 5,
        // no bonus, multiplier 1.6 and no weapon give 8, or 16 for hero 2.
        DPS = StrengthLevel + GlobalData.CombatAscendBonusStrength[CharIndex];
        DPS *= AchievementMultiplier;

        if (GlobalData.CombatDoubleDamage)
        {
            DPS *= 2;
        }

        if (Weapon != null)
        {
            DPS *= Weapon.DamageModifier();
        }

        if (CharIndex == 2)
        {
            DPS *= 2;
        }

        // Speed
        SPS = 1 + ((SpeedLevel + GlobalData.CombatAscendBonusSpeed[CharIndex] - ((StrengthLevel + StaminaLevel) / 2)) * 0.1);
        // SPS is 1 + 0.1 × (Speed + bonus − (Strength + Stamina) / 2), so Strength and Stamina
        // slow the swings: Speed 3, Strength 5 and Stamina 3 give 1 + 0.1 × (3 − 4) = 0.9. Without
        // any Speed, SPS is 0 and auto swings stop; otherwise it is clamped to 0.5–2.
        if (SpeedLevel + GlobalData.CombatAscendBonusSpeed[CharIndex] < 1)
        {
            SPS = 0;
        }
        else
        {
            if (SPS > 2)
            {
                SPS = 2;
            }
            else
            if (SPS < 0.5)
            {
                SPS = 0.5;
            }
        }

        // Applied after the clamp, so hero 1 ranges from 1 to 4 swings per second, and stays at 0
        // without Speed.
        if(CharIndex == 1)
        {
            SPS *= 2;
        }

        // Stamina
        BossTimeMultiplier = 1 + ((StaminaLevel + GlobalData.CombatAscendBonusStamina[CharIndex]) * 0.1);

        // boss time x2 for knight
        if (CharIndex == 2)
        {
            BossTimeMultiplier *= 2;
        }

        // Boss time is 1 + 0.1 × (Stamina + bonus), doubled for hero 2 and scaled by the shield.
        // Stamina 1 with no bonus or shield gives 1.1, so a 30-second boss allows 33 seconds.
        if (Shield != null)
        {
            BossTimeMultiplier *= Shield.BossTimeModifier();
        }

        // Crit chance in percent grows with the square root of Luck + bonus: 16 gives 4%, and the
        // 50% cap is reached at 2500.
        CritChance = Math.Sqrt(LuckLevel + GlobalData.CombatAscendBonusLuck[CharIndex]);
        if (CritChance > 50)
        {
            CritChance = 50;
        }

        if (Helmet != null)
        {
            // A helmet's modifier replaces the default factor of 2 rather than adding to it.
            CritMultiplier = Helmet.CritDamageBonusModifier();
        }
        else
        {
            CritMultiplier = 2;
        }

        XPMultiplier = 1 + ((WitLevel + GlobalData.CombatAscendBonusWit[CharIndex]) * 0.2);

        // Costs use only the purchased levels, without ascension bonuses. Strength 4 costs 2 + 32
        // × 4 = 130; Wit grows with the fourth power, so Wit 2 costs 5 + 16 × 8 = 133; Speed and
        // Luck at level 0 cost 5.
        CostStrength = 2 + (Math.Pow(StrengthLevel, 2.5) * 4);
        CostSpeed = 5 + (Math.Pow(SpeedLevel, 2.5) * 4);
        CostWit = 5 + (Math.Pow(WitLevel, 4) * 8);
        CostLuck = 5 + (Math.Pow(LuckLevel, 2.5) * 4);
        CostStamina = 5 + (Math.Pow(StaminaLevel, 2.5) * 4);

        StrengthText.text = IdleNumber.StringVersionA(DPS) + " DMG";
        SpeedText.text = IdleNumber.StringVersionA(SPS) + "/sec";
        StaminaText.text = "Boss Time: x" + IdleNumber.StringVersionA(BossTimeMultiplier);
        WitText.text = "XP Mult: " + IdleNumber.StringVersionA(XPMultiplier);
        LuckText.text = "Crit Chance: " + IdleNumber.StringVersionA(CritChance) + "%";

        StrengthLvlUpText.text = IdleNumber.StringVersionA(CostStrength) + " XP";
        SpeedLvlUpText.text = IdleNumber.StringVersionA(CostSpeed) + " XP";
        WitLvlUpText.text = IdleNumber.StringVersionA(CostWit) + " XP";
        StaminaLvlUpText.text = IdleNumber.StringVersionA(CostStamina) + " XP";
        LuckLvlUpText.text = IdleNumber.StringVersionA(CostLuck) + " XP";

        // Level labels show the purchased level plus the ascension bonus.
        StrengthCurrLevelText.text = IdleNumber.StringVersionA(StrengthLevel + GlobalData.CombatAscendBonusStrength[CharIndex]).ToString();
        SpeedCurrLevelText.text = IdleNumber.StringVersionA(SpeedLevel + GlobalData.CombatAscendBonusSpeed[CharIndex]).ToString();
        WitCurrLevelText.text = IdleNumber.StringVersionA(WitLevel + GlobalData.CombatAscendBonusWit[CharIndex]).ToString();
        StamCurrLevelText.text = IdleNumber.StringVersionA(StaminaLevel + GlobalData.CombatAscendBonusStamina[CharIndex]).ToString();
        LuckCurrLevelText.text = IdleNumber.StringVersionA(LuckLevel + GlobalData.CombatAscendBonusLuck[CharIndex]).ToString();

        CombatScript.SetXPText();

        SetSkillText();

        // The hero's equipment images are only assigned once a hero has been created. Before that,
        // the equipment display is skipped. The shield image is the one every hero has.
        if (ShieldImage != null)
        {
            SetEquipment();
        }

        // Shines are refreshed last so they compare XP against the costs just computed.
        SetButtonColors();

        // Keeps the per-character record of the highest total stat level, bonuses included; it
        // only ever rises here.
        if (StrengthLevel + SpeedLevel + StaminaLevel + WitLevel + LuckLevel + GlobalData.CombatAscendBonusStrength[CharIndex] + GlobalData.CombatAscendBonusSpeed[CharIndex] + GlobalData.CombatAscendBonusStamina[CharIndex] + GlobalData.CombatAscendBonusWit[CharIndex] + GlobalData.CombatAscendBonusLuck[CharIndex] > GlobalData.HighCombatTotalLevel[CharIndex])
        {
            GlobalData.HighCombatTotalLevel[CharIndex] = StrengthLevel + SpeedLevel + StaminaLevel + WitLevel + LuckLevel + GlobalData.CombatAscendBonusStrength[CharIndex] + GlobalData.CombatAscendBonusSpeed[CharIndex] + GlobalData.CombatAscendBonusStamina[CharIndex] + GlobalData.CombatAscendBonusWit[CharIndex] + GlobalData.CombatAscendBonusLuck[CharIndex];
        }
    }

    /// <summary>
    /// Plays the pop animation on one equipment slot from its start: 1 weapon, 2 shield, 3 armor, 4
    /// helmet; any other value does nothing. It is static and relies on the slot transforms cached
    /// in Awake.
    /// </summary>
    public static void ShowEquipmentPop(int index)
    {
        if (index == 1)
        {
            WeaponItem.GetComponent<Animator>().Play("CombatEquipmentPop",0, 0);
        }
        else
        if (index == 2)
        {
            ShieldItem.GetComponent<Animator>().Play("CombatEquipmentPop", 0, 0);
        }
        else
        if (index == 3)
        {
            ArmorItem.GetComponent<Animator>().Play("CombatEquipmentPop", 0, 0);
        }
        else
        if (index == 4)
        {
            HelmetItem.GetComponent<Animator>().Play("CombatEquipmentPop", 0, 0);
        }
    }

    /// <summary>
    /// Opens the shared popup with the weapon's sprite, tint, name, bonus, material and damage
    /// modifier; an empty slot only plays the tap sound. Viewing a new weapon clears its pending
    /// flag, and SetEquipment then hides the sparkle.
    /// </summary>
    public void ClickWeapon()
    {
        SoundScript.PlayTap(3);
        if (Weapon == null)
        {
            return;
        }

        EquipmentPopup.gameObject.SetActive(true);
        EquipmentPopup.GetComponent<Animator>().Play("EquipmentPopup", -1, 0);
        EquipmentPopup.Find("Image").GetComponent<Image>().sprite = Weapon.ItemSprite();
        EquipmentPopup.Find("Image").GetComponent<Image>().color = Weapon.metal.Color;
        EquipmentPopup.Find("Name").GetComponent<TextMeshProUGUI>().text = Weapon.Name;
        EquipmentPopup.Find("Bonus").GetComponent<TextMeshProUGUI>().text = "Bonus: +" + Weapon.bonus;
        EquipmentPopup.Find("Material").GetComponent<TextMeshProUGUI>().text = "Material: " + Weapon.metal.Name;
        EquipmentPopup.Find("Tier").GetComponent<TextMeshProUGUI>().text = "DMG MODIFIER: x" + IdleNumber.StringVersionA(Weapon.DamageModifier());

        if (NewWeaponPending == true)
        {
            NewWeaponPending = false;
            SetEquipment();
        }
    }

    /// <summary>
    /// Same popup flow as ClickWeapon, showing the armor's XP multiplier.
    /// </summary>
    public void ClickArmor()
    {
        SoundScript.PlayTap(3);
        if (Armor == null)
        {
            return;
        }

        EquipmentPopup.gameObject.SetActive(true);
        EquipmentPopup.GetComponent<Animator>().Play("EquipmentPopup", -1, 0);
        EquipmentPopup.Find("Image").GetComponent<Image>().sprite = Armor.ItemSprite();
        EquipmentPopup.Find("Name").GetComponent<TextMeshProUGUI>().text = Armor.Name;
        EquipmentPopup.Find("Bonus").GetComponent<TextMeshProUGUI>().text = "Bonus: +" + Armor.bonus;
        EquipmentPopup.Find("Material").GetComponent<TextMeshProUGUI>().text = "Material: " + Armor.metal.Name;
        EquipmentPopup.Find("Tier").GetComponent<TextMeshProUGUI>().text = "XP MULTIPLIER: x" + IdleNumber.StringVersionA(Armor.XPMultiplier());

        if (NewArmorPending)
        {
            NewArmorPending = false;
            SetEquipment();
        }
    }

    /// <summary>
    /// Same popup flow, showing the shield's boss time modifier.
    /// </summary>
    public void ClickShield()
    {
        SoundScript.PlayTap(3);
        if (Shield == null)
        {
            return;
        }

        EquipmentPopup.gameObject.SetActive(true);
        EquipmentPopup.GetComponent<Animator>().Play("EquipmentPopup", -1, 0);
        EquipmentPopup.Find("Image").GetComponent<Image>().sprite = Shield.ItemSprite();
        EquipmentPopup.Find("Image").GetComponent<Image>().color = Shield.metal.Color;
        EquipmentPopup.Find("Name").GetComponent<TextMeshProUGUI>().text = Shield.Name;
        EquipmentPopup.Find("Bonus").GetComponent<TextMeshProUGUI>().text = "Bonus: +" + Shield.bonus;
        EquipmentPopup.Find("Material").GetComponent<TextMeshProUGUI>().text = "Material: " + Shield.metal.Name;
        EquipmentPopup.Find("Tier").GetComponent<TextMeshProUGUI>().text = "Boss Time: x" + IdleNumber.StringVersionA(Shield.BossTimeModifier());

        if (NewShieldPending)
        {
            NewShieldPending = false;
            SetEquipment();
        }
    }

    /// <summary>
    /// Same popup flow, showing the helmet's crit damage factor.
    /// </summary>
    public void ClickHelmet()
    {
        SoundScript.PlayTap(3);
        if (Helmet == null)
        {
            return;
        }

        EquipmentPopup.gameObject.SetActive(true);
        EquipmentPopup.GetComponent<Animator>().Play("EquipmentPopup", -1, 0);
        EquipmentPopup.Find("Image").GetComponent<Image>().sprite = Helmet.ItemSprite();
        EquipmentPopup.Find("Image").GetComponent<Image>().color = Helmet.metal.Color;
        EquipmentPopup.Find("Name").GetComponent<TextMeshProUGUI>().text = Helmet.Name;
        EquipmentPopup.Find("Bonus").GetComponent<TextMeshProUGUI>().text = "Bonus: +" + Helmet.bonus;
        EquipmentPopup.Find("Material").GetComponent<TextMeshProUGUI>().text = "Material: " + Helmet.metal.Name;
        EquipmentPopup.Find("Tier").GetComponent<TextMeshProUGUI>().text = "Crit Dmg: x" + IdleNumber.StringVersionA(Helmet.CritDamageBonusModifier());

        if (NewHelmetPending)
        {
            NewHelmetPending = false;
            SetEquipment();
        }
    }

    /// <summary>
    /// Writes each skill button's label and shine from its state. An active skill shows seconds
    /// left, a zero cooldown shows READY, and otherwise the cooldown shows in whole seconds. Locked
    /// skills show their price and shine only when XP covers it. Update calls this every frame once
    /// any skill is unlocked.
    /// </summary>
    private void SetSkillText()
    {
        if (AutoSkillUnlocked)
        {
            DMGSkillButton.gameObject.SetActive(true);
            if (AutoSkillActive)
            {
                // The cast to int truncates, so 14.9 seconds left shows as 14s.
                AutoSkillText.text = "Auto Tap\nActive\n(" + (int)SecondsAutoSkillLeft + "s)";
                AutoSkillShine.gameObject.SetActive(true);
            }
            else
            if (SecondsAutoSkillCooldown <= 0)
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
            // Until a skill is unlocked, its shine means "affordable" rather than "ready", and
            // goes out if XP drops below the price.
            if (XP >= 100)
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
            else
            if (SecondsTripleDamageCooldown <= 0)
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
            else
            if (SecondsDoubleXPCooldown <= 0)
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
    /// A locked skill priced at 100 XP is bought on the first affordable click. Once bought, a
    /// click while ready starts 15 seconds of auto tapping and counts a skill use. Clicks while it
    /// is active or cooling down return before the labels refresh.
    /// </summary>
    public void ClickAutoTapSkill()
    {
        SoundScript.PlayBloop(3);
        if (AutoSkillUnlocked)
        {
            if (AutoSkillActive || SecondsAutoSkillCooldown > 0)
            {
                return;
            }
            else
            {
                AddSkillCount();
                AutoSkillActive = true;
                SecondsAutoSkillLeft = 15;
            }
        }
        else
        if (XP >= 100)
        {
            // XP is spent directly rather than through AddXP, so the run XP total used by
            // SetButtons is unchanged; the shines are rechecked because XP dropped.
            XP -= 100;
            AutoSkillUnlocked = true;
            CombatScript.SetXPText();
            SetButtonColors();
        }
        SetSkillText();
    }

    /// <summary>
    /// Same pattern as the auto skill: 10,000 XP to unlock, and 30 seconds of triple damage per
    /// use.
    /// </summary>
    public void ClickTripleDamageSkill()
    {
        SoundScript.PlayBloop(3);
        if (TripleDamageSkillUnlocked)
        {
            if (TripleDamageActive || SecondsTripleDamageCooldown > 0)
            {
                return;
            }
            else
            {
                AddSkillCount();
                TripleDamageActive = true;
                SecondsTripleDamageLeft = 30;
            }
        }
        else
        if (XP >= 10000)
        {
            XP -= 10000;
            TripleDamageSkillUnlocked = true;
            CombatScript.SetXPText();
            SetButtonColors();
        }
        SetSkillText();
    }

    /// <summary>
    /// Same pattern: 1,000,000 XP to unlock, and 60 seconds of doubled kill XP per use.
    /// </summary>
    public void ClickDoubleXPSkill()
    {
        SoundScript.PlayBloop(3);        
        if (DoubleXPSkillUnlocked)
        {
            if (DoubleXPActive || SecondsDoubleXPCooldown > 0)
            {
                return;
            }
            else
            {
                AddSkillCount();
                DoubleXPActive = true;
                SecondsDoubleXPLeft = 60;
            }
        }
        else
        if (XP >= 1000000)
        {
            XP -= 1000000;
            DoubleXPSkillUnlocked = true;
            CombatScript.SetXPText();
            SetButtonColors();
        }
        SetSkillText();
    }

    /// <summary>
    /// Holds the previous enemy's prefab at the moment SetNewEnemy destroys it.
    /// </summary>
    private GameObject PrevoiusEnemy;

    public static bool MapOn;

    /// <summary>
    /// Replaces the enemy with a new one for the current Level. It destroys the old prefab, resets
    /// progress, builds an Enemy, instantiates its prefab under the Enemy holder and caches its
    /// Animator for Swing. Level must be set before the call; stats and labels are refreshed at the
    /// end.
    /// </summary>
    private void SetNewEnemy()
    {  
        if (CurrentEnemy != null)
        {
            PrevoiusEnemy = CurrentEnemy.CurrentPrefab;
            Destroy(PrevoiusEnemy);
        }

        CurrentEnemyProgress = 0;
        CurrentEnemy = new Enemy(Level);

        GameObject prefab = Instantiate(CurrentEnemy.GetPrefab());
        // Passing false keeps the prefab's local layout inside the UI holder instead of preserving
        // its world position.
        prefab.transform.SetParent(EnemyTransform, false);
        Enemy.SetModifications(CurrentEnemy, prefab);
        CurrentEnemy.CurrentPrefab = prefab;
        CurrentEnemy.animator = CurrentEnemy.CurrentPrefab.transform.GetComponent<Animator>();

        LevelText.text = "LVL: " + CurrentEnemy.LevelText();

        // Only a boss resets the boss clock; for other enemies secondsOnBoss is not read.
        if (CurrentEnemy.isBoss)
        {
            secondsOnBoss = 0;
        }

        SetValues();
        SetEnemyText();
        SetBossTimerText();
    }

    /// <summary>
    /// Shows damage dealt over MAXHP, such as 45 / 120, and the enemy's name; BeatEnemy blanks the
    /// name on a kill.
    /// </summary>
    private void SetEnemyText()
    {
        CombatProgressText.text = IdleNumber.StringVersionC(CurrentEnemyProgress) + " / " + IdleNumber.StringVersionC(CurrentEnemy.MAXHP);
        EnemyNameText.text = CurrentEnemy.Name;
    }

    /// <summary>
    /// Shows time left as base time × BossTimeMultiplier − secondsOnBoss, floored at 0; base 30,
    /// multiplier 1.1 and 10 seconds spent leave 23 seconds. Non-boss enemies clear the text.
    /// </summary>
    private void SetBossTimerText()
    {
        if (CurrentEnemy.isBoss)
        {
            CombatTimerText.text = IdleNumber.FormatTime(Math.Max(0, (CurrentEnemy.baseSecondsForBoss * BossTimeMultiplier) - secondsOnBoss));
        }
        else
        {
            CombatTimerText.text = string.Empty;
        }
    }

    /// <summary>
    /// Copies the four equipment slots onto the hero sprites and the slot icons, tinting by metal
    /// color and lighting sparkles for pending items. Hero 2's prefab has only a shield image, so
    /// the hand, helmet and cape images are left alone for it. It is static and needs the
    /// references from Awake and SetHeroObjects.
    /// </summary>
    public static void SetEquipment()
    {
        if (Weapon != null)
        {
            WeaponText.text = "DMG: x" + IdleNumber.StringVersionA(Weapon.DamageModifier());
            if (CharIndex != 2)
            {
                WeaponImage.GetComponent<Image>().sprite = Weapon.EquippedItemSprite();
                WeaponImage.GetComponent<Image>().color = Weapon.metal.Color;
            }
            WeaponItemImage.gameObject.SetActive(true);
            WeaponItemImage.GetComponent<Image>().sprite = Weapon.ItemSprite();
            WeaponItemImage.GetComponent<Image>().color = Weapon.metal.Color;
            if (NewWeaponPending)
            {
                WeaponSparkle.gameObject.SetActive(true);
            }
            else
            {
                WeaponSparkle.gameObject.SetActive(false);
            }
        }
        else
        {
            if (CharIndex != 2)
            {
                WeaponImage.GetComponent<Image>().sprite = EmptyWeaponSprite;
            }
            WeaponItemImage.GetComponent<Image>().sprite = null;
            WeaponItemImage.gameObject.SetActive(false);
            WeaponText.text = "No Wpn";

            // For an empty weapon slot, hero 1's hand image is made fully transparent, while hero
            // 0 shows the empty-hand sprite in white.
            if (CharIndex == 1)
            {
                WeaponImage.GetComponent<Image>().color = Color.clear;
            }
            else
            if (CharIndex != 2)
            {
                WeaponImage.GetComponent<Image>().color = Color.white;
            }
        }

        if (Armor != null)
        {
            ArmorText.text = "XP: x" + IdleNumber.StringVersionA(Armor.XPMultiplier());
            ArmorItemImage.gameObject.SetActive(true);
            ArmorItemImage.GetComponent<Image>().sprite = Armor.ItemSprite();
            if (CharIndex != 2)
            {
                CapeImage.gameObject.SetActive(true);
            }

            if (NewArmorPending)
            {
                ArmorSparkle.gameObject.SetActive(true);
            }
            else
            {
                ArmorSparkle.gameObject.SetActive(false);
            }
        }
        else
        {
            ArmorItemImage.GetComponent<Image>().sprite = null;
            ArmorItemImage.gameObject.SetActive(false);
            ArmorText.text = "No Armr";
            if (CharIndex != 2)
            {
                CapeImage.gameObject.SetActive(false);
            }
        }

        if (Shield != null)
        {
            ShieldText.text = "Boss Time: x" + IdleNumber.StringVersionA(Shield.BossTimeModifier());
            ShieldImage.GetComponent<Image>().sprite = Shield.EquippedItemSprite();
            ShieldItemImage.gameObject.SetActive(true);
            ShieldItemImage.GetComponent<Image>().sprite = Shield.ItemSprite();

            ShieldImage.GetComponent<Image>().color = Shield.metal.Color;
            ShieldItemImage.GetComponent<Image>().color = Shield.metal.Color;

            if (NewShieldPending)
            {
                ShieldSparkle.gameObject.SetActive(true);
            }
            else
            {
                ShieldSparkle.gameObject.SetActive(false);
            }

            // Hero 2 shows its shield image only while a shield is equipped, switching alpha
            // between 1 and 0; for it the metal tint set above is replaced by white.
            if (CharIndex == 2)
            {
                ShieldImage.GetComponent<Image>().color = new Color(1, 1, 1, 1);
            }
        }
        else
        {
            ShieldImage.GetComponent<Image>().sprite = EmptyShieldSprite;
            ShieldItemImage.GetComponent<Image>().sprite = null;
            ShieldItemImage.gameObject.SetActive(false);
            ShieldText.text = "No Shld";

            if (CharIndex == 2)
            {
                ShieldImage.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            }
        }

        if (Helmet != null)
        {
            if (CharIndex != 2)
            {
                HelmetImage.gameObject.SetActive(true);
            }
            HelmetText.text = "Crit DMG: x" + IdleNumber.StringVersionA(Helmet.CritDamageBonusModifier());
            if (CharIndex != 2)
            {
                HelmetImage.GetComponent<Image>().sprite = Helmet.EquippedItemSprite();
                HelmetImage.GetComponent<Image>().color = Helmet.metal.Color;
            }
            HelmetItemImage.gameObject.SetActive(true);
            HelmetItemImage.GetComponent<Image>().sprite = Helmet.ItemSprite();
            HelmetItemImage.GetComponent<Image>().color = Helmet.metal.Color;

            if (NewHelmetPending)
            {
                HelmetSparkle.gameObject.SetActive(true);
            }
            else
            {
                HelmetSparkle.gameObject.SetActive(false);
            }
        }
        else
        {
            if (CharIndex != 2)
            {
                HelmetImage.gameObject.SetActive(false);
            }
            HelmetItemImage.GetComponent<Image>().sprite = null;
            HelmetItemImage.gameObject.SetActive(false);
            HelmetText.text = "No Hlmt";
        }
    }

    /// <summary>
    /// Starts a new run with the chosen hero: swaps the hero, counts the ascension, resets stats,
    /// skills, XP, gear and Level, then respawns the enemy and refreshes the scene. Ascension
    /// bonuses and achievement data persist in GlobalData. The hero is swapped first, so the later
    /// SetValues and SetEquipment reach the new prefab's images.
    /// </summary>
    public void Ascend(int chosenCharacter)
    {
        SetCharacter(chosenCharacter);

        GlobalData.CombatAscensions++;
        // The global double-damage flag lasts only until the next ascension.
        GlobalData.CombatDoubleDamage = false;

        enemyDelayed = false;

        StrengthLevel = 1;
        SpeedLevel = 0;
        StaminaLevel = 1;
        WitLevel = 1;
        LuckLevel = 0;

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

        CharIndex = chosenCharacter;       

        Weapon = null;
        Armor = null;
        Helmet = null;
        Shield = null;

        Level = 1;

        // Level is reset before the respawn so SetNewEnemy builds a level-1 enemy. The background
        // reload bypasses the chunk check because the old level may have been in any chunk.
        Destroy(CurrentEnemy.CurrentPrefab);
        
        SetNewEnemy();
        SetValues();
        CombatScript.SetXPText();
        SetSkillText();
        SetLevelBackgrounds(1, true);
        CheckCombatAchievements(false);

        // These counts match the five ascension thresholds that CheckCombatAchievements counts
        // (>0, >4, >24, >99, >999).
        if (GlobalData.CombatAscensions == 1 || GlobalData.CombatAscensions == 5
            || GlobalData.CombatAscensions == 25 || GlobalData.CombatAscensions == 100 
            || GlobalData.CombatAscensions == 1000)
        {
            ShowAchievementAnimation();
            GlobalFunctions.ShowAchievementMessage(3, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(GlobalData.CombatAscensions) + " Combat Ascensions!");
        }
    }

    /// <summary>
    /// Buys one Strength level when XP covers the current cost; SetValues then recomputes damage
    /// and the next price and refreshes the XP label. Otherwise a floating text shows the present
    /// damage. The other four upgrade methods follow the same pattern.
    /// </summary>
    public void ClickUpgradeStrength()
    {
        SoundScript.PlayBloop(3);
        if (XP >= CostStrength)
        {
            XP -= CostStrength;
            StrengthLevel++;
            SetValues();
            GlobalFunctions.ShowFloatingText(StrengthButton, "DMG +1", Color.yellow, 2.5f);
        }
        else
        {
            GlobalFunctions.ShowFloatingText(StrengthButton, "Damage: " + DPS, Color.white, 2.5f);
        }
    }

    /// <summary>
    /// Buying Speed also moves SPS, which weighs Speed against the mean of Strength and Stamina.
    /// </summary>
    public void ClickUpgradeSpeed()
    {
        SoundScript.PlayBloop(3);
        if (XP >= CostSpeed)
        {
            XP -= CostSpeed;
            SpeedLevel++;
            SetValues();
            GlobalFunctions.ShowFloatingText(SpeedButton, "+ Auto-Tap Speed", Color.yellow, 2.5f);
        }
        else
        {
            GlobalFunctions.ShowFloatingText(SpeedButton,"Swings Per Second: " + SPS, Color.white, 2.5f);
        }
    }

    public void ClickUpgradeStamina()
    {
        SoundScript.PlayBloop(3);
        if (XP >= CostStamina)
        {
            XP -= CostStamina;
            StaminaLevel++;
            SetValues();
            GlobalFunctions.ShowFloatingText(StaminaButton, "Boss Time Up", Color.yellow, 2.5f);
        }
        else
        {
            GlobalFunctions.ShowFloatingText(StaminaButton, "Boss Time: x" + BossTimeMultiplier, Color.white, 2.5f);
        }
    }

    public void ClickUpgradeWit()
    {
        SoundScript.PlayBloop(3);
        if (XP >= CostWit)
        {
            XP -= CostWit;
            WitLevel++;
            SetValues();
            GlobalFunctions.ShowFloatingText(WitButton, "+ XP%", Color.yellow, 2.5f);
		}
        else
        {
            GlobalFunctions.ShowFloatingText(WitButton, "XP Multiplier: x" + XPMultiplier, Color.white, 2.5f);
        }
    }

    public void ClickUpgradeLuck()
    {
        SoundScript.PlayBloop(3);
        if (XP >= CostLuck)
        {
            XP -= CostLuck;
            LuckLevel++;
            SetValues();
            GlobalFunctions.ShowFloatingText(LuckButton, "+ Critical Hit %", Color.yellow, 2.5f);
        }
        else
        {
            GlobalFunctions.ShowFloatingText(LuckButton, "Critical Hit Chance: " + CritChance + "%", Color.white, 2.5f);
        }
    }

    /// <summary>
    /// Hold-to-repeat state: the Hold methods record which stat buttons are down, and Update
    /// repeats their upgrades after a 0.5-second hold. All five buttons share one held-time
    /// counter.
    /// </summary>
    private bool HoldingStrength = false;
    private bool HoldingSpeed = false;
    private bool HoldingStamina = false;
    private bool HoldingLuck = false;
    private bool HoldingWits = false;
    private float HoldButtonSecondsHeld = 0;
    private float HoldButtonSecondsSinceAdd = 0;

    /// <summary>
    /// Called with true on press and false on release. Release zeroes the held time, which stops
    /// the repeat in Update.
    /// </summary>
    public void HoldStrength(bool down)
    {
        if (! down)
        {
            HoldButtonSecondsHeld = 0;
        }
        HoldingStrength = down;
    }

    public void HoldSpeed(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0;
        }
        HoldingSpeed = down;
    }

    public void HoldStamina(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0;
        }
        HoldingStamina = down;
    }

    public void HoldLuck(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0;
        }
        HoldingLuck = down;
    }

    public void HoldWits(bool down)
    {
        if (!down)
        {
            HoldButtonSecondsHeld = 0;
        }
        HoldingWits = down;
    }

    /// <summary>
    /// Steps forward one level only when that level has been reached before; the background check
    /// is given the level just left.
    /// </summary>
    public void ClickNextLevel()
    {
        SoundScript.PlayTap(3);
        if (HighestLevel > Level)
        {
            Destroy(CurrentEnemy.CurrentPrefab);
            ++Level;
            SetNewEnemy();
            SetButtons();

            SetLevelBackgrounds(Level - 1, false);
        }
    }

    /// <summary>
    /// Steps back one level, never below 1, and gives the background check the level just left.
    /// </summary>
    public void ClickLastLevel()
    {
        SoundScript.PlayTap(3);
        if (Level <= 1)
            return;

        Destroy(CurrentEnemy.CurrentPrefab);
        --Level;
        SetNewEnemy();
        SetButtons();

        SetLevelBackgrounds(Level + 1, false);
    }

    /// <summary>
    /// Ignored during an ascension, a scroll or the post-kill delay. It counts the tap and, at 100,
    /// 1000, 5000, 20000 and 100000 taps, the counts matching the tap tiers, announces the
    /// achievement before swinging.
    /// </summary>
    public void Tap()
    {
        if (AscendScript.CombatAscending) { return; }

        if (!movingToNextLevel && ! enemyDelayed)
        {            
            GlobalData.CombatClicks++;
            if (GlobalData.CombatClicks == 100 || GlobalData.CombatClicks == 1000 || GlobalData.CombatClicks == 5000 || GlobalData.CombatClicks == 20000 || GlobalData.CombatClicks == 100000)
            {
                CheckCombatAchievements(false);
                ShowAchievementAnimation();
                GlobalFunctions.ShowAchievementMessage(3, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(GlobalData.CombatClicks) + " Combat Taps!");
            }
            Swing();
        }
    }

    /// <summary>
    /// Damage multiplier from unlocked achievements, 1 + 0.2 per tier; set by
    /// CheckCombatAchievements and applied in SetValues.
    /// </summary>
    private double AchievementMultiplier = 1;

    /// <summary>
    /// Claims one achievement reward for a panel row: it adds 5 trigems, then adds the highest tier
    /// in that row that is reached but not yet claimed to the claimed names. Rows are 1 enemy
    /// types, 2 taps, 3 ascensions, 4 damage, 5 total kills, 6 skill uses and 7 levels. The panel
    /// is rebuilt so the claim button hides when nothing is left.
    /// </summary>
    public void TapAchievementRewardButton(int index)
    {
        GlobalData.TriGems += 5;
        GlobalFunctions.ShowAchievementMessage(3, transform.Find("UI").transform, "+5 Trigems Rewarded!");

        if (index == 3)
        {
            // The else-if chain claims the top eligible tier first, so a player with 30 ascensions
            // claims tier 3, then 2, then 1 on successive presses.
            if (GlobalData.CombatAscensions > 999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Ascension 5"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Ascension 5");
            }
            else
            if (GlobalData.CombatAscensions > 99 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Ascension 4"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Ascension 4");
            }
            else
            if (GlobalData.CombatAscensions > 24 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Ascension 3"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Ascension 3");
            }
            else
            if (GlobalData.CombatAscensions > 4 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Ascension 2"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Ascension 2");
            }
            else
            if (GlobalData.CombatAscensions > 0 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Ascension 1"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Ascension 1");
            }
        }
        else if (index == 2)
        {
            if (GlobalData.CombatClicks > 99999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Tap 5"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Tap 5");
            }
            else
            if (GlobalData.CombatClicks > 19999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Tap 4"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Tap 4");
            }
            else
            if (GlobalData.CombatClicks > 4999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Tap 3"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Tap 3");
            }
            else
            if (GlobalData.CombatClicks > 999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Tap 2"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Tap 2");
            }
            else
            if (GlobalData.CombatClicks > 99 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Tap 1"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Tap 1");
            }
        }
        else if (index == 6)
        {
            if (GlobalData.TimesCombatSkillsUsed > 49999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Skill 5"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Skill 5");
            }
            else
            if (GlobalData.TimesCombatSkillsUsed > 4999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Skill 4"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Skill 4");
            }
            else
            if (GlobalData.TimesCombatSkillsUsed > 499 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Skill 3"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Skill 3");
            }
            else
            if (GlobalData.TimesCombatSkillsUsed > 74 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Skill 2"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Skill 2");
            }
            else
            if (GlobalData.TimesCombatSkillsUsed > 4 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Skill 1"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Skill 1");
            }
        }
        else if (index == 1)
        {
            int types = GlobalData.CombatCountTypes.Count;
            if (types > 34 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Types 5"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Types 5");
            }
            else
            if (types > 24 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Types 4"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Types 4");
            }
            else
            if (types > 14 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Types 3"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Types 3");
            }
            else
            if (types > 7 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Types 2"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Types 2");
            }
            else
            if (types > 2 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Types 1"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Types 1");
            }
        }
        else if (index == 5)
        {
            // Total kills are the sum of all per-type counts.
            double count = 0;
            foreach (double b in GlobalData.CombatCounts)
            {
                count += b;
            }

            if (count > 999999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Count 5"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Count 5");
            }
            else
            if (count > 99999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Count 4"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Count 4");
            }
            else
            if (count > 9999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Count 3"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Count 3");
            }
            else
            if (count > 999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Count 2"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Count 2");
            }
            else
            if (count > 99 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Count 1"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Count 1");
            }
        }
        else if (index == 4)
        {
            if (GlobalData.AllTimeHighCombatDPS > 99999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat DPS 5"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat DPS 5");
            }
            else
            if (GlobalData.AllTimeHighCombatDPS > 9999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat DPS 4"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat DPS 4");
            }
            else
            if (GlobalData.AllTimeHighCombatDPS > 999 && !GlobalData.AchievementsUnlockedNames.Contains("Combat DPS 3"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat DPS 3");
            }
            else
            if (GlobalData.AllTimeHighCombatDPS > 99 && !GlobalData.AchievementsUnlockedNames.Contains("Combat DPS 2"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat DPS 2");
            }
            else
            if (GlobalData.AllTimeHighCombatDPS > 9 && !GlobalData.AchievementsUnlockedNames.Contains("Combat DPS 1"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat DPS 1");
            }
        }
        else if (index == 7)
        {
            if (GlobalData.AllTimeHighCombatLevel > 11000 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Level 5"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Level 5");
            }
            else
            if (GlobalData.AllTimeHighCombatLevel > 5500 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Level 4"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Level 4");
            }
            else
            if (GlobalData.AllTimeHighCombatLevel > 1100 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Level 3"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Level 3");
            }
            else
            if (GlobalData.AllTimeHighCombatLevel > 550 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Level 2"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Level 2");
            }
            else
            if (GlobalData.AllTimeHighCombatLevel > 110 && !GlobalData.AchievementsUnlockedNames.Contains("Combat Level 1"))
            {
                GlobalData.AchievementsUnlockedNames.Add("Combat Level 1");
            }
        }

        SetAchievementPanel();
    }

    // click store
    public static bool StoreOpen = false;

    /// <summary>
    /// Toggles the store panel; its data is set on both opening and closing, while the settings
    /// panel below is set only when it opens.
    /// </summary>
    public void ClickStore()
    {
        SoundScript.PlayTap(3);
        StoreOpen = !StoreOpen;
        transform.Find("UI/Store").gameObject.SetActive(StoreOpen);
        transform.Find("UI/Store").GetComponent<StoreScript>().SetData(3);
    }

    // click settings
    public static bool SettingsOpen = false;

    public void ClickSettings()
    {
        SoundScript.PlayTap(3);
        SettingsOpen = !SettingsOpen;
        transform.Find("UI/Settings").gameObject.SetActive(SettingsOpen);
        if (SettingsOpen)
        {
            transform.Find("UI/Settings").GetComponent<SettingsScript>().SetData(3);
        }
    }

    /// <summary>
    /// Set when an achievement is announced and cleared when the achievements button is pressed.
    /// </summary>
    private bool ShowingAchievementAnimation = false;

    /// <summary>
    /// Opening or closing the achievements panel clears the green highlight set by
    /// ShowAchievementAnimation and rebuilds the panel.
    /// </summary>
    public void ClickAchievements()
    {
        SoundScript.PlayTap(3);
        ShowingAchievementAnimation = false;
        transform.Find("UI/AchievementsButton").GetComponent<Image>().color = Color.white;
        transform.Find("UI/AchievementsButton/Image").GetComponent<Image>().color = Color.white;

        AchievementsActive = !AchievementsActive;
        transform.Find("UI/AchievementsPrefab").gameObject.SetActive(AchievementsActive);
        SetAchievementPanel();
    }

    /// <summary>
    /// Updates one tier of one achievement row. A reached tier turns its star white and, if not yet
    /// claimed, shows the row's claim button. An unreached tier writes its goal and progress over
    /// the row's labels, so when tiers are applied from 5 down to 1 the lowest unreached tier's
    /// text is left showing.
    /// </summary>
    private void SetAchievement(bool unlocked, int achievementPrefabNumber, int starNumber, string achievementName, string incompleteText, double progressNum, double neededProgress)
    {
        if (unlocked)
        {
            transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + achievementPrefabNumber + "/DataObject/Star" + starNumber).transform.GetComponent<Image>().color = Color.white;
            if (! GlobalData.AchievementsUnlockedNames.Contains(achievementName))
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
    /// Rebuilds the seven achievement rows: each starts as All unlocked!, its claim button is
    /// hidden, and its tiers are then applied from highest to lowest. With 7 ascensions, tiers 5, 4
    /// and 3 write their goals in turn, leaving Ascend 25 Times. and 7 / 25 on screen, while tiers
    /// 2 and 1 light their stars.
    /// </summary>
    private void SetAchievementPanel()
    {
        for(int i = 1; i < 8; ++i)
        {
             transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + i + "/DataObject/NameLabel").transform.GetComponent<TextMeshProUGUI>().text = "All unlocked!";
             transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement" + i + "/DataObject/ProgressText").transform.GetComponent<TextMeshProUGUI>().text = string.Empty;
        }

        bool unlocked;

        // 3 - ascensions
        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement3/Image/Button").gameObject.SetActive(false);
        unlocked = GlobalData.CombatAscensions > 999;
        SetAchievement(unlocked, 3, 5, "Combat Ascension 5", "Ascend 1000 Times.", GlobalData.CombatAscensions, 1000);
        unlocked = GlobalData.CombatAscensions > 99;
        SetAchievement(unlocked, 3, 4, "Combat Ascension 4", "Ascend 100 Times.", GlobalData.CombatAscensions, 100);
        unlocked = GlobalData.CombatAscensions > 24;
        SetAchievement(unlocked, 3, 3, "Combat Ascension 3", "Ascend 25 Times.", GlobalData.CombatAscensions, 25);
        unlocked = GlobalData.CombatAscensions > 4;
        SetAchievement(unlocked, 3, 2, "Combat Ascension 2", "Ascend 5 Times.", GlobalData.CombatAscensions, 5);
        unlocked = GlobalData.CombatAscensions > 0;
        SetAchievement(unlocked, 3, 1, "Combat Ascension 1", "Ascend 1 Time.", GlobalData.CombatAscensions, 1);

        // 2 - clicks
        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement2/Image/Button").gameObject.SetActive(false);
        unlocked = GlobalData.CombatClicks > 99999;
        SetAchievement(unlocked, 2, 5, "Combat Tap 5", "Tap to fight 100k times.", GlobalData.CombatClicks, 100000);
        unlocked = GlobalData.CombatClicks > 19999;
        SetAchievement(unlocked, 2, 4, "Combat Tap 4", "Tap to fight 20k times.", GlobalData.CombatClicks, 20000);
        unlocked = GlobalData.CombatClicks > 4999;
        SetAchievement(unlocked, 2, 3, "Combat Tap 3", "Tap to fight 5k times.", GlobalData.CombatClicks, 5000);
        unlocked = GlobalData.CombatClicks > 999;
        SetAchievement(unlocked, 2, 2, "Combat Tap 2", "Tap to fight 1k times.", GlobalData.CombatClicks, 1000);
        unlocked = GlobalData.CombatClicks > 99;
        SetAchievement(unlocked, 2, 1, "Combat Tap 1", "Tap to fight 100 times.", GlobalData.CombatClicks, 100);

        // 6 - used skills
        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement6/Image/Button").gameObject.SetActive(false);
        unlocked = GlobalData.TimesCombatSkillsUsed > 49999;
        SetAchievement(unlocked, 6, 5, "Combat Skill 5", "Use Combat Skills 50k Times.", GlobalData.TimesCombatSkillsUsed, 50000);
        unlocked = GlobalData.TimesCombatSkillsUsed > 4999;
        SetAchievement(unlocked, 6, 4, "Combat Skill 4", "Use Combat Skills 5k Times.", GlobalData.TimesCombatSkillsUsed, 5000);
        unlocked = GlobalData.TimesCombatSkillsUsed > 499;
        SetAchievement(unlocked, 6, 3, "Combat Skill 3", "Use Combat Skills 500 Times.", GlobalData.TimesCombatSkillsUsed, 500);
        unlocked = GlobalData.TimesCombatSkillsUsed > 74;
        SetAchievement(unlocked, 6, 2, "Combat Skill 2", "Use Combat Skills 75 Times.", GlobalData.TimesCombatSkillsUsed, 75);
        unlocked = GlobalData.TimesCombatSkillsUsed > 4;
        SetAchievement(unlocked, 6, 1, "Combat Skill 1", "Use Combat Skills 5 Times.", GlobalData.TimesCombatSkillsUsed, 5);

        // 1 - defeated different types
        int types = GlobalData.CombatCountTypes.Count;
        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement1/Image/Button").gameObject.SetActive(false);
        unlocked = types > 34;
        SetAchievement(unlocked, 1, 5, "Combat Types 5", "Defeat 35 types of enemy.", types, 35);
        unlocked = types > 24;
        SetAchievement(unlocked, 1, 4, "Combat Types 4", "Defeat 25 types of enemy.", types, 25);
        unlocked = types > 14;
        SetAchievement(unlocked, 1, 3, "Combat Types 3", "Defeat 15 types of enemy.", types, 15);
        unlocked = types > 7;
        SetAchievement(unlocked, 1, 2, "Combat Types 2", "Defeat 8 types of enemy.", types, 8);
        unlocked = types > 3;
        SetAchievement(unlocked, 1, 1, "Combat Types 1", "Defeat 4 types of enemy.", types, 4);

        // 5 - count
        double count = 0;
        foreach(double b in GlobalData.CombatCounts)
        {
            count += b;
        }
        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement5/Image/Button").gameObject.SetActive(false);
        unlocked = count > 999999;
        SetAchievement(unlocked, 5, 5, "Combat Count 5", "Defeat 1m total enemies.", count, 1000000);
        unlocked = count > 99999;
        SetAchievement(unlocked, 5, 4, "Combat Count 4", "Defeat 100k total enemies.", count, 100000);
        unlocked = count > 9999;
        SetAchievement(unlocked, 5, 3, "Combat Count 3", "Defeat 10k total enemies.", count, 10000);
        unlocked = count > 999;
        SetAchievement(unlocked, 5, 2, "Combat Count 2", "Defeat 1k total enemies.", count, 1000);
        unlocked = count > 99;
        SetAchievement(unlocked, 5, 1, "Combat Count 1", "Defeat 100 total enemies.", count, 100);

        // 4 - dps
        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement4/Image/Button").gameObject.SetActive(false);
        unlocked = GlobalData.AllTimeHighCombatDPS > 99999;
        SetAchievement(unlocked, 4, 5, "Combat DPS 5", "Reach 100k Weapon Damage.", GlobalData.AllTimeHighCombatDPS, 100000);
        unlocked = GlobalData.AllTimeHighCombatDPS > 9999;
        SetAchievement(unlocked, 4, 4, "Combat DPS 4", "Reach 10k Weapon Damage.", GlobalData.AllTimeHighCombatDPS, 10000);
        unlocked = GlobalData.AllTimeHighCombatDPS > 999;
        SetAchievement(unlocked, 4, 3, "Combat DPS 3", "Reach 1k Weapon Damage.", GlobalData.AllTimeHighCombatDPS, 1000);
        unlocked = GlobalData.AllTimeHighCombatDPS > 99;
        SetAchievement(unlocked, 4, 2, "Combat DPS 2", "Reach 100 Weapon Damage.", GlobalData.AllTimeHighCombatDPS, 100);
        unlocked = GlobalData.AllTimeHighCombatDPS > 9;
        SetAchievement(unlocked, 4, 1, "Combat DPS 1", "Reach 10 Weapon Damage.", GlobalData.AllTimeHighCombatDPS, 10);
        
        // 7 - levels
        transform.Find("UI/AchievementsPrefab/Panel/ScrollPanel/Scroll View/Viewport/Achievement7/Image/Button").gameObject.SetActive(false);
        unlocked = GlobalData.AllTimeHighCombatLevel > 11000;
        // Stored levels are divided by 11 for the progress text, so a stored 1100 appears as 100.
        SetAchievement(unlocked, 7, 5, "Combat Level 5", "Reach Level 1k.", GlobalData.AllTimeHighCombatLevel / 11d, 1000);
        unlocked = GlobalData.AllTimeHighCombatLevel > 5500;
        SetAchievement(unlocked, 7, 4, "Combat Level 4", "Reach Level 500.", GlobalData.AllTimeHighCombatLevel / 11d, 500);
        unlocked = GlobalData.AllTimeHighCombatLevel > 1100;
        SetAchievement(unlocked, 7, 3, "Combat Level 3", "Reach Level 100.", GlobalData.AllTimeHighCombatLevel / 11d, 100);
        unlocked = GlobalData.AllTimeHighCombatLevel > 550;
        SetAchievement(unlocked, 7, 2, "Combat Level 2", "Reach Level 50.", GlobalData.AllTimeHighCombatLevel / 11d, 50);
        unlocked = GlobalData.AllTimeHighCombatLevel > 110;
        SetAchievement(unlocked, 7, 1, "Combat Level 1", "Reach Level 10.", GlobalData.AllTimeHighCombatLevel / 11d, 10);

        // Recounting here also refreshes AchievementMultiplier before the counter text is built.
        CheckCombatAchievements(false);
        // The counter is shown out of 35: seven categories with five tiers each. The text matches
        // the multiplier that CheckCombatAchievements just set.
        transform.Find("UI/AchievementsPrefab/TextBackground/Text").transform.GetComponent<TextMeshProUGUI>().text = "Combat Achievements: " + AchievementsUnlocked + "/35" + "\nDMG Multiplier: x" + IdleNumber.StringVersionA(AchievementMultiplier);
    }

    /// <summary>
    /// Counts a skill activation. At 5, 75, 500, 5000 and 50000 uses, the thresholds of the skill
    /// tiers, it recounts achievements and announces the milestone.
    /// </summary>
    private void AddSkillCount()
    {
        GlobalData.TimesCombatSkillsUsed++;

        if (GlobalData.TimesCombatSkillsUsed == 5 || GlobalData.TimesCombatSkillsUsed == 75 || GlobalData.TimesCombatSkillsUsed == 500 
            || GlobalData.TimesCombatSkillsUsed == 5000 || GlobalData.TimesCombatSkillsUsed == 50000)
        {
            ShowAchievementAnimation();
            CheckCombatAchievements(false);
            GlobalFunctions.ShowAchievementMessage(3, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(GlobalData.TimesCombatSkillsUsed) + " Combat Skills Used!");
        }
    }

    /// <summary>
    /// Keeps the highest per-swing damage before crits, triple damage included. The message shows
    /// only when a new record equals 10, 100, 1000, 10000 or 100000 exactly; a record that passes a
    /// threshold without landing on it is counted the next time CheckCombatAchievements runs.
    /// </summary>
    private void CheckAchDPS(double dmg)
    {
        if (dmg > GlobalData.AllTimeHighCombatDPS)
        {
            GlobalData.AllTimeHighCombatDPS = dmg;
            if (dmg == 10 || dmg == 100 || dmg == 1000 || dmg == 10000 || dmg == 100000)
            {
                ShowAchievementAnimation();
                CheckCombatAchievements(false);
                GlobalFunctions.ShowAchievementMessage(3, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(dmg) + " Weapon Damage!");
            }
        }
    }

    /// <summary>
    /// Counts reached tiers over seven categories of five thresholds each, 35 in all, and sets
    /// AchievementMultiplier to 1 + 0.2 × count, so 10 tiers give 3.0. It ends with SetValues so
    /// damage picks up the new multiplier. With firstLoad the count becomes the baseline; otherwise
    /// a higher count marks an achievement pending and lights the button.
    /// </summary>
    private void CheckCombatAchievements(bool firstLoad)
    {
        // 3 - ascensions
        int achievementsUnlocked = 0;

        if (GlobalData.CombatAscensions > 0)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.CombatAscensions > 4)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.CombatAscensions > 24)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.CombatAscensions > 99)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.CombatAscensions > 999)
        {
            achievementsUnlocked++;
        }

        //2 - taps
        if (GlobalData.CombatClicks > 99)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.CombatClicks > 999)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.CombatClicks > 4999)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.CombatClicks > 19999)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.CombatClicks > 99999)
        {
            achievementsUnlocked++;
        }

        // 6 - skill uses
        if (GlobalData.TimesCombatSkillsUsed > 4)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.TimesCombatSkillsUsed > 74)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.TimesCombatSkillsUsed > 499)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.TimesCombatSkillsUsed > 4999)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.TimesCombatSkillsUsed > 49999)
        {
            achievementsUnlocked++;
        }

        // 1 - enemy types
        int types = GlobalData.CombatCountTypes.Count;
        if (types > 3)
        {
            achievementsUnlocked++;
        }
        if (types > 7)
        {
            achievementsUnlocked++;
        }
        if (types > 14)
        {
            achievementsUnlocked++;
        }
        if (types > 24)
        {
            achievementsUnlocked++;
        }
        if (types > 34)
        {
            achievementsUnlocked++;
        }

        // 5 - enemy defeated count
        double count = 0;
        foreach (double b in GlobalData.CombatCounts)
        {
            count += b;
        }
        if(count > 99)
        {
            achievementsUnlocked++;
        }
        if (count > 999)
        {
            achievementsUnlocked++;
        }
        if (count > 9999)
        {
            achievementsUnlocked++;
        }
        if (count > 99999)
        {
            achievementsUnlocked++;
        }
        if (count > 999999)
        {
            achievementsUnlocked++;
        }

        // 4 - DPS
        if (GlobalData.AllTimeHighCombatDPS > 9)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.AllTimeHighCombatDPS > 99)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.AllTimeHighCombatDPS > 999)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.AllTimeHighCombatDPS > 9999)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.AllTimeHighCombatDPS > 99999)
        {
            achievementsUnlocked++;
        }

        // 7 - levels
        if (GlobalData.AllTimeHighCombatLevel > 110)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.AllTimeHighCombatLevel > 550)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.AllTimeHighCombatLevel > 1100)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.AllTimeHighCombatLevel > 5500)
        {
            achievementsUnlocked++;
        }
        if (GlobalData.AllTimeHighCombatLevel > 11000)
        {
            achievementsUnlocked++;
        }
        // On first load the count is stored without lighting the button. Any later increase
        // marks an achievement as pending and lights the button. The count only ever rises here.
        if (firstLoad)
        {
            AchievementsUnlocked = achievementsUnlocked;
        }
        if (!firstLoad && AchievementsUnlocked < achievementsUnlocked)
        {
            AchievementPending = true;
            AchievementsUnlocked = achievementsUnlocked;
            ShowAchievementAnimation();
        }

        AchievementMultiplier = 1 + (achievementsUnlocked * 0.2);
        SetValues();
    }

    /// <summary>
    /// Marks the achievements button green until ClickAchievements resets it to white.
    /// </summary>
    private void ShowAchievementAnimation()
    {
        ShowingAchievementAnimation = true;
        transform.Find("UI/AchievementsButton/Image").GetComponent<Image>().color = Color.green;
    }

    /// <summary>
    /// Ad banner cycle: after 300 seconds without a banner, Update opens one when an ad is ready or
    /// skipping is unlocked, keeps it up for 30 seconds, then closes it and restarts the wait.
    /// </summary>
    private float secondsSinceAdShown = 0;
    private float secondsPerAdCheck = 300f;
    private float secondsCurrentAdShown = 0;
    private bool adBannerShowing = false;

    /// <summary>
    /// Banner reward kinds: XP, gems, and clearing skill cooldowns. AdType holds the kind chosen
    /// when the banner opened.
    /// </summary>
    private const int ADTYPEXP = 1;
    private const int ADTYPEGEMS = 2;
    private const int ADTYPESKILLS = 3;

    private int AdType = ADTYPEXP;

    // Achievements
    private int AchievementsUnlocked = 0;
    /// <summary>
    /// AchievementsUnlocked is the last counted tier total, used to detect new unlocks;
    /// AchievementPending is set when that total rises; AchievementsActive tracks whether the panel
    /// is open.
    /// </summary>
    private bool AchievementPending = false;
    private bool AchievementsActive = false;

    /// <summary>
    /// Sums kills over all enemy types and announces the milestone when the total is exactly 100,
    /// 1000, 10000, 100000 or 1000000. BeatEnemy calls it after every kill.
    /// </summary>
    private void CheckTotalCombatCount()
    {
        double total = 0;
        foreach(double count in GlobalData.CombatCounts)
        {
            total += count;
        }

        if (total == 100 || total == 1000 || total == 10000 || total == 100000 || total == 1000000)
        {
            ShowAchievementAnimation();
            CheckCombatAchievements(false);
            GlobalFunctions.ShowAchievementMessage(3, transform.Find("UI").transform, "Achievement Unlocked!  " + IdleNumber.StringVersionA(total) + " Total Enemies Defeated!");
        }
    }

    /// <summary>
    /// Handles a kill: plays the death animation, removes the prefab after 0.6 seconds, records the
    /// kill, starts the post-kill delay that Update uses to scroll and respawn, and advances or
    /// records the level.
    /// </summary>
    private void BeatEnemy()
    {
        EnemyNameText.text = string.Empty;
        CurrentEnemy.CurrentPrefab.transform.GetComponent<Animator>().SetTrigger("Death");
        Destroy(CurrentEnemy.CurrentPrefab, 0.6f);

        // When AddCombatCount returns true, the number of defeated types is checked against the
        // type tiers 4, 8, 15, 25 and 35.
        if (GlobalData.AddCombatCount(CurrentEnemy.type))
        {
            int types = GlobalData.CombatCountTypes.Count;
            if(types == 4 || types == 8 || types == 15 || types == 25 || types == 35)
            {
                ShowAchievementAnimation();
                CheckCombatAchievements(false);
                GlobalFunctions.ShowAchievementMessage(3, transform.Find("UI").transform, "Achievement Unlocked!  " + types + " Enemy Types Defeated!");
            }
            
        }

        // The delay blocks taps and lets Update start the scroll at 0.25 seconds and spawn the
        // next enemy at 0.75 seconds.
        enemyDelayed = true;
        secondsDelayed = 0;

        CheckTotalCombatCount();

        if (autoProgressOn)
        {
            ++Level;
        }

        // With auto progress off, Level stays put but HighestLevel becomes at least Level + 1, so
        // the Next arrow opens the stage after the one just beaten. At Level 5 and HighestLevel 5
        // it becomes 6; with auto progress on, Level itself becomes 6.
        if (Level > HighestLevel)
        {
            HighestLevel = Level;            
        }
        else if (!autoProgressOn)
        {
            if (Level + 1 > HighestLevel)
            {
                HighestLevel = Level + 1;
            }
        }
        if (Level > GlobalData.AllTimeHighCombatLevel)
        {
            GlobalData.AllTimeHighCombatLevel = Level;

            if(Level == 110 || Level == 550 || Level == 1100 || Level == 5500 || Level == 11000)
            {
                ShowAchievementAnimation();
                CheckCombatAchievements(false);
                GlobalFunctions.ShowAchievementMessage(3, transform.Find("UI").transform, "Achievement Unlocked!  " + Level + " Levels Reached!");
            }
        }

        // One-time tutorial step: from level 4 on, if the tutorial is below step 10, it shows the
        // rotate hint, moves the tutorial to step 10 and enables the rotate button on the main
        // canvas.
        if(GlobalData.TutorialProgress < 10 && Level >= 4)
        {
            PopupTextScript.ShowTextOnPortrait("Great job!  Ready to see your whole team in action?\n\nFrom your Miner tab, press the Rotate button at the top to see all of them at once!", 100f);
            GlobalData.TutorialProgress = 10;
            GlobalFunctions.Canvas1.Find("UI/RotateButton").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// EventSystem click on this object's graphic; it routes to Tap, which applies the remaining
    /// checks.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (enemyDelayed)
        {
            return;
        }
        this.Tap();
    }

    /// <summary>
    /// Finds the hero prefab's equipment images and Animator. Heroes 0 and 1 share a layout with
    /// back hand, front hand, helmet and cape; hero 2's shield sits under FrontArm and it has no
    /// other equipment images. The static images keep pointing at the last hero set here.
    /// </summary>
    public void SetHeroObjects(GameObject hero)
    {
        if (CharIndex != 2)
        {
            WeaponImage = hero.transform.Find("BackHand").transform.GetComponent<Image>();
            ShieldImage = hero.transform.Find("FrontHand").transform.GetComponent<Image>();
            HelmetImage = hero.transform.Find("Head/Helmet").transform.GetComponent<Image>();
            CapeImage = hero.transform.Find("Cape").transform.GetComponent<Image>();
        }
        else
        {
            ShieldImage = hero.transform.Find("FrontArm/FrontHand/Shield").transform.GetComponent<Image>();
        }

		HeroAnimator = hero.transform.GetComponent<Animator>();
    }

    /// <summary>
    /// Replaces the hero under HeroPanel with the prefab for cindex and shows the stat bonus badges
    /// matching the character's doublings: speed for 1, strength and stamina for 2. It expects an
    /// existing Hero(Clone) child, the name Instantiate gives every hero made here. An index
    /// outside 0–2 only sets CharIndex.
    /// </summary>
    public void SetCharacter(int cindex)
    {
        CharIndex = cindex;

        if (cindex == 0)
        {
            Destroy(transform.Find("HeroPanel/Hero(Clone)").gameObject);
            GameObject Hero = Instantiate(Resources.Load<GameObject>("Characters/Viking1/Hero"));
            Hero.transform.SetParent(transform.Find("HeroPanel").transform, false);
            
            SetHeroObjects(Hero);

            transform.Find("UI/StrengthButton/BonusText").gameObject.SetActive(false);
            transform.Find("UI/SpeedButton/BonusText").gameObject.SetActive(false);
            transform.Find("UI/StaminaButton/BonusText").gameObject.SetActive(false);
        }
        else
        if (cindex == 1)
        {
            Destroy(transform.Find("HeroPanel/Hero(Clone)").gameObject);
            GameObject Hero = Instantiate(Resources.Load<GameObject>("Characters/VikingGirl/Hero"));
            Hero.transform.SetParent(transform.Find("HeroPanel").transform, false);
            SetHeroObjects(Hero);

            transform.Find("UI/StrengthButton/BonusText").gameObject.SetActive(false);
            transform.Find("UI/SpeedButton/BonusText").gameObject.SetActive(true);
            transform.Find("UI/StaminaButton/BonusText").gameObject.SetActive(false);
        }
        else
        if (cindex == 2)
        {
            Destroy(transform.Find("HeroPanel/Hero(Clone)").gameObject);
            GameObject Hero = Instantiate(Resources.Load<GameObject>("Characters/Knight/Hero"));
            Hero.transform.SetParent(transform.Find("HeroPanel").transform, false);         
            SetHeroObjects(Hero);

            transform.Find("UI/StrengthButton/BonusText").gameObject.SetActive(true);
            transform.Find("UI/SpeedButton/BonusText").gameObject.SetActive(false);
            transform.Find("UI/StaminaButton/BonusText").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Caches every UI reference by child path, so renaming a child in the hierarchy breaks its
    /// lookup. It also sets the ascend script's type and places each background pair side by side
    /// at x 0 and 426, y 52. The static text and image fields set here are what the static helpers
    /// rely on.
    /// </summary>
    private void Awake()
    {
        AdBannerText = transform.Find("UI/AdBanner/Text").transform.GetComponent<TextMeshProUGUI>();

        transform.GetComponent<AscendScript>().CharacterType = 3;
        XPSkillShine = transform.Find("UI").transform.Find("DoubleXPSkill").transform.Find("ShineImage").transform;
        DMGSkillShine = transform.Find("UI").transform.Find("TripleDamageSkill").transform.Find("ShineImage").transform;
        AutoSkillShine = transform.Find("UI").transform.Find("AutoClickSkill").transform.Find("ShineImage").transform;

        XPSkillButton = transform.Find("UI").transform.Find("DoubleXPSkill").transform;
        DMGSkillButton = transform.Find("UI").transform.Find("TripleDamageSkill").transform;
        AutoSkillButton = transform.Find("UI").transform.Find("AutoClickSkill").transform;

        StrengthButton = transform.Find("UI").transform.Find("StrengthButton").transform;
        SpeedButton = transform.Find("UI").transform.Find("SpeedButton").transform;
        StaminaButton = transform.Find("UI").transform.Find("StaminaButton").transform;
        WitButton = transform.Find("UI").transform.Find("WitButton").transform;
        LuckButton = transform.Find("UI").transform.Find("LuckButton").transform;

        StrengthText = transform.Find("UI").transform.Find("StrengthButton").transform.Find("Text").transform.GetComponent<Text>();
        SpeedText = transform.Find("UI").transform.Find("SpeedButton").transform.Find("Text").transform.GetComponent<Text>();
        StaminaText = transform.Find("UI").transform.Find("StaminaButton").transform.Find("Text").transform.GetComponent<Text>();
        WitText = transform.Find("UI").transform.Find("WitButton").transform.Find("Text").transform.GetComponent<Text>();
        LuckText = transform.Find("UI").transform.Find("LuckButton").transform.Find("Text").transform.GetComponent<Text>();

        CombatProgressText = transform.Find("ProgressText").transform.GetComponent<Text>();
        CombatTimerText = transform.Find("TimerText").transform.GetComponent<Text>();

        StrengthLvlUpText = transform.Find("UI").transform.Find("StrengthButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();
        SpeedLvlUpText = transform.Find("UI").transform.Find("SpeedButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();
        StaminaLvlUpText = transform.Find("UI").transform.Find("StaminaButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();
        WitLvlUpText = transform.Find("UI").transform.Find("WitButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();
        LuckLvlUpText = transform.Find("UI").transform.Find("LuckButton").transform.Find("LevelUpText").transform.GetComponent<TextMeshProUGUI>();

        StrengthCurrLevelText = transform.Find("UI").transform.Find("StrengthButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();
        SpeedCurrLevelText = transform.Find("UI").transform.Find("SpeedButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();
        StamCurrLevelText = transform.Find("UI").transform.Find("StaminaButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();
        WitCurrLevelText = transform.Find("UI").transform.Find("WitButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();
        LuckCurrLevelText = transform.Find("UI").transform.Find("LuckButton").transform.Find("LevelText").transform.GetComponent<TextMeshProUGUI>();

        WeaponText = transform.Find("UI").transform.Find("Weapon").transform.Find("Text").transform.GetComponent<TextMeshProUGUI>();
        ShieldText = transform.Find("UI").transform.Find("Shield").transform.Find("Text").transform.GetComponent<TextMeshProUGUI>();
        ArmorText = transform.Find("UI").transform.Find("Armor").transform.Find("Text").transform.GetComponent<TextMeshProUGUI>();
        HelmetText = transform.Find("UI").transform.Find("Helmet").transform.Find("Text").transform.GetComponent<TextMeshProUGUI>();

        WeaponSparkle = transform.Find("UI").transform.Find("Weapon").transform.Find("Sparkle").transform;
        ShieldSparkle = transform.Find("UI").transform.Find("Shield").transform.Find("Sparkle").transform;
        ArmorSparkle = transform.Find("UI").transform.Find("Armor").transform.Find("Sparkle").transform;
        HelmetSparkle = transform.Find("UI").transform.Find("Helmet").transform.Find("Sparkle").transform;

        LevelText = transform.Find("UI").transform.Find("LevelText").transform.GetComponent<Text>();
		XPText = transform.Find("UI").transform.Find("XPText").transform.GetComponent<Text>();
		DoubleXPSkillText = transform.Find("UI").transform.Find("DoubleXPSkill").transform.Find("Text").transform.GetComponent<Text>();
        TripleDamageSkillText = transform.Find("UI").transform.Find("TripleDamageSkill").transform.Find("Text").transform.GetComponent<Text>();
        AutoSkillText = transform.Find("UI").transform.Find("AutoClickSkill").transform.Find("Text").transform.GetComponent<Text>();

        EnemyNameText = transform.Find("EnemyNameText").transform.GetComponent<Text>();

        EnemyTransform = transform.Find("Enemy").transform;
        NextImage = transform.Find("UI").transform.Find("NextButton").transform.GetComponent<Image>();
        LastImage = transform.Find("UI").transform.Find("BackButton").transform.GetComponent<Image>();
		AutoClickButtonImage = transform.Find("UI").transform.Find("AutoClickSkill").transform.GetComponent<Image>();
        TripleDamageImage = transform.Find("UI").transform.Find("TripleDamageSkill").transform.GetComponent<Image>();
        DoubleXPImage = transform.Find("UI").transform.Find("DoubleXPSkill").transform.GetComponent<Image>();
        AscendButton = transform.Find("UI").transform.Find("AscendButton").gameObject;
        BG1 = transform.Find("Background").transform.GetComponent<RectTransform>();
        BG2 = transform.Find("Background2").transform.GetComponent<RectTransform>();

        FG1 = transform.Find("Foreground").transform.GetComponent<RectTransform>();
        FG2 = transform.Find("Foreground2").transform.GetComponent<RectTransform>();

        WeaponItemImage = transform.Find("UI/Weapon/Image").transform.GetComponent<Image>();
        ArmorItemImage = transform.Find("UI/Armor/Image").transform.GetComponent<Image>();
        ShieldItemImage = transform.Find("UI/Shield/Image").transform.GetComponent<Image>();
        HelmetItemImage = transform.Find("UI/Helmet/Image").transform.GetComponent<Image>();

        WeaponItem = transform.Find("UI/Weapon").transform;
        ArmorItem = transform.Find("UI/Armor").transform;
        ShieldItem = transform.Find("UI/Shield").transform;
        HelmetItem = transform.Find("UI/Helmet").transform;

        EmptyWeaponSprite = Resources.Load<Sprite>("Characters/Viking1/back_hand_empty");
        EmptyShieldSprite = Resources.Load<Sprite>("Characters/Viking1/top_hand_empty");
        EmptyArmorSprite = Resources.Load<Sprite>("Items/body2");

        EquipmentPopup = transform.Find("EquipmentPopup").transform;
        BG1.anchoredPosition = new Vector2(0, 52);
        BG2.anchoredPosition = new Vector2(426, 52);

        FG1.anchoredPosition = new Vector2(0, 52);
        FG2.anchoredPosition = new Vector2(426, 52);
    }

    /// <summary>
    /// Set by SetLevelBackgrounds for the sea set; Update then leaves the foreground still during
    /// scrolls.
    /// </summary>
    bool seaLevel = false;

    /// <summary>
    /// Loads the level-1 background set with the chunk check bypassed and starts in the post-kill
    /// delay, so Update spawns the first enemy after 0.75 seconds. SetCharacter runs before the
    /// achievement count, so the SetValues at the end of CheckCombatAchievements finds the hero
    /// images and fills the equipment.
    /// </summary>
    void Start ()
    {
        SetLevelBackgrounds(1, true);
        // With auto progress on, this delay also triggers one background scroll before the first
        // enemy appears.
        enemyDelayed = true;
        secondsDelayed = 0;

        SetCharacter(CharIndex);

        CheckCombatAchievements(true);

        SetAutoText();
        SetButtons();
    }

    /// <summary>
    /// Per-frame driver. The ad banner timing pauses during an ascension; everything else runs
    /// every frame.
    /// </summary>
    void Update ()
    {
        if (!AscendScript.CombatAscending)
        {
            if (!adBannerShowing)
            {
                secondsSinceAdShown += Time.deltaTime;
                if (secondsSinceAdShown >= secondsPerAdCheck)
                {
                    // If no ad is ready and skipping is locked, the wait stays past 300 seconds
                    // and this check repeats each frame until one is ready.
                    if (AdScript.AdReady() || GlobalData.CombatAdSkipUnlocked)
                    {
                        // One third of banners offer gems. The rest offer XP, except that when any
                        // unlocked skill has more than 60 seconds of cooldown left, 40% of them
                        // offer the cooldown reset instead.
                        double rand = UnityEngine.Random.Range(0f, 1f);

                        if (rand < 0.33f)
                        {
                            AdType = ADTYPEGEMS;
                            AdBannerText.text = "View an Ad. +3 Gems!\n" + IdleNumber.FormatTime(30f - secondsCurrentAdShown) + "s...";
                        }
                        else
                        {
                            float skillRand = UnityEngine.Random.Range(0f, 1f);
                            if ((AutoSkillUnlocked && SecondsAutoSkillCooldown > 60) || (DoubleXPSkillUnlocked && SecondsDoubleXPCooldown > 60) || (TripleDamageSkillUnlocked && SecondsTripleDamageCooldown > 60))
                            {
                                if(skillRand < 0.4)
                                {
                                    AdType = ADTYPESKILLS;
                                    AdBannerText.text = "View an Ad. Complete all skill cooldowns!\n" + IdleNumber.FormatTime(30f - secondsCurrentAdShown) + "s...";
                                }
                                else
                                {
                                    AdType = ADTYPEXP;
                                    // The XP reward is half the current XP but at least 100: with
                                    // 1000 XP it is 500 before the global multipliers.
                                    adRewardXP = System.Math.Max(100d, XP / 2d);
                                    AdBannerText.text = "View an Ad. +" + IdleNumber.StringVersionA(adRewardXP * GlobalData.CombatXPMultiplier() * GlobalData.AdXPMultiplier()) + " XP!\n" + IdleNumber.FormatTime(30f - secondsCurrentAdShown) + "s...";
                                }
                            }
                            else
                            {
                                AdType = ADTYPEXP;
                                adRewardXP = System.Math.Max(100d, XP / 2d);
                                AdBannerText.text = "View an Ad. +" + IdleNumber.StringVersionA(adRewardXP * GlobalData.CombatXPMultiplier() * GlobalData.AdXPMultiplier()) + " XP!\n" + IdleNumber.FormatTime(30f - secondsCurrentAdShown) + "s...";
                            }
                        }
                        transform.Find("UI/AdBanner").transform.GetComponent<Animator>().Play("AdAnimator");
                        adBannerShowing = true;
                        secondsCurrentAdShown = 0;
                    }
                }
            }
            else
            {
                // While the banner shows, its label is rewritten each frame without the countdown,
                // and the banner closes after 30 seconds.
                secondsCurrentAdShown += Time.deltaTime;
                if (AdType == ADTYPEGEMS)
                {
                    AdBannerText.text = "View an Ad. +3 Gems!";
                }
                else if (AdType == ADTYPEXP)
                {
                    AdBannerText.text = "View an Ad. +" + IdleNumber.StringVersionA(adRewardXP * GlobalData.CombatXPMultiplier() * GlobalData.AdXPMultiplier()) + " XP!";
                }
                else if (AdType == ADTYPESKILLS)
                {
                    AdBannerText.text = "View an Ad.  Complete all skill cooldowns!";
                }

                if (secondsCurrentAdShown >= 30f)
                {
                    transform.Find("UI/AdBanner").transform.GetComponent<Animator>().Play("AdAnimatorClose");
                    adBannerShowing = false;
                    secondsSinceAdShown = 0;
                }               
            }
        }

        // Time counts while any stat button is held, and after 0.5 seconds a second clock gathers
        // time toward the next automatic purchase.
        if (HoldingStrength || HoldingStamina || HoldingSpeed || HoldingLuck || HoldingWits)
        {
            HoldButtonSecondsHeld += Time.deltaTime;
            if (HoldButtonSecondsHeld > 0.5)
            {
                HoldButtonSecondsSinceAdd = HoldButtonSecondsSinceAdd + Time.deltaTime;
            }
        }

        if (HoldButtonSecondsHeld > 0.5)
        {
            // The repeat interval starts at 0.25 seconds and, after 2 seconds of holding, shrinks
            // to 0.25 / held seconds: at 4 seconds it is 0.0625, about 16 purchases a second. At
            // most one purchase per held button happens per frame, and the remainder is kept for
            // the next.
            float holdDelay = 0.25f;
            if (HoldButtonSecondsHeld > 2)
            {
                holdDelay /= HoldButtonSecondsHeld;
            }
            
            if (HoldButtonSecondsSinceAdd >= holdDelay)
            {
                HoldButtonSecondsSinceAdd = HoldButtonSecondsSinceAdd - holdDelay;
                if (HoldingStrength)
                    ClickUpgradeStrength();
                if (HoldingSpeed)
                    ClickUpgradeSpeed();
                if (HoldingStamina)
                    ClickUpgradeStamina();
                if (HoldingLuck)
                    ClickUpgradeLuck();
                if (HoldingWits)
                    ClickUpgradeWit();
            }            
        }

        secondsSinceAttack += Time.deltaTime;

        // Skill timers: an active effect counts down only outside the post-kill delay, so time
        // between enemies is not used up. When it ends, the button dims to half alpha and the
        // cooldown starts at 60, 180 or 300 seconds. Cooldowns count down every frame and restore
        // full alpha at zero.
        if (AutoSkillUnlocked || DoubleXPSkillUnlocked || TripleDamageSkillUnlocked)
        {
            if (AutoSkillUnlocked)
            {
                if (AutoSkillActive)
                {
                    if (enemyDelayed == false)
                    {
                        SecondsAutoSkillLeft -= Time.deltaTime;

                    }
                    

                    if (SecondsAutoSkillLeft <= 0)
                    {
                        AutoClickButtonImage.color = new Color(1, 1, 1, 0.5f);
                        AutoSkillActive = false;
                        SecondsAutoSkillCooldown = 60;
                    }
                }
                else
                if (SecondsAutoSkillCooldown > 0)
                {
                    SecondsAutoSkillCooldown -= Time.deltaTime;
                    if (SecondsAutoSkillCooldown <= 0)
                    {
                        AutoClickButtonImage.color = new Color(1, 1, 1, 1f);
                    }
                }
            }
            if (TripleDamageSkillUnlocked)
            {
                if (TripleDamageActive)
                {
                    if (enemyDelayed == false)
                    {
                        SecondsTripleDamageLeft -= Time.deltaTime;
                    }
                    

                    if (SecondsTripleDamageLeft <= 0)
                    {
                        TripleDamageImage.color = new Color(1, 1, 1, 0.5f);
                        TripleDamageActive = false;
                        SecondsTripleDamageCooldown = 180;
                    }
                }
                else
                if (SecondsTripleDamageCooldown > 0)
                {
                    SecondsTripleDamageCooldown -= Time.deltaTime;
                    if (SecondsTripleDamageCooldown <= 0)
                    {
                        TripleDamageImage.color = new Color(1, 1, 1, 1f);
                    }
                }
            }
            if (DoubleXPSkillUnlocked)
            {
                if (DoubleXPActive)
                {
                    if (enemyDelayed == false)
                    {
                        SecondsDoubleXPLeft -= Time.deltaTime;
                    }             

                    if (SecondsDoubleXPLeft <= 0)
                    {
                        DoubleXPImage.color = new Color(1, 1, 1, 0.5f);
                        DoubleXPActive = false;
                        SecondsDoubleXPCooldown = 300;
                    }
                }
                else
                if (SecondsDoubleXPCooldown > 0)
                {
                    SecondsDoubleXPCooldown -= Time.deltaTime;
                    if (SecondsDoubleXPCooldown <= 0)
                    {
                        DoubleXPImage.color = new Color(1, 1, 1, 1f);
                    }
                }
            }
            SetSkillText();
        }

        // Background scroll: moveX runs from 0 to −426 over secondsToMoveToNextLevel, so at 0.25
        // of 0.5 seconds the leading image sits at −213 and the trailing one at 213. The
        // foreground follows unless the sea set is loaded.
        if (movingToNextLevel)
        {
            secondsMovingToNextLevel += Time.deltaTime;
            
            float moveX = (float) (0 - ((secondsMovingToNextLevel / secondsToMoveToNextLevel) * 426));

            if (firstBGisNumberOne)
            {
                BG1.anchoredPosition = new Vector2(moveX, 52);
                BG2.anchoredPosition = new Vector2(moveX + 426, 52);
                if (!seaLevel)
                {
                    FG1.anchoredPosition = new Vector2(moveX, 52);
                    FG2.anchoredPosition = new Vector2(moveX + 426, 52);
                }
            }
            else
            {
                BG2.anchoredPosition = new Vector2(moveX, 52);
                BG1.anchoredPosition = new Vector2(moveX + 426, 52);
                if (!seaLevel)
                {
                    FG2.anchoredPosition = new Vector2(moveX, 52);
                    FG1.anchoredPosition = new Vector2(moveX + 426, 52);
                }
            }
            
            // At the end the leading pair jumps to 426 and the trailing pair sits at 0, then they
            // swap roles; the background set is reloaded here if Level has crossed into a new
            // chunk.
            if (secondsMovingToNextLevel >= secondsToMoveToNextLevel)
            {
                SetLevelBackgrounds(Level - 1, false);

                if (firstBGisNumberOne)
                {
                    transform.Find("Background").transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(426, 52);
                    if (!seaLevel)
                    {
                        transform.Find("Foreground").transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(426, 52);
                    }

                    transform.Find("Background2").transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 52);
                    if (!seaLevel)
                    {
                        transform.Find("Foreground2").transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 52);
                    }
                    firstBGisNumberOne = false;
                }
                else
                {
                    transform.Find("Background2").transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(426, 52);
                    if (!seaLevel)
                    {
                        transform.Find("Foreground2").transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(426, 52);
                    }
                    transform.Find("Background").transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 52);
                    if(!seaLevel)
                    {
                        transform.Find("Foreground").transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 52);
                    }
                    firstBGisNumberOne = true;
                }
                movingToNextLevel = false;
                secondsMovingToNextLevel = 0;
                SetButtons();

                HeroAnimator.ResetTrigger("Run");
            }
        }

        // Post-kill delay: at 0.25 seconds, with auto progress on, the scroll starts, and since it
        // lasts 0.5 seconds it ends at 0.75 seconds, when the next enemy spawns. The argument
        // tests whether Level + 1 is a multiple of 11 and only affects logging.
        if (enemyDelayed)
        {
            secondsDelayed += Time.deltaTime;

            if (movingToNextLevel == false && secondsDelayed > 0.25 && autoProgressOn)
            {
                MoveToNextLevel((Level + 1) % 11 == 0);
            }

            if (secondsDelayed >= 0.75)
            {
                enemyDelayed = false;
                SetNewEnemy();
            }
        }

        // Auto swings run only outside delays and scrolls. The Auto Tap skill adds 3 × frame time
        // and SPS above 0 adds 1 ×; with SPS 0.9 a swing comes every 1.11 seconds, or about every
        // 0.28 seconds with the skill. With SPS 0, 1 / SPS is positive infinity, so only the skill
        // branch swings, about every 0.17 seconds.
        if (!enemyDelayed && !movingToNextLevel)
        {
            if (AutoSkillActive)
            {
                secondsSinceAuto += Time.deltaTime * 3;
            }
            if (SPS > 0)
            {
                secondsSinceAuto += Time.deltaTime;
            }
            
            if (secondsSinceAuto >= (1 / SPS))
            {
                secondsSinceAuto -= 1 / SPS;
                Swing();
            }
            else if (AutoSkillActive && secondsSinceAuto > 0.5f)
            {
                secondsSinceAuto -= 0.5f;
                Swing();
            }


            // Boss limit: once secondsOnBoss passes base time × BossTimeMultiplier, the boss is
            // removed, Level drops by one, an enemy of that level spawns, and auto progress turns
            // off, so later kills no longer raise Level until it is toggled back on.
            if (CurrentEnemy != null && CurrentEnemy.isBoss)
            {
               
                    secondsOnBoss += Time.deltaTime;
                    SetBossTimerText(); 
                    if (secondsOnBoss > CurrentEnemy.baseSecondsForBoss * BossTimeMultiplier)
                    {
                        Destroy(CurrentEnemy.CurrentPrefab);
                        --Level;
                        SetNewEnemy();
                        autoProgressOn = false;
                        SetAutoText();
                    }
                
            }
        }
    }

    /// <summary>
    /// One hit on the current enemy, from a tap or the auto timer. It picks an attack animation,
    /// adds DPS to the enemy's progress (tripled under the skill, then possibly a crit), and on a
    /// kill grants XP and calls BeatEnemy. It needs a live CurrentEnemy with an animator and a hero
    /// Animator.
    /// </summary>
    public void Swing()
    {
        if (AscendScript.CombatAscending)
        {
            return;
        }

        // A swing within 0.4 seconds of the last one chains to attack 2 or 3 when over 0.3 seconds
        // passed, a combo is already running, or the hero is 1; the chain then alternates 2 and 3.
        // After more than 0.5 seconds the opening attack restarts the combo. Between 0.4 and 0.5
        // seconds no animation starts, but damage is still dealt.
        if (secondsSinceAttack < 0.4)
        {
            if (secondsSinceAttack > 0.3 || attackState > 1 || CharIndex == 1)
            {
                if (attackState == 1 || attackState == 3)
                {
                    HeroAnimator.Play("WarriorAttack2", -1, 0.4f);
                    attackState = 2;
                }
                else if (attackState == 2)
                {
                    HeroAnimator.Play("WarriorAttack3", -1, 0.4f);
                    attackState = 3;
                }
                SoundScript.PlayCombatSwing(0.01f);
                secondsSinceAttack = 0;
            }
        }

        if (secondsSinceAttack > 0.5)
        {
            HeroAnimator.Play("WarriorAttack", -1, 0);
            attackState = 1;
            SoundScript.PlayCombatSwing(0.07f);
            secondsSinceAttack = 0;
        }

        // Triple damage adds 2 × DPS to make 3 × DPS, and the damage record is taken before the
        // crit roll.
        double progress = DPS;

        if (TripleDamageActive)
        {
            progress += (DPS * 2);

            CheckAchDPS(progress);
        }
        else
        {
            CheckAchDPS(progress);
        }

        // Crit roll: CritChance 4 gives a 4% chance to multiply this hit by CritMultiplier.
        if (UnityEngine.Random.Range(0f, 1f) < (CritChance / 100))
        {
            progress *= CritMultiplier;
        }

        CurrentEnemyProgress += progress;

        // Capping progress at MAXHP keeps the label from overshooting and lets the check below
        // detect the kill.
        if (CurrentEnemyProgress > CurrentEnemy.MAXHP)
        {
            CurrentEnemyProgress = CurrentEnemy.MAXHP;
        }

        SetEnemyText();

        if (CurrentEnemyProgress >= CurrentEnemy.MAXHP)
        {
            // Kill XP is enemy XP × Wit multiplier × armor multiplier, doubled under Double XP,
            // and AddXP then applies the global factors. Enemy XP 10 with Wit 1 (1.2), armor 1.5
            // and Double XP gives 36.
            double xp = CurrentEnemy.XP * XPMultiplier;
            if (Armor != null)
            {
                xp *= Armor.XPMultiplier();
            }

            if (DoubleXPActive)
            {
                xp *= 2;
            }

            CombatScript.AddXP(xp);
            SetButtonColors();
            BeatEnemy();
        }

        // The hit trigger is set after a kill too, on the prefab that was already told to die.
        CurrentEnemy.animator.SetTrigger("Hit");      
    }
}

/*
 * Captures the game's persistent progress into one serializable record and restores it again. Save
 * copies static state from GlobalData, MiningScript, SmithingScript, CombatScript and
 * ResourceManager into this instance's fields and writes it with BinaryFormatter to save.binary
 * under Application.persistentDataPath. When that file is over 500 bytes, Save also writes it to
 * one of nine rotating backup files. GetSaveData runs Save and returns the same record as bytes.
 * LoadData reads a record from given bytes or from disk, stepping through numbered backups one
 * recursive attempt at a time, copies every field back into the statics, sets the scene start time
 * and loads scene 1; its reads go through the nested SavedTypes binder.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.SceneManagement;
using System;
using System.Text.RegularExpressions;


/// <summary>
/// Marked Serializable so BinaryFormatter writes every field, private and public alike; the field
/// names and types are the stored layout, so renaming, removing or retyping one changes how files
/// written earlier deserialize.
/// </summary>
[Serializable]
public class SaveData
{

    //variables to save go here.
    private DateTime dateTime;
    /// <summary>
    /// Holds what IdleTime.TimeSet() returned when the record was captured.
    /// </summary>
    private bool timeSynced;
    /// <summary>
    /// Copied from GlobalData before Save advances the backup counter, so each written file carries
    /// the counter value from before its own backup was chosen.
    /// </summary>
    private int lastSaveBackupIndex;
    private double TriGems;
    private double totalSecondsPlayed;
    //mining
    private double MiningPickaxeLevel;
    private double MiningAutoLevel;
    private double MiningCartLevel;
    //smithing
    private double SmithingHammerLevel;
    private double SmithingAutoLevel;
    private double SmithingForgeLevel;
    private double SmithingAnvilLevel;
    //combat
    private double StrengthLevel;
    private double StaminaLevel;
    private double SpeedLevel;
    private double WitLevel;
    private double LuckLevel;
    //mining section 2
    private double MiningXP;
    private double MiningAscensions;
    private double MiningClicks;
    /// <summary>
    /// Kept as a double although the live value is an int; LoadData casts it back with (int), which
    /// truncates.
    /// </summary>
    private double CurrentMiningMetalIndex;
    private bool MiningAutoClickUnlocked;
    private bool MiningTripleDamageUnlocked;
    private bool MiningDoubleXPUnlocked;
    //smith section 2
    private double SmithingXP;
    private double SmithingAscensions;
    private double SmithingClicks;
    private double CurrentSmithingItemIndex;
    private bool SmithingAutoClickUnlocked;
    private bool SmithingTripleDamageUnlocked;
    private bool SmithingDoubleXPUnlocked;
    /// <summary>
    /// Parallel lists: entry i of the types list pairs with entry i of the counts list. Save
    /// refills both in step from ResourceManager.metalCounts, and LoadData rebuilds the metals by
    /// walking them by index.
    /// </summary>
    private List<double> SmithingMetalTypesAvailable;
    private List<double> SmithingMetalCountsAvailable;
    //combat section 2
    private double CombatXP;
    private double CombatAscensions;
    private double CombatClicks;
    private double AllTimeHighCombatLevel;
    private double CurrentHighCombatLevel;
    private double CurrentCombatLevel;
    private double AllTimeHighCombatDPS;
    private double AllTimeHighMiningDPS;
    private double AllTimeHighSmithingDPS;
    private double TimesMiningSkillsUsed;
    private double TimesSmithingSkillsUsed;
    private double TimesCombatSkillsUsed;
    /// <summary>
    /// Holds CombatScript.autoProgressOn exactly as it stands, and LoadData writes it straight
    /// back.
    /// </summary>
    private bool CombatAutoProgressLocked;
    /// <summary>
    /// For each equipment slot, an index of 0 is read by LoadData as an empty slot, so a slot comes
    /// back only when its saved index is above 0.
    /// </summary>
    private double WeaponIndex;
    private double ArmorIndex;
    private double HelmetIndex;
    private double ShieldIndex;
    private double WeaponMetalIndex;
    private double ArmorMetalIndex;
    private double HelmetMetalIndex;
    private double ShieldMetalIndex;
    private double WeaponBonus;
    private double ArmorBonus;
    private double HelmetBonus;
    private double ShieldBonus;
    private bool CombatAutoClickUnlocked;
    private bool CombatTripleDamageUnlocked;
    private bool CombatDoubleXPUnlocked;
    //skill cooldowns
    public double MiningAutoCoooldown;
    public double MiningTripleCooldown;
    public double MiningDoubleCooldown;
    public double SmithingAutoCooldown;
    public double SmithingDoubleCooldown;
    public double SmithingTripleCooldown;
    public double CombatAutoCooldown;
    public double CombatDoubleCooldown;
    public double CombatTripleCooldown;
    //ascension bonuses
    public double[] MiningAscendBonusPickaxe;
    public double[] MiningAscendBonusCart;
    public double[] MiningAscendBonusAuto;
    public double[] HighMinerLevelTotal;
    public double[] HighSmithLevelTotal;
    public double[] HighCombatLevelTotal;
    public double[] SmithingAscendBonusHammer;
    public double[] SmithingAscendBonusForge;
    public double[] SmithingAscendBonusAnvil;
    public double[] SmithingAscendBonusAuto;
    public double[] CombatAscendBonusStrength;
    public double[] CombatAscendBonusSpeed;
    public double[] CombatAscendBonusWit;
    public double[] CombatAscendBonusStamina;
    public double[] CombatAscendBonusLuck;
    //char unlocks
    public bool[] MinersUnlocked;
    public bool[] SmithsUnlocked;
    public bool[] CombatUnlocked;
    public double MiningAscensionPoints;
    public double SmithingAscensionPoints;
    public double CombatAscensionPoints;
    //current run xp
    public double CurrentRunMiningXPSpent;
    public double CurrentRunSmithingXPSpent;
    public double CurrentRunCombatXPSpent;
    //chars
    public int MiningCharIndex;
    public int SmithCharIndex;
    public int CombatCharIndex;
    //settings and other
    public float MusicVolume;
    public float MiningSEVolume;
    public float SmithingSEVolume;
    public float CombatSEVolume;
    public int NumberStyle;
    public bool ScreenRotationEnabled;
    public int TutorialProgress;
    public bool RatingClicked;
    public double AdsViewed;
    //ad unlocks
    public bool MiningAdSkipUnlocked, SmithAdSkipUnlocked, CombatAdSkipUnlocked;
    public bool MiningDoubleAP, SmithDoubleAP, CombatDoubleAP, MiningDoubleIdle, SmithDoubleIdle, CombatDoubleIdle, MiningDoubleDamage, SmithDoubleDamage, CombatDoubleDamage;
    //currency counts
    public List<int> MiningMetalCountTypes;
    public List<double> MiningMetalCounts;
    public List<int> SmithingEquipmentCountTypes;
    public List<double> SmithingEquipmentCounts;
    public List<int> CombatEnemyCountTypes;
    public List<double> CombatEnemyCounts;
    //achievements
    public List<string> AchievementNames;

    /// <summary>
    /// Allocates every list so a fresh record can be filled or serialized without null lists. The
    /// two SmithingMetal lists must exist here because Save clears and appends to them in place,
    /// while the other lists are replaced by GlobalData's on the first Save.
    /// </summary>
    public SaveData() {
        SmithingMetalCountsAvailable = new List<double>();
        SmithingMetalTypesAvailable = new List<double>();
        MiningMetalCountTypes = new List<int>();
        MiningMetalCounts = new List<double>();
        SmithingEquipmentCountTypes = new List<int>();
        SmithingEquipmentCounts = new List<double>();
        CombatEnemyCountTypes = new List<int>();
        CombatEnemyCounts = new List<double>();
        AchievementNames = new List<string>();
    }

    /// <summary>
    /// Returns the record as BinaryFormatter bytes after refreshing it. Because it goes through
    /// Save, each call also rewrites save.binary and may write a backup file.
    /// </summary>
    public byte[] GetSaveData() {

        // Refreshes every field from the live statics first; without it the bytes would hold
        // whatever this instance last captured, or the constructor's empty lists.
        Save();


        byte[] data;
        // Written without a binder; the SavedTypes binder is applied when LoadData reads such
        // bytes back.
        IFormatter formatter = new BinaryFormatter();
        using (MemoryStream stream = new MemoryStream())
        {
            formatter.Serialize(stream, this);
            // ToArray copies the buffer out before the using block disposes the stream.
            data = stream.ToArray();
        }
        return data;

    }

    /// <summary>
    /// Restores from a byte array and then saves locally. With non-null bytes LoadData deserializes
    /// them instead of reading a file; with null bytes its file search starts at backup_1. Save
    /// then captures the statics into save.binary and a backup: the restored values if the load
    /// worked, the unchanged ones if the cloud bytes failed.
    /// </summary>
    public void LoadFromFile(byte[] bytes)
    {
        //data to fetch, where (current=1 or backup), load attempt number
        LoadData(bytes, 1);
        //write the loaded data back to disk
        Save();
        //carry the time spent in this scene over into the scene load time to keep continuity
        GlobalData.dateTimeAtSceneLoad = GlobalData.dateTimeAtSceneLoad.AddSeconds(Time.timeSinceLevelLoad);
        // Opens scene index 1, the same scene LoadData opens after a successful load.
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// Snapshots all live state into this instance and writes it to disk. Every step sits inside
    /// one try, so any exception, from a null static to a disk error, is logged and swallowed, and
    /// Save never throws to its caller.
    /// </summary>
    public void Save()
    {
        // Set before any formatter is created so Mono's BinaryFormatter takes its reflection-based
        // path; LoadData sets it too because either method may be the first to run.
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        try {
            // Game time now: the scene's start time plus seconds since the level loaded. E.g. a
            // scene started at time T that has run 90 seconds gives T plus 90 seconds.
            dateTime = GlobalData.dateTimeAtSceneLoad.AddSeconds(Time.timeSinceLevelLoad);
            timeSynced = IdleTime.TimeSet();
            lastSaveBackupIndex = GlobalData.lastSaveBackupIndex;
            totalSecondsPlayed = GlobalData.totalSecondsPlayed;
            AdsViewed = GlobalData.AdsViewed;
            TriGems = GlobalData.TriGems;
            MusicVolume = GlobalData.MusicVolume;
            MiningSEVolume = GlobalData.MiningSEVolume; SmithingSEVolume = GlobalData.SmithingSEVolume; CombatSEVolume = GlobalData.CombatSEVolume; ScreenRotationEnabled = GlobalData.ScreenRotationEnabled;
            NumberStyle = GlobalData.Numberstyle;
            TutorialProgress = GlobalData.TutorialProgress;
            RatingClicked = GlobalData.RatingClicked;

            MiningAdSkipUnlocked = GlobalData.MiningAdSkipUnlocked;
            SmithAdSkipUnlocked = GlobalData.SmithAdSkipUnlocked;
            CombatAdSkipUnlocked = GlobalData.CombatAdSkipUnlocked;
            MiningDoubleAP = GlobalData.MiningDoubleAP;
            SmithDoubleAP = GlobalData.SmithDoubleAP;
            CombatDoubleAP = GlobalData.CombatDoubleAP;
            MiningDoubleIdle = GlobalData.MiningDoubleIdle;
            SmithDoubleIdle = GlobalData.SmithDoubleIdle;
            CombatDoubleIdle = GlobalData.CombatDoubleIdle;
            MiningDoubleDamage = GlobalData.MiningDoubleDamage;
            SmithDoubleDamage = GlobalData.SmithDoubleDamage;
            CombatDoubleDamage = GlobalData.CombatDoubleDamage;

            // These are reference copies: the record shares GlobalData's lists rather than
            // duplicating them, so later changes to GlobalData show up in this instance too.
            MiningMetalCounts = GlobalData.MiningCounts;
            MiningMetalCountTypes = GlobalData.MiningCountTypes;
            SmithingEquipmentCounts = GlobalData.SmithingCounts;
            SmithingEquipmentCountTypes = GlobalData.SmithingCountTypes;
            CombatEnemyCounts = GlobalData.CombatCounts;
            CombatEnemyCountTypes = GlobalData.CombatCountTypes;
            

            MiningPickaxeLevel = MiningScript.PickAxeLevel;
            MiningAutoLevel = MiningScript.AutoMinerLevel;
            MiningCartLevel = MiningScript.CartLevel;
            SmithingHammerLevel = SmithingScript.HammerLevel;
            SmithingAutoLevel = SmithingScript.AutoSmithLevel;
            SmithingForgeLevel = SmithingScript.ForgeLevel;
            SmithingAnvilLevel = SmithingScript.AnvilLevel;
            StrengthLevel = CombatScript.StrengthLevel;
            SpeedLevel = CombatScript.SpeedLevel;
            StaminaLevel = CombatScript.StaminaLevel;
            LuckLevel = CombatScript.LuckLevel;
            WitLevel = CombatScript.WitLevel;
            AchievementNames = GlobalData.AchievementsUnlockedNames;

            MiningXP = MiningScript.XP;
            MiningAscensions = GlobalData.MiningAscensions;
            MiningClicks = GlobalData.MiningClicks;
            CurrentMiningMetalIndex = MiningScript.CurrentMetalType;
            MiningAutoClickUnlocked = MiningScript.AutoSkillUnlocked;
            MiningTripleDamageUnlocked = MiningScript.TripleDamageSkillUnlocked;
            MiningDoubleXPUnlocked = MiningScript.DoubleXPSkillUnlocked;
            MiningAutoCoooldown = MiningScript.SecondsAutoSkillCooldown;
            MiningDoubleCooldown = MiningScript.SecondsDoubleXPCooldown;
            MiningTripleCooldown = MiningScript.SecondsTripleDamageCooldown;

            SmithingXP = SmithingScript.XP;
            SmithingAscensions = GlobalData.SmithingAscensions;
            SmithingClicks = GlobalData.SmithingClicks;
            CurrentSmithingItemIndex = SmithingScript.CurrentItemType;
            SmithingAutoClickUnlocked = SmithingScript.AutoSkillUnlocked;
            SmithingTripleDamageUnlocked = SmithingScript.TripleDamageSkillUnlocked;
            SmithingDoubleXPUnlocked = SmithingScript.DoubleXPSkillUnlocked;
            SmithingAutoCooldown = SmithingScript.SecondsAutoSkillCooldown;
            SmithingDoubleCooldown = SmithingScript.SecondsDoubleXPCooldown;
            SmithingTripleCooldown = SmithingScript.SecondsTripleDamageCooldown;

            // Cleared first because the same instance can be saved many times; without it each
            // Save would append the metals again, e.g. two saves of 3 metals would leave 6 pairs.
            SmithingMetalTypesAvailable.Clear();
            SmithingMetalCountsAvailable.Clear();
            // Each MetalCount becomes one entry in both lists at the same position, which keeps
            // them parallel for LoadData.
            foreach (ResourceManager.MetalCount mc in ResourceManager.metalCounts)
            {
                SmithingMetalTypesAvailable.Add(mc.type);
                SmithingMetalCountsAvailable.Add(mc.count);
            }

            CombatXP = CombatScript.XP;
            CombatAscensions = GlobalData.CombatAscensions;
            CombatClicks = GlobalData.CombatClicks;
            CombatAutoClickUnlocked = CombatScript.AutoSkillUnlocked;
            CombatTripleDamageUnlocked = CombatScript.TripleDamageSkillUnlocked;
            CombatDoubleXPUnlocked = CombatScript.DoubleXPSkillUnlocked;
            CombatAutoCooldown = CombatScript.SecondsAutoSkillCooldown;
            CombatDoubleCooldown = CombatScript.SecondsDoubleXPCooldown;
            CombatTripleCooldown = CombatScript.SecondsTripleDamageCooldown;
            AllTimeHighCombatLevel = GlobalData.AllTimeHighCombatLevel;
            CurrentCombatLevel = CombatScript.Level;
            CurrentHighCombatLevel = CombatScript.HighestLevel;
            CombatAutoProgressLocked = CombatScript.autoProgressOn;

            AllTimeHighCombatDPS = GlobalData.AllTimeHighCombatDPS;
            AllTimeHighMiningDPS = GlobalData.AllTimeHighMiningDPS;
            AllTimeHighSmithingDPS = GlobalData.AllTimeHighSmithingDPS;
            TimesMiningSkillsUsed = GlobalData.TimesMiningSkillsUsed;
            TimesSmithingSkillsUsed = GlobalData.TimesSmithingSkillsUsed;
            TimesCombatSkillsUsed = GlobalData.TimesCombatSkillsUsed;
         
            // An empty slot leaves its three fields untouched, so a new instance keeps 0 there and
            // LoadData skips the slot, while an instance saved earlier keeps its earlier values.
            if (CombatScript.Weapon != null) {
                WeaponIndex = CombatScript.Weapon.equipmentType; WeaponMetalIndex = CombatScript.Weapon.metal.MetalType; WeaponBonus = CombatScript.Weapon.bonus;
            }
            if (CombatScript.Armor != null) {
                ArmorIndex = CombatScript.Armor.equipmentType; ArmorMetalIndex = CombatScript.Armor.metal.MetalType; ArmorBonus = CombatScript.Armor.bonus;
            }
            if (CombatScript.Helmet != null) {
                HelmetIndex = CombatScript.Helmet.equipmentType; HelmetMetalIndex = CombatScript.Helmet.metal.MetalType; HelmetBonus = CombatScript.Helmet.bonus;
            }
            if (CombatScript.Shield != null) {
                ShieldIndex = CombatScript.Shield.equipmentType; ShieldMetalIndex = CombatScript.Shield.metal.MetalType; ShieldBonus = CombatScript.Shield.bonus;
            }
                
            MiningCharIndex = MiningScript.CharacterIndex;
            MiningAscendBonusAuto = GlobalData.MiningAscendBonusAuto;
            MiningAscendBonusPickaxe = GlobalData.MiningAscendBonusPickaxe;
            MiningAscendBonusCart = GlobalData.MiningAscendBonusCart;
            HighMinerLevelTotal = GlobalData.HighMinerTotalLevel;
            HighSmithLevelTotal = GlobalData.HighSmithTotalLevel;
            HighCombatLevelTotal = GlobalData.HighCombatTotalLevel;
            SmithCharIndex = SmithingScript.CharacterIndex;
            SmithingAscendBonusAnvil = GlobalData.SmithingAscendBonusAnvil;
            SmithingAscendBonusForge = GlobalData.SmithingAscendBonusForge;
            SmithingAscendBonusHammer = GlobalData.SmithingAscendBonusHammer;
            SmithingAscendBonusAuto = GlobalData.SmithingAscendBonusAuto;
            
            CombatCharIndex = CombatScript.CharIndex;
            CombatAscendBonusLuck = GlobalData.CombatAscendBonusLuck;
            CombatAscendBonusStrength = GlobalData.CombatAscendBonusStrength;
            CombatAscendBonusStamina = GlobalData.CombatAscendBonusStamina;
            CombatAscendBonusSpeed = GlobalData.CombatAscendBonusSpeed;
            CombatAscendBonusWit = GlobalData.CombatAscendBonusWit;
            MinersUnlocked = GlobalData.MinersUnlocked;
            SmithsUnlocked = GlobalData.SmithsUnlocked;
            CombatUnlocked = GlobalData.CombatUnlocked;

            MiningAscensionPoints = GlobalData.MiningAscensionPoints;
            SmithingAscensionPoints = GlobalData.SmithingAscensionPoints;
            CombatAscensionPoints = GlobalData.CombatAscensionPoints;
            CurrentRunMiningXPSpent = MiningScript.CurrentRunXPSpent;
            CurrentRunSmithingXPSpent = SmithingScript.CurrentRunXPSpent;
            CurrentRunCombatXPSpent = CombatScript.CurrentRunXPSpent;
            

            // Creates the Saves folder on first run; File.Create below would throw if it were
            // missing.
            string destination = Application.persistentDataPath;
            if (!Directory.Exists(destination + "/Saves"))
            {
                Directory.CreateDirectory(destination + "/Saves");
            }
            BinaryFormatter formatter = new BinaryFormatter();

            // File.Create replaces any existing save.binary with the new record.
            FileStream file = File.Create(destination + "/Saves/save.binary");

            formatter.Serialize(file, this);
            // Length is read before Close, while the stream is still open; it is the number of
            // bytes just written.
            System.Double fileSize = file.Length;
            file.Close();

            //only write a backup if the save file looks valid
            if (fileSize > 500)
            {
                // Advances the rotating backup slot in GlobalData, leaving this record's own
                // lastSaveBackupIndex at the old value. E.g. with the counter at 9: it becomes 10,
                // wraps to 1, backup_1.binary is written, and the record inside it still says 9.
                GlobalData.lastSaveBackupIndex++;
                if (GlobalData.lastSaveBackupIndex > 9)
                {
                    GlobalData.lastSaveBackupIndex = 1;
                }
                // File.Create replaces the file in the chosen slot, so at most nine backups exist,
                // backup_1 to backup_9, and each new one overwrites the slot that follows the last
                // one written.
                FileStream file2 = File.Create(destination + "/Saves/backup_" + GlobalData.lastSaveBackupIndex + ".binary");
                formatter.Serialize(file2, this);
                file2.Close();
            }
            Debug.Log("SAVED");
        }
        
        catch (Exception e)
        {
            // A failed save shows up only in this log line.
            Debug.LogError("Not saved: " + e);
        }
        
        
        
    }

    /// <summary>
    /// Restores state from cloudData when it is non-null, otherwise from disk: attemptNumber 1 to 9
    /// selects backup_&lt;n&gt;.binary and any other value selects save.binary. A missing or
    /// unreadable file moves on to the next number by recursion. E.g. attempt 0 reads save.binary,
    /// then on failure backup_1, backup_2 and so on; after backup_9 a new game starts. A success or
    /// a new game sets the scene start time and loads scene 1, while a failed cloud load does
    /// neither.
    /// </summary>
    public void LoadData(byte[] clouddata, int attemptNumber)
    {
        Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        string destination = Application.persistentDataPath;
        string path = "/Saves/save.binary";
        //check for backup if the first save file fails
        if (attemptNumber >= 1 && attemptNumber <= 9)
        {
            // Attempt 10 keeps the save.binary path, but the check below still rejects it because
            // 10 is above 9.
            path = "/Saves/backup_" + attemptNumber + ".binary";
        }

        // Enters when the selected file exists within the nine attempts, or whenever cloud bytes
        // are given; for cloud data the file check plays no part.
        if ((attemptNumber <= 9 && File.Exists(destination + path)) || clouddata != null)
        {
            SaveData data;
            try
            {
                FileStream file = null;
                // Cloud bytes take priority; the file path is read only when none are given.
                if (clouddata == null)
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // The binder limits which types the formatter may create to those in
                    // SavedTypes; any other type name throws and lands in the catch below.
                    formatter.Binder = new SavedTypes();
                    using (file = File.Open(destination + path, FileMode.Open))
                    data = (SaveData)formatter.Deserialize(file);
                }
                else
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new SavedTypes();
                    using (System.IO.MemoryStream stream = new System.IO.MemoryStream(clouddata))
                    {
                        data = (SaveData)formatter.Deserialize(stream);
                    }
                }


               


                // Fields are copied back in order, and an exception at any step jumps to the catch
                // with the statics above it already replaced. The saved time goes to
                // dateTimeOfSaveLoad; dateTimeAtSceneLoad is set from a clock further down.
                GlobalData.dateTimeOfSaveLoad = data.dateTime;
                GlobalData.lastSaveBackupIndex = data.lastSaveBackupIndex;
                GlobalData.totalSecondsPlayed = data.totalSecondsPlayed;
                GlobalData.AdsViewed = data.AdsViewed;
                // Lists and arrays are handed over as the deserialized objects themselves, so
                // GlobalData holds them from here on.
                GlobalData.AchievementsUnlockedNames = data.AchievementNames;
                
                GlobalData.TriGems = data.TriGems;
                GlobalData.MusicVolume = data.MusicVolume;
                GlobalData.MiningSEVolume = data.MiningSEVolume; GlobalData.SmithingSEVolume = data.SmithingSEVolume; GlobalData.CombatSEVolume = data.CombatSEVolume;
                GlobalData.Numberstyle = data.NumberStyle;
                GlobalData.ScreenRotationEnabled = data.ScreenRotationEnabled;
                GlobalData.MiningAdSkipUnlocked = data.MiningAdSkipUnlocked;
                GlobalData.SmithAdSkipUnlocked = data.SmithAdSkipUnlocked;
                GlobalData.CombatAdSkipUnlocked = data.CombatAdSkipUnlocked;
                GlobalData.MiningDoubleAP = data.MiningDoubleAP;
                GlobalData.SmithDoubleAP = data.SmithDoubleAP;
                GlobalData.CombatDoubleAP = data.CombatDoubleAP;
                GlobalData.MiningDoubleIdle = data.MiningDoubleIdle;
                GlobalData.SmithDoubleIdle = data.SmithDoubleIdle;
                GlobalData.CombatDoubleIdle = data.CombatDoubleIdle;
                GlobalData.MiningDoubleDamage = data.MiningDoubleDamage;
                GlobalData.SmithDoubleDamage = data.SmithDoubleDamage;
                GlobalData.CombatDoubleDamage = data.CombatDoubleDamage;
                GlobalData.TutorialProgress = data.TutorialProgress;
                GlobalData.RatingClicked = data.RatingClicked;


                GlobalData.MiningCounts = data.MiningMetalCounts;
                GlobalData.MiningCountTypes = data.MiningMetalCountTypes;
                GlobalData.SmithingCounts = data.SmithingEquipmentCounts;
                GlobalData.SmithingCountTypes = data.SmithingEquipmentCountTypes;
                GlobalData.CombatCounts = data.CombatEnemyCounts;
                GlobalData.CombatCountTypes = data.CombatEnemyCountTypes;


                MiningScript.PickAxeLevel = data.MiningPickaxeLevel;
                MiningScript.AutoMinerLevel = data.MiningAutoLevel;
                MiningScript.CartLevel = data.MiningCartLevel;
                SmithingScript.HammerLevel = data.SmithingHammerLevel;
                SmithingScript.AutoSmithLevel = data.SmithingAutoLevel;
                SmithingScript.ForgeLevel = data.SmithingForgeLevel;
                SmithingScript.AnvilLevel = data.SmithingAnvilLevel;
                CombatScript.StrengthLevel = data.StrengthLevel;
                CombatScript.SpeedLevel = data.SpeedLevel;
                CombatScript.StaminaLevel = data.StaminaLevel;
                CombatScript.LuckLevel = data.LuckLevel;
                CombatScript.WitLevel = data.WitLevel;


                MiningScript.XP = data.MiningXP;
                GlobalData.MiningAscensions = data.MiningAscensions;
                GlobalData.MiningClicks = data.MiningClicks;
                // Indices were saved as doubles and are truncated back to int.
                MiningScript.CurrentMetalType = (int)data.CurrentMiningMetalIndex;
                MiningScript.AutoSkillUnlocked = data.MiningAutoClickUnlocked;
                MiningScript.TripleDamageSkillUnlocked = data.MiningTripleDamageUnlocked;
                MiningScript.DoubleXPSkillUnlocked = data.MiningDoubleXPUnlocked;
                MiningScript.SecondsAutoSkillCooldown = data.MiningAutoCoooldown;
                MiningScript.SecondsDoubleXPCooldown = data.MiningDoubleCooldown;
                MiningScript.SecondsTripleDamageCooldown = data.MiningTripleCooldown;


                SmithingScript.XP = data.SmithingXP;
                GlobalData.SmithingAscensions = data.SmithingAscensions;
                GlobalData.SmithingClicks = data.SmithingClicks;
                SmithingScript.CurrentItemType = (int)data.CurrentSmithingItemIndex;
                SmithingScript.AutoSkillUnlocked = data.SmithingAutoClickUnlocked;
                SmithingScript.TripleDamageSkillUnlocked = data.SmithingTripleDamageUnlocked;
                SmithingScript.DoubleXPSkillUnlocked = data.SmithingDoubleXPUnlocked;
                SmithingScript.SecondsAutoSkillCooldown = data.SmithingAutoCooldown;
                SmithingScript.SecondsDoubleXPCooldown = data.SmithingDoubleCooldown;
                SmithingScript.SecondsTripleDamageCooldown = data.SmithingTripleCooldown;
                // Rebuilt from scratch rather than merged, so metals held before the load are
                // dropped. The counts list sets the loop length and the types list is read at the
                // same index, so it must be at least as long.
                ResourceManager.metalCounts = new List<ResourceManager.MetalCount>();
                for (int i = 0; i < data.SmithingMetalCountsAvailable.Count; i++)
                {
                    ResourceManager.AddMetal((int)data.SmithingMetalTypesAvailable[i], data.SmithingMetalCountsAvailable[i]);
                }

                CombatScript.XP = data.CombatXP;
                GlobalData.CombatAscensions = data.CombatAscensions;
                GlobalData.CombatClicks = data.CombatClicks;
                CombatScript.AutoSkillUnlocked = data.CombatAutoClickUnlocked;
                CombatScript.TripleDamageSkillUnlocked = data.CombatTripleDamageUnlocked;
                CombatScript.DoubleXPSkillUnlocked = data.CombatDoubleXPUnlocked;
                CombatScript.SecondsAutoSkillCooldown = data.CombatAutoCooldown;
                CombatScript.SecondsDoubleXPCooldown = data.CombatDoubleCooldown;
                CombatScript.SecondsTripleDamageCooldown = data.CombatTripleCooldown;

                GlobalData.AllTimeHighCombatDPS = data.AllTimeHighCombatDPS;
                GlobalData.AllTimeHighMiningDPS = data.AllTimeHighMiningDPS;
                GlobalData.AllTimeHighSmithingDPS = data.AllTimeHighSmithingDPS;
                GlobalData.TimesMiningSkillsUsed = data.TimesMiningSkillsUsed;
                GlobalData.TimesSmithingSkillsUsed = data.TimesSmithingSkillsUsed;
                GlobalData.TimesCombatSkillsUsed = data.TimesCombatSkillsUsed;
                GlobalData.AllTimeHighCombatLevel = data.AllTimeHighCombatLevel;
                CombatScript.Level = data.CurrentCombatLevel;
                CombatScript.HighestLevel = data.CurrentHighCombatLevel;
                CombatScript.autoProgressOn = data.CombatAutoProgressLocked;
                // Each slot is restored only when its saved index is above 0; otherwise
                // CombatScript keeps whatever it already held in that slot. The metal is rebuilt
                // from its saved index with false as the second argument, and the bonus is set
                // after construction.
                if (data.WeaponIndex > 0)
                {
                    CombatScript.Weapon = new Equipment((int)data.WeaponIndex); CombatScript.Weapon.metal = new Metal((int)data.WeaponMetalIndex, false); CombatScript.Weapon.bonus = data.WeaponBonus;
                }
                   
                if (data.ArmorIndex > 0) {
                    CombatScript.Armor = new Equipment((int)data.ArmorIndex); CombatScript.Armor.metal = new Metal((int)data.ArmorMetalIndex, false); CombatScript.Armor.bonus = data.ArmorBonus;
                }
                    
                if (data.HelmetIndex > 0)
                {
                    CombatScript.Helmet = new Equipment((int)data.HelmetIndex); CombatScript.Helmet.metal = new Metal((int)data.HelmetMetalIndex, false); CombatScript.Helmet.bonus = data.HelmetBonus;
                }
                if (data.ShieldIndex > 0)
                {
                    CombatScript.Shield = new Equipment((int)data.ShieldIndex); CombatScript.Shield.metal = new Metal((int)data.ShieldMetalIndex, false); CombatScript.Shield.bonus = data.ShieldBonus;
                }
                    

                MiningScript.CharacterIndex = data.MiningCharIndex;
                GlobalData.MiningAscendBonusAuto = data.MiningAscendBonusAuto;
                GlobalData.MiningAscendBonusPickaxe = data.MiningAscendBonusPickaxe;
                GlobalData.MiningAscendBonusCart = data.MiningAscendBonusCart;
                GlobalData.HighMinerTotalLevel = data.HighMinerLevelTotal;
                GlobalData.HighSmithTotalLevel = data.HighSmithLevelTotal;
                GlobalData.HighCombatTotalLevel = data.HighCombatLevelTotal;
                SmithingScript.CharacterIndex = data.SmithCharIndex;
                GlobalData.SmithingAscendBonusAnvil = data.SmithingAscendBonusAnvil;
                GlobalData.SmithingAscendBonusForge = data.SmithingAscendBonusForge;
                GlobalData.SmithingAscendBonusHammer = data.SmithingAscendBonusHammer;
                GlobalData.SmithingAscendBonusAuto = data.SmithingAscendBonusAuto;
                CombatScript.CharIndex = data.CombatCharIndex;
                GlobalData.CombatAscendBonusLuck = data.CombatAscendBonusLuck;
                GlobalData.CombatAscendBonusStrength = data.CombatAscendBonusStrength;
                GlobalData.CombatAscendBonusStamina = data.CombatAscendBonusStamina;
                GlobalData.CombatAscendBonusSpeed = data.CombatAscendBonusSpeed;
                GlobalData.CombatAscendBonusWit = data.CombatAscendBonusWit;
                GlobalData.MinersUnlocked = data.MinersUnlocked;
                GlobalData.SmithsUnlocked = data.SmithsUnlocked;
                GlobalData.CombatUnlocked = data.CombatUnlocked;

                GlobalData.MiningAscensionPoints = data.MiningAscensionPoints;
                GlobalData.SmithingAscensionPoints = data.SmithingAscensionPoints;
                GlobalData.CombatAscensionPoints = data.CombatAscensionPoints;
                MiningScript.CurrentRunXPSpent = data.CurrentRunMiningXPSpent;
                SmithingScript.CurrentRunXPSpent = data.CurrentRunSmithingXPSpent;
                CombatScript.CurrentRunXPSpent = data.CurrentRunCombatXPSpent;

                if (file != null)
                {
                    file.Close();
                }
                    

                //try to get internet time, otherwise use system time
                if (IdleTime.SetTime())
                {
                    // IdleTime.SetTime() decides the source: its time when it returns true,
                    // otherwise the local clock. This becomes the base that Save adds
                    // timeSinceLevelLoad to.
                    GlobalData.dateTimeAtSceneLoad = IdleTime.GetTime();
                }
                else {
                    Debug.Log("Unable to get internet time.");
                    GlobalData.dateTimeAtSceneLoad = System.DateTime.Now;
                }

                // Scene 1 loads only after every field was copied; a failure on the way skips it
                // and goes to the catch.
                SceneManager.LoadScene(1);
            }
            catch (Exception)
            {
                //try load a backup save file if there is an error loading the first; past the last backup, a new game starts
                if (clouddata == null)
                {
                    // Only file loads retry; the next call tries the next number, and the return
                    // ends this level of recursion. E.g. a corrupt backup_9 leads to attempt 10,
                    // which falls through to the new-game branch.
                    Debug.Log("Load attempt " + attemptNumber);
                    attemptNumber++;
                    LoadData(clouddata, attemptNumber);
                    return;
                }
                //if this is a load from cloud, eat the exception.
            }
            
        }
        else
        {

            // A missing file skips straight to the next number, and clouddata is always null here,
            // since non-null cloud bytes take the branch above. At attempt 9 a missing file ends
            // the search without a tenth call, so both paths reach a new game after backup_9.
            if (attemptNumber < 9)
            {
                Debug.Log("Load attempt " + attemptNumber);
                attemptNumber++;
                LoadData(clouddata, attemptNumber);
                return;
            }
            else
            {
                // No saved values are applied in this branch, so the game starts from whatever the
                // scripts and GlobalData already hold.
                Debug.Log("Save data not found - starting new game.");
                //try to get internet time, otherwise use system time
                if (IdleTime.SetTime())
                {
                    // Same time source as after a successful load, so a new game also has a scene
                    // start time for Save to build on.
                    GlobalData.dateTimeAtSceneLoad = IdleTime.GetTime();
                }
                else
                {
                    Debug.Log("Unable to get internet time.");
                    GlobalData.dateTimeAtSceneLoad = System.DateTime.Now;
                }

                SceneManager.LoadScene(1);
            }
            
        }
       
       
    }

    /// <summary>
    /// Lets a save's bytes, from a file or the cloud, make only the types a save holds, whichever
    /// build wrote them; any other type fails the load.
    /// </summary>
    private class SavedTypes : SerializationBinder
    {
        /// <summary>
        /// The type names a save may contain. Names are compared with assembly details removed on
        /// both sides, so bytes written by another build still bind to these types.
        /// </summary>
        private static readonly Type[] Saved = { typeof(SaveData), typeof(List<double>), typeof(List<int>), typeof(List<string>) };

        /// <summary>
        /// Called by the formatter for each type name in the stream; returns the first listed type
        /// whose stripped full name equals the stripped incoming name, and throws if none does. The
        /// assembly name passed in plays no part in the match.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            foreach (Type type in Saved)
            {
                if (WithoutAssembly(type.FullName) == WithoutAssembly(typeName))
                {
                    return type;
                }
            }
            // The SerializationException reaches LoadData's catch, which moves on to the next
            // backup for file loads and drops cloud data.
            throw new SerializationException("Not part of a save: " + typeName);
        }

        private static string WithoutAssembly(string typeName)
        {
            // Removes each comma and everything after it up to the next bracket, dropping assembly
            // names while keeping generic argument names. E.g.
            // 'System.Collections.Generic.List`1[[System.Double, mscorlib, Version=…,
            // Culture=neutral, PublicKeyToken=…]]' becomes
            // 'System.Collections.Generic.List`1[[System.Double]]', and 'SaveData', having no
            // comma, stays as it is.
            return Regex.Replace(typeName, ",[^\\[\\]]*", "");
        }
    }

}

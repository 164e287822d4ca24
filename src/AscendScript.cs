/*
 * Runs the prestige ("ascension") panel for three skill lines: mining, smithing and combat, chosen
 * by the MINER, BLACKSMITH and COMBAT constants. MakePrefab on an opening instance shows the panel
 * child and calls SetData on it. SetData fills point totals, pending points and per-character
 * upgrade rows from GlobalData and the skill scripts. ConfirmAscend checks the XP-spent threshold,
 * then either lets the player pick among unlocked characters through the rows' buttons or starts
 * at once. StartAscend sets a static per-type flag, plays the animation and closes the panel;
 * Update ends the 7-second countdown by calling Ascend, which adds the points and hands the chosen
 * slot to the skill script. ClickSpend and ClickUnlock spend points on bonus levels and new
 * characters, and the flags, timers and chosen slots are static so they outlive the closed panel.
 */
using UnityEngine;

public class AscendScript : MonoBehaviour {
	/// <summary>
	/// Values for CharacterType and for the type passed to MakePrefab, SetData,
	/// SoundScript.PlayAscend and ShowUnlockMessage; any other value falls through every switch
	/// here and changes nothing.
	/// </summary>
	public const int MINER = 1;
	public const int BLACKSMITH = 2;
	public const int COMBAT = 3;

	/// <summary>
	/// Set by MakePrefab on the opening instance and by SetData on the panel; every switch and the
	/// Update countdown read it, so an instance only acts on the skill line it was last given.
	/// </summary>
	public int CharacterType;
	/// <summary>
	/// True from ConfirmAscend's character choice until JustClose or ClickClose; while set, SetData
	/// keeps DarkScreen visible and ClickUnlock starts an ascension instead of buying an unlock.
	/// </summary>
	bool SelectingAscendCharacter;

	/// <summary>
	/// Static so they survive the panel closing: StartAscend sets a flag, MakePrefab refuses to
	/// reopen that type while it is set, and Update or ClickClose clears it.
	/// </summary>
	public static bool MinerAscending;
	public static bool SmithAscending;
	public static bool CombatAscending;
	/// <summary>
	/// Seconds since StartAscend for each type, zeroed there and advanced by Update; being static,
	/// every instance sees the same counter.
	/// </summary>
	static double secondsSicneMinerAscend;
	static double secondsSinceSmithAscend;
	static double secondsSinceCombatAscend;

	/// <summary>
	/// Slot chosen in StartAscend, kept until the countdown ends so Ascend can hand it to the skill
	/// script; StartAscend(0) is used when no other character is unlocked.
	/// </summary>
	static int chosenMinerIndex = 1;
	static int chosenSmithIndex = 1;
	static int chosenCombatIndex = 1;

	/// <summary>
	/// Ignores the request while that type's countdown is running; otherwise dims the screen, shows
	/// the panel child and fills it through SetData with the same type.
	/// </summary>
	public void MakePrefab (int type) {
		if (type == MINER && MinerAscending)
			return;
		else if (type == BLACKSMITH && SmithAscending)
			return;
		else if (type == COMBAT && CombatAscending)
			return;

		// BlackScreen sits beside the panel under UI, which is why JustClose and ClickClose reach
		// it through the panel's parent to hide it again.
		transform.Find ("UI/BlackScreen").gameObject.SetActive (true);

		CharacterType = type;

		transform.Find ("UI/AscensionPrefab").gameObject.SetActive (true);
		// SetData runs on the panel's own AscendScript, giving it its own CharacterType; this
		// instance keeps a copy too, so while it stays active its Update, not the closed panel's,
		// advances the countdown.
		transform.Find ("UI/AscensionPrefab").transform.GetComponent <AscendScript> ().SetData (CharacterType);
	}

	/// <summary>
	/// Rewrites every label for one skill line from GlobalData and the skill script's current-run
	/// XP; called on open and again after each purchase or unlock, so it has to give the same
	/// result when repeated.
	/// </summary>
	public void SetData (int charType) {
		// During character choice the DarkScreen overlay must stay up, so only a plain refresh
		// hides it.
		if (!SelectingAscendCharacter)
			transform.Find ("DarkScreen").gameObject.SetActive (false);
		
		CharacterType = charType;

		switch (CharacterType) {
			case MINER:
				// Preview of what Ascend will add: spent XP / 10, or / 5 with the double flag,
				// matching Ascend adding the /10 share twice; e.g. 3000 XP spent shows +300, or
				// +600 doubled.
				if (GlobalData.MiningDoubleAP == true)
					transform.Find ("PendingPoints").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Points After Prestige: +" + IdleNumber.StringVersionA (MiningScript.CurrentRunXPSpent / 5);
				else
					transform.Find ("PendingPoints").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Points After Prestige: +" + IdleNumber.StringVersionA (MiningScript.CurrentRunXPSpent / 10);
				
				transform.Find ("PointsText").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Prestige Points: " + IdleNumber.StringVersionA (GlobalData.MiningAscensionPoints);

				// 1000 XP at /10 is the 100 points the label names; ConfirmAscend refuses below
				// the same 1000.
				if (MiningScript.CurrentRunXPSpent < 1000) //min for ascension xp
					transform.Find ("AscendButton").transform.Find ("Text").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Need 100 to Ascend!";
				else
					transform.Find ("AscendButton").transform.Find ("Text").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Ascend!";


				// Rows are named Miner1 to Miner3 while the unlock array is zero-based, hence i -
				// 1. Each row is shown again because ConfirmAscend hides locked ones during
				// character choice.
				for (int i = 1; i < 4; i++) {
					Transform miner = transform.Find ("CharacterPanel").transform.Find ("ScrollPanel").transform.Find ("Scroll View").transform.Find ("Viewport").transform.Find ("Miner" + i).transform;
					miner.gameObject.SetActive (true);
					// Unlocked rows swap the unlock button for the stats block, which also undoes
					// ConfirmAscend's swap; locked rows keep whatever state the scene or an
					// earlier call left.
					if (GlobalData.MinersUnlocked [i-1] == true) {
						miner.Find ("UnlockButton").gameObject.SetActive (false);
						miner.Find ("DataObject").gameObject.SetActive (true);
					}
					
					// The first slot's stats are filled even when its unlock flag is false. Costs
					// shown are for the next level, current + 1, the same amount ClickSpend checks
					// and deducts.
					if (i == 1 || GlobalData.MinersUnlocked [i-1] == true) {
						Transform subObject = miner.Find ("DataObject").transform;
						subObject.Find ("CurrentLevel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.MiningAscendBonusPickaxe [i - 1]);
						subObject.Find ("CurrentLevel2").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.MiningAscendBonusAuto [i - 1]);
						subObject.Find ("CurrentLevel3").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.MiningAscendBonusCart [i - 1]);

						subObject.Find ("UpgradeCost").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (MiningScript.UpgradePickaxeCost (GlobalData.MiningAscendBonusPickaxe [i - 1] + 1)) + " PTS";
						subObject.Find ("UpgradeCost2").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (MiningScript.UpgradeAutoCost (GlobalData.MiningAscendBonusAuto [i - 1] + 1)) + " PTS";
						subObject.Find ("UpgradeCost3").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (MiningScript.UpgradeCartCost (GlobalData.MiningAscendBonusCart [i - 1] + 1)) + " PTS";

						// The label shows the slot's highest total level twice, as a number and as
						// a percent bonus; the XP line it names rotates by slot, here Miner,
						// Blacksmith, then Combat.
						switch (i) {
							case 1:
								subObject.Find ("BonusLabel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Highest Level Total: " + IdleNumber.StringVersionA (GlobalData.HighMinerTotalLevel [i - 1]) + " (+" + IdleNumber.StringVersionA (GlobalData.HighMinerTotalLevel [i - 1]) + "% to all Miner XP)";
								break;
							case 2:
								subObject.Find ("BonusLabel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Highest Level Total: " + IdleNumber.StringVersionA (GlobalData.HighMinerTotalLevel [i - 1]) + " (+" + IdleNumber.StringVersionA (GlobalData.HighMinerTotalLevel [i - 1]) + "% to all Blacksmith XP)";
								break;
							case 3:
								subObject.Find ("BonusLabel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Highest Level Total: " + IdleNumber.StringVersionA (GlobalData.HighMinerTotalLevel [i - 1]) + " (+" + IdleNumber.StringVersionA (GlobalData.HighMinerTotalLevel [i - 1]) + "% to all Combat XP)";
								break;
						}
					}
				}

			break;

			case BLACKSMITH:
				// Same divisors and threshold as mining: /10, or /5 doubled, and 1000 XP for the
				// 100 points.
				if (GlobalData.SmithDoubleAP == true)
					transform.Find ("PendingPoints").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Points After Prestige: +" + IdleNumber.StringVersionA (SmithingScript.CurrentRunXPSpent / 5);
				else
					transform.Find ("PendingPoints").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Points After Prestige: +" + IdleNumber.StringVersionA (SmithingScript.CurrentRunXPSpent / 10);

				transform.Find ("PointsText").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Prestige Points: " + IdleNumber.StringVersionA (GlobalData.SmithingAscensionPoints);

				if (SmithingScript.CurrentRunXPSpent < 1000) //min for ascension xp
					transform.Find ("AscendButton").transform.Find ("Text").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Need 100 to Ascend!";
				else
					transform.Find ("AscendButton").transform.Find ("Text").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Ascend!";


				// Smith rows carry a fourth upgrade, UpgradeCost4, matching ClickSpend's indices 1
				// to 4; their bonus labels run Blacksmith, Combat, then Miner.
				for (int i = 1; i < 4; i++) {
					Transform blacksmith = transform.Find ("CharacterPanel").transform.Find ("ScrollPanel").transform.Find ("Scroll View").transform.Find ("Viewport").transform.Find ("Blacksmith" + i).transform;
					blacksmith.gameObject.SetActive (true);
					if (GlobalData.SmithsUnlocked [i-1] == true) {
						blacksmith.Find ("UnlockButton").gameObject.SetActive (false);
						blacksmith.Find ("DataObject").gameObject.SetActive (true);
					}

					if (i == 1 || GlobalData.SmithsUnlocked [i-1] == true) {
						Transform subObject = blacksmith.Find ("DataObject").transform;
						subObject.Find ("CurrentLevel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.SmithingAscendBonusHammer [i - 1]);
						subObject.Find ("CurrentLevel2").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.SmithingAscendBonusAuto [i - 1]);
						subObject.Find ("CurrentLevel3").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.SmithingAscendBonusForge [i - 1]);
						subObject.Find ("CurrentLevel4").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.SmithingAscendBonusAnvil [i - 1]);

						subObject.Find ("UpgradeCost").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (SmithingScript.UpgradeHammerCost (GlobalData.SmithingAscendBonusHammer [i - 1] + 1)) + " PTS";
						subObject.Find ("UpgradeCost2").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (SmithingScript.UpgradeAutoCost (GlobalData.SmithingAscendBonusAuto [i - 1] + 1)) + " PTS";
						subObject.Find ("UpgradeCost3").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (SmithingScript.UpgradeForgeCost (GlobalData.SmithingAscendBonusForge [i - 1] + 1)) + " PTS";
						subObject.Find ("UpgradeCost4").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (SmithingScript.UpgradeAnvilCost (GlobalData.SmithingAscendBonusAnvil [i - 1] + 1)) + " PTS";

						switch (i) {
							case 1:
								subObject.Find ("BonusLabel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Highest Level Total: " + IdleNumber.StringVersionA (GlobalData.HighSmithTotalLevel [i - 1]) + " (+" + IdleNumber.StringVersionA (GlobalData.HighSmithTotalLevel [i - 1]) + "% to all Blacksmith XP)";
								break;
							case 2:
								subObject.Find ("BonusLabel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Highest Level Total: " + IdleNumber.StringVersionA (GlobalData.HighSmithTotalLevel [i - 1]) + " (+" + IdleNumber.StringVersionA (GlobalData.HighSmithTotalLevel [i - 1]) + "% to all Combat XP)";
								break;
							case 3:
								subObject.Find ("BonusLabel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Highest Level Total: " + IdleNumber.StringVersionA (GlobalData.HighSmithTotalLevel [i - 1]) + " (+" + IdleNumber.StringVersionA (GlobalData.HighSmithTotalLevel [i - 1]) + "% to all Miner XP)";
								break;
						}
					}
				}

			break;

			case COMBAT:
				// Combat uses /50, or /25 doubled, so its 5000 XP threshold is again 100 points;
				// e.g. 10000 XP previews +200, or +400 doubled.
				if (GlobalData.CombatDoubleAP == true)
					transform.Find ("PendingPoints").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Points After Prestige: +" + IdleNumber.StringVersionA (CombatScript.CurrentRunXPSpent / 25);
				else
					transform.Find ("PendingPoints").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Points After Prestige: +" + IdleNumber.StringVersionA (CombatScript.CurrentRunXPSpent / 50);

				transform.Find ("PointsText").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Prestige Points: " + IdleNumber.StringVersionA (GlobalData.CombatAscensionPoints);

				// The label reads "Need" whenever fewer than 5000 XP are spent, with or without
				// the double flag, because the first test already covers every value below 2500.
				if (CombatScript.CurrentRunXPSpent < 5000 || GlobalData.CombatDoubleAP == true && CombatScript.CurrentRunXPSpent < 2500) //min for ascension xp
					transform.Find ("AscendButton").transform.Find ("Text").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Need 100 to Ascend!";
				else
					transform.Find ("AscendButton").transform.Find ("Text").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Ascend!";


				// Combat rows carry five stats, UpgradeCost through UpgradeCost5, matching
				// ClickSpend's indices 1 to 5; their bonus labels run Combat, Miner, then
				// Blacksmith.
				for (int i = 1; i < 4; i++) {
					Transform mob = transform.Find ("CharacterPanel").transform.Find ("ScrollPanel").transform.Find ("Scroll View").transform.Find ("Viewport").transform.Find ("Combat" + i).transform;
					mob.gameObject.SetActive (true);
					if (GlobalData.CombatUnlocked [i-1] == true) {
						mob.Find ("UnlockButton").gameObject.SetActive (false);
						mob.Find ("DataObject").gameObject.SetActive (true);
					}

					if (i == 1 || GlobalData.CombatUnlocked [i-1] == true) {
						Transform subObject = mob.Find ("DataObject").transform;
						subObject.Find ("CurrentLevel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.CombatAscendBonusStrength [i - 1]);
						subObject.Find ("CurrentLevel2").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.CombatAscendBonusSpeed [i - 1]);
						subObject.Find ("CurrentLevel3").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.CombatAscendBonusStamina [i - 1]);
						subObject.Find ("CurrentLevel4").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.CombatAscendBonusWit [i - 1]);
						subObject.Find ("CurrentLevel5").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (GlobalData.CombatAscendBonusLuck [i - 1]);

						subObject.Find ("UpgradeCost").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (CombatScript.UpgradeStrengthCost (GlobalData.CombatAscendBonusStrength [i - 1] + 1)) + " PTS";
						subObject.Find ("UpgradeCost2").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (CombatScript.UpgradeSpeedCost (GlobalData.CombatAscendBonusSpeed [i - 1] + 1)) + " PTS";
						subObject.Find ("UpgradeCost3").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (CombatScript.UpgradeStaminaCost (GlobalData.CombatAscendBonusStamina [i - 1] + 1)) + " PTS";
						subObject.Find ("UpgradeCost4").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (CombatScript.UpgradeWitCost (GlobalData.CombatAscendBonusWit [i - 1] + 1)) + " PTS";
						subObject.Find ("UpgradeCost5").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = IdleNumber.StringVersionA (CombatScript.UpgradeLuckCost (GlobalData.CombatAscendBonusLuck [i - 1] + 1)) + " PTS";

						switch (i) {
							case 1:
								subObject.Find ("BonusLabel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Highest Level Total: " + IdleNumber.StringVersionA (GlobalData.HighCombatTotalLevel [i - 1]) + " (+" + IdleNumber.StringVersionA (GlobalData.HighCombatTotalLevel [i - 1]) + "% to all Combat XP)";
								break;
							case 2:
								subObject.Find ("BonusLabel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Highest Level Total: " + IdleNumber.StringVersionA (GlobalData.HighCombatTotalLevel [i - 1]) + " (+" + IdleNumber.StringVersionA (GlobalData.HighCombatTotalLevel [i - 1]) + "% to all Miner XP)";
								break;
							case 3:
								subObject.Find ("BonusLabel").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "Highest Level Total: " + IdleNumber.StringVersionA (GlobalData.HighCombatTotalLevel [i - 1]) + " (+" + IdleNumber.StringVersionA (GlobalData.HighCombatTotalLevel [i - 1]) + "% to all Blacksmith XP)";
								break;
						}
					}
				}

			break;
		}
	}

	/// <summary>
	/// Handler for the ascend button: stops below the XP threshold (1000 for mining and smithing,
	/// 5000 for combat), then either opens character choice or ascends at once with the first
	/// character.
	/// </summary>
	public void ConfirmAscend () {
		switch (CharacterType) {
			case MINER:
				if (MiningScript.CurrentRunXPSpent < 1000)
					return;
			break;
			case BLACKSMITH:
				if (SmithingScript.CurrentRunXPSpent < 1000)
					return;
			break;
			case COMBAT:
				if (CombatScript.CurrentRunXPSpent < 5000)
					return;
			break;
		}
		
		// Only indices 1 and 2 are checked: index 0 is the first character, so choice is offered
		// only when a second or third one exists.
		bool haveUnlocks = false;

		switch (CharacterType) {
			case MINER:
				if (GlobalData.MinersUnlocked [1] == true || GlobalData.MinersUnlocked [2] == true) {
					haveUnlocks = true;
				}
				break;
			case BLACKSMITH:
				if (GlobalData.SmithsUnlocked [1] == true || GlobalData.SmithsUnlocked [2] == true) {
					haveUnlocks = true;
				}
				break;
			case COMBAT:
				if (GlobalData.CombatUnlocked [1] == true || GlobalData.CombatUnlocked [2] == true) {
					haveUnlocks = true;
				}
				break;
		}

		// Choice mode: each unlocked row's button is relabelled ASCEND! and, through ClickUnlock,
		// leads to StartAscend; rows of locked characters are hidden until SetData shows them
		// again.
		if (haveUnlocks == true) {
			SelectingAscendCharacter = true;
			transform.Find ("DarkScreen").gameObject.SetActive (true);

			switch (CharacterType) {
				case MINER:
					for (int i = 1; i < 4; i++) {
						if (GlobalData.MinersUnlocked [i-1] == true) {
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Miner" + i + "/DataObject").gameObject.SetActive (false);
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Miner" + i + "/UnlockButton").gameObject.SetActive (true);;
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Miner" + i + "/UnlockButton").transform.Find("Text").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "ASCEND!";
						} else {
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Miner" + i).gameObject.SetActive (false);
						}
					}
				break;

				case BLACKSMITH:
					for (int i = 1; i < 4; i++) {
						if (GlobalData.SmithsUnlocked [i-1] == true) {
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Blacksmith" + i + "/DataObject").gameObject.SetActive (false);
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Blacksmith" + i + "/UnlockButton").gameObject.SetActive (true);;
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Blacksmith" + i + "/UnlockButton").transform.Find("Text").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "ASCEND!";
						} else {
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Blacksmith" + i).gameObject.SetActive (false);
						}
					}
				break;

				case COMBAT:
					for (int i = 1; i < 4; i++) {
						if (GlobalData.CombatUnlocked [i-1] == true) {
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Combat" + i + "/DataObject").gameObject.SetActive (false);
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Combat" + i + "/UnlockButton").gameObject.SetActive (true);;
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Combat" + i + "/UnlockButton").transform.Find("Text").transform.GetComponent <TMPro.TextMeshProUGUI> ().text = "ASCEND!";
						} else {
							transform.Find ("CharacterPanel/ScrollPanel/Scroll View/Viewport/Combat" + i).gameObject.SetActive (false);
						}
					}
				break;
			}
		} else {
			// No other character is unlocked, so ascension starts straight away with slot 0, the
			// first character.
			switch (CharacterType) {
				case MINER:
					if (MiningScript.CurrentRunXPSpent >= 1000)
						StartAscend (0);
				break;
				case BLACKSMITH:
					if (SmithingScript.CurrentRunXPSpent >= 1000)
						StartAscend (0);
				break;
				case COMBAT:
					if (CombatScript.CurrentRunXPSpent >= 5000)
						StartAscend (0);
				break;
			}
		}
	}

	/// <summary>
	/// Points are not added here: this sets the type's static flag, zeroes its timer and stores the
	/// slot, plays the ascend animation and closes the panel; Update calls Ascend once 7 seconds
	/// have passed.
	/// </summary>
	public void StartAscend (int charIndex) {
		SoundScript.PlayAscend (CharacterType);
		switch (CharacterType) {
			case MINER:
				MinerAscending = true;
				secondsSicneMinerAscend = 0.0;

				chosenMinerIndex = charIndex;

				// Layer -1 lets the Animator find the layer holding MinerAscend, and normalized
				// time 0 restarts it from its first frame; the clone is looked up two levels above
				// this panel.
				transform.parent.parent.Find ("MinerPanel/Miner(Clone)").transform.GetComponent <Animator> ().Play ("MinerAscend", -1, 0f);
				SetCharacter (charIndex);
				JustClose ();
			break;

			case BLACKSMITH:
				SmithAscending = true;
				secondsSinceSmithAscend = 0.0;

				chosenSmithIndex = charIndex;

				transform.parent.parent.Find ("SmithPanel/Smith(Clone)").transform.GetComponent <Animator> ().Play ("SmithAscend", -1, 0f);
				SetCharacter (charIndex);
				JustClose ();
			break;

			case COMBAT:
				CombatAscending = true;
				secondsSinceCombatAscend = 0.0;

				chosenCombatIndex = charIndex;

				// Combat also stores the slot on CombatScript.CharIndex before SetCharacter
				// switches the hero.
				CombatScript.CharIndex = charIndex;

				transform.parent.parent.Find ("HeroPanel/Hero(Clone)").transform.GetComponent <Animator> ().Play ("WarriorAscend", -1, 0f);
				SetCharacter (charIndex);
				JustClose ();
			break;
		}
	}

	/// <summary>
	/// Switches the active character at the start of the countdown; only combat does so, through
	/// the CombatScript on GlobalFunctions.Canvas3, while the mining and smithing cases leave it as
	/// is.
	/// </summary>
	void SetCharacter (int charIndex) {
		switch (CharacterType) {
			case MINER:

			break;
			case BLACKSMITH:
			
			break;
			case COMBAT:
				GlobalFunctions.Canvas3.GetComponent <CombatScript> ().SetCharacter (charIndex);
			break;
		}
	}

	/// <summary>
	/// Finishes an ascension after the countdown: clears the flag, adds points and calls the skill
	/// script's Ascend on this GameObject with the slot stored by StartAscend. Doubling adds the
	/// same share twice, so 4000 mining XP gives 400, or 800 doubled.
	/// </summary>
	public void Ascend (int ChosenCharacterIndex) {
		switch (CharacterType) {
			case MINER:
				MinerAscending = false;
				GlobalData.MiningAscensionPoints += (MiningScript.CurrentRunXPSpent / 10);
				if (GlobalData.MiningDoubleAP == true)
					GlobalData.MiningAscensionPoints += (MiningScript.CurrentRunXPSpent / 10);

				transform.GetComponent <MiningScript> ().Ascend (chosenMinerIndex);
			break;
			case BLACKSMITH:
				SmithAscending = false;
				GlobalData.SmithingAscensionPoints += (SmithingScript.CurrentRunXPSpent / 10);
				if (GlobalData.SmithDoubleAP == true)
					GlobalData.SmithingAscensionPoints += (SmithingScript.CurrentRunXPSpent / 10);

				transform.GetComponent <SmithingScript> ().Ascend (chosenSmithIndex);
			break;
			case COMBAT:
				CombatAscending = false;
				GlobalData.CombatAscensionPoints += (CombatScript.CurrentRunXPSpent / 50);
				if (GlobalData.CombatDoubleAP == true)
					GlobalData.CombatAscensionPoints += (CombatScript.CurrentRunXPSpent / 50);

				transform.GetComponent <CombatScript> ().Ascend (chosenCombatIndex);
			break;
		}
	}

	/// <summary>
	/// Closes the panel without touching the ascending flags, so a countdown begun in StartAscend
	/// keeps running.
	/// </summary>
	void JustClose () {
		SelectingAscendCharacter = false;

		transform.parent.Find ("BlackScreen").gameObject.SetActive (false);

		gameObject.SetActive (false);
	}

	/// <summary>
	/// Close button: as JustClose, but also clears the current type's ascending flag, so Update
	/// will not call Ascend for that type afterwards.
	/// </summary>
	public void ClickClose () {
		switch (CharacterType) {
			case MINER:
				MinerAscending = false;
			break;
			case BLACKSMITH:
				SmithAscending = false;
			break;
			case COMBAT:
				CombatAscending = false;
			break;
		}

		SelectingAscendCharacter = false;

		transform.parent.Find ("BlackScreen").gameObject.SetActive (false);

		gameObject.SetActive (false);
	}

	public void ClickApply () {

	}

	/// <summary>
	/// Buys one level of an ascension bonus. The argument holds two integers separated by a space,
	/// character slot (1-based) then upgrade; a string without two integers makes int.Parse or the
	/// array index throw, and an unknown upgrade number does nothing.
	/// </summary>
	public void ClickSpend (string charAndIndex) {
		// "2 3" on the mining panel gives slot 2 and upgrade 3, raising MiningAscendBonusCart[1].
		int char_index = int.Parse (charAndIndex.Split (' ') [0]);
		int upg_index = int.Parse (charAndIndex.Split (' ') [1]);

		switch (CharacterType) {
			case MINER:
				switch (upg_index) {
					case 1:
						// The next level's cost, current + 1, is checked and then deducted; if
						// points fall short nothing changes. SetValues on the skill script two
						// levels up applies the bonus before SetData refreshes labels and costs.
						if (GlobalData.MiningAscensionPoints >= MiningScript.UpgradePickaxeCost (GlobalData.MiningAscendBonusPickaxe [char_index - 1] + 1)) {
							GlobalData.MiningAscensionPoints -= MiningScript.UpgradePickaxeCost (GlobalData.MiningAscendBonusPickaxe [char_index - 1] + 1);
							GlobalData.MiningAscendBonusPickaxe [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <MiningScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
					case 2:
						if (GlobalData.MiningAscensionPoints >= MiningScript.UpgradeAutoCost (GlobalData.MiningAscendBonusAuto [char_index - 1] + 1)) {
							GlobalData.MiningAscensionPoints -= MiningScript.UpgradeAutoCost (GlobalData.MiningAscendBonusAuto [char_index - 1] + 1);
							GlobalData.MiningAscendBonusAuto [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <MiningScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
					case 3:
						if (GlobalData.MiningAscensionPoints >= MiningScript.UpgradeCartCost (GlobalData.MiningAscendBonusCart [char_index - 1] + 1)) {
							GlobalData.MiningAscensionPoints -= MiningScript.UpgradeCartCost (GlobalData.MiningAscendBonusCart [char_index - 1] + 1);
							GlobalData.MiningAscendBonusCart [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <MiningScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
				}
			break;
			case BLACKSMITH:
				switch (upg_index) {
					case 1:
						if (GlobalData.SmithingAscensionPoints >= SmithingScript.UpgradeHammerCost (GlobalData.SmithingAscendBonusHammer [char_index - 1] + 1)) {
							GlobalData.SmithingAscensionPoints -= SmithingScript.UpgradeHammerCost (GlobalData.SmithingAscendBonusHammer [char_index - 1] + 1);
							GlobalData.SmithingAscendBonusHammer [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <SmithingScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
					case 2:
						if (GlobalData.SmithingAscensionPoints >= SmithingScript.UpgradeAutoCost (GlobalData.SmithingAscendBonusAuto [char_index - 1] + 1)) {
							GlobalData.SmithingAscensionPoints -= SmithingScript.UpgradeAutoCost (GlobalData.SmithingAscendBonusAuto [char_index - 1] + 1);
							GlobalData.SmithingAscendBonusAuto [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <SmithingScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
					case 3:
						if (GlobalData.SmithingAscensionPoints >= SmithingScript.UpgradeForgeCost (GlobalData.SmithingAscendBonusForge [char_index - 1] + 1)) {
							GlobalData.SmithingAscensionPoints -= SmithingScript.UpgradeForgeCost (GlobalData.SmithingAscendBonusForge [char_index - 1] + 1);
							GlobalData.SmithingAscendBonusForge [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <SmithingScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
					case 4:
						if (GlobalData.SmithingAscensionPoints >= SmithingScript.UpgradeAnvilCost (GlobalData.SmithingAscendBonusAnvil [char_index - 1] + 1)) {
							GlobalData.SmithingAscensionPoints -= SmithingScript.UpgradeAnvilCost (GlobalData.SmithingAscendBonusAnvil [char_index - 1] + 1);
							GlobalData.SmithingAscendBonusAnvil [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <SmithingScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
				}
			break;
			case COMBAT:
				switch (upg_index) {
					case 1:
						if (GlobalData.CombatAscensionPoints >= CombatScript.UpgradeStrengthCost (GlobalData.CombatAscendBonusStrength [char_index - 1] + 1)) {
							GlobalData.CombatAscensionPoints -= CombatScript.UpgradeStrengthCost (GlobalData.CombatAscendBonusStrength [char_index - 1] + 1);
							GlobalData.CombatAscendBonusStrength [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <CombatScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
					case 2:
						if (GlobalData.CombatAscensionPoints >= CombatScript.UpgradeSpeedCost (GlobalData.CombatAscendBonusSpeed [char_index - 1] + 1)) {
							GlobalData.CombatAscensionPoints -= CombatScript.UpgradeSpeedCost (GlobalData.CombatAscendBonusSpeed [char_index - 1] + 1);
							GlobalData.CombatAscendBonusSpeed [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <CombatScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
					case 3:
						if (GlobalData.CombatAscensionPoints >= CombatScript.UpgradeStaminaCost (GlobalData.CombatAscendBonusStamina [char_index - 1] + 1)) {
							GlobalData.CombatAscensionPoints -= CombatScript.UpgradeStaminaCost (GlobalData.CombatAscendBonusStamina [char_index - 1] + 1);
							GlobalData.CombatAscendBonusStamina [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <CombatScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
					case 4:
						if (GlobalData.CombatAscensionPoints >= CombatScript.UpgradeWitCost (GlobalData.CombatAscendBonusWit [char_index - 1] + 1)) {
							GlobalData.CombatAscensionPoints -= CombatScript.UpgradeWitCost (GlobalData.CombatAscendBonusWit [char_index - 1] + 1);
							GlobalData.CombatAscendBonusWit [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <CombatScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
					case 5:
						if (GlobalData.CombatAscensionPoints >= CombatScript.UpgradeLuckCost (GlobalData.CombatAscendBonusLuck [char_index - 1] + 1)) {
							GlobalData.CombatAscensionPoints -= CombatScript.UpgradeLuckCost (GlobalData.CombatAscendBonusLuck [char_index - 1] + 1);
							GlobalData.CombatAscendBonusLuck [char_index - 1]++;
							transform.parent.parent.transform.GetComponent <CombatScript> ().SetValues ();
							SetData (CharacterType);
						}
						break;
				}
			break;
		}
	}

	/// <summary>
	/// Popup announcing a bought character, passing the skill type and a display time of 10.0f to
	/// PopupTextScript.
	/// </summary>
	void ShowUnlockMessage (int type) {
		PopupTextScript.ShowVersatileText (type, "You've unlocked a new character!\n\nThey will be available after any future Prestige!", 10.0f);
	}

	/// <summary>
	/// Shared by each row's unlock button: in choice mode the index is the slot to ascend with;
	/// otherwise index 1 buys the second character for 1000 points and index 2 the third for
	/// 1,000,000. Other indices or too few points change nothing, and SetData then swaps the bought
	/// row to its stats.
	/// </summary>
	public void ClickUnlock (int index) {
		if (SelectingAscendCharacter == true) {
			StartAscend (index);
		} else {
			switch (CharacterType) {
				case MINER:
					switch (index) {
						case 1:
							if (GlobalData.MiningAscensionPoints >= 1000) {
								GlobalData.MiningAscensionPoints -= 1000;
								GlobalData.MinersUnlocked [1] = true;
								ShowUnlockMessage (MINER);
								SetData (MINER);
							}
						break;
						case 2:
							if (GlobalData.MiningAscensionPoints >= 1000000) {
								GlobalData.MiningAscensionPoints -= 1000000;
								GlobalData.MinersUnlocked [2] = true;
								ShowUnlockMessage (MINER);
								SetData (MINER);
							}
						break;
					}
				break;
				case BLACKSMITH:
					switch (index) {
						case 1:
							if (GlobalData.SmithingAscensionPoints >= 1000) {
								GlobalData.SmithingAscensionPoints -= 1000;
								GlobalData.SmithsUnlocked [1] = true;
								ShowUnlockMessage (BLACKSMITH);
								SetData (BLACKSMITH);
							}
						break;
						case 2:
							if (GlobalData.SmithingAscensionPoints >= 1000000) {
								GlobalData.SmithingAscensionPoints -= 1000000;
								GlobalData.SmithsUnlocked [2] = true;
								ShowUnlockMessage (BLACKSMITH);
								SetData (BLACKSMITH);
							}
						break;
					}
				break;
				case COMBAT:
					switch (index) {
						case 1:
							if (GlobalData.CombatAscensionPoints >= 1000) {
								GlobalData.CombatAscensionPoints -= 1000;
								GlobalData.CombatUnlocked [1] = true;
								ShowUnlockMessage (COMBAT);
								SetData (COMBAT);
							}
						break;
						case 2:
							if (GlobalData.CombatAscensionPoints >= 1000000) {
								GlobalData.CombatAscensionPoints -= 1000000;
								GlobalData.CombatUnlocked [2] = true;
								ShowUnlockMessage (COMBAT);
								SetData (COMBAT);
							}
						break;
					}
				break;
			}
		}
	}

	// Start is called before the first frame update
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		// Only an active instance whose CharacterType matches advances the shared timer, since
		// Unity skips Update on the deactivated panel. The flag is cleared before Ascend so a
		// later frame cannot run it again.
		if (MinerAscending == true && CharacterType == MINER) {
			secondsSicneMinerAscend += Time.deltaTime;

			if (secondsSicneMinerAscend >= 7.0) {
				MinerAscending = false;
				Ascend (chosenMinerIndex);
			}
		}

		// Same 7-second countdown for smithing, finishing with the slot stored in
		// chosenSmithIndex.
		if (SmithAscending == true && CharacterType == BLACKSMITH) {
			secondsSinceSmithAscend += Time.deltaTime;

			if (secondsSinceSmithAscend >= 7.0) {
				SmithAscending = false;
				Ascend (chosenSmithIndex);
			}
		}

		// Same 7-second countdown for combat; the hero was already switched by SetCharacter when
		// it began.
		if (CombatAscending == true && CharacterType == COMBAT) {
			secondsSinceCombatAscend += Time.deltaTime;

			if (secondsSinceCombatAscend >= 7.0) {
				CombatAscending = false;
				Ascend (chosenCombatIndex);
			}
		}
	}
}

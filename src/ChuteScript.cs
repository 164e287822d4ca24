/*
 * Spawns reward crates on a shared countdown and drifts each one leftward across three canvas
 * panels until it is tapped or leaves the screen. UpdateTimer lowers a static countdown and calls
 * AddChute, which puts a crate on Canvas3. Start rolls the crate's reward. Update moves and bobs
 * the crate and reparents it from panel 3 to 2 to 1. Tap grants the reward once, then destroys the
 * crate.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChuteScript : MonoBehaviour {

    private const int TYPE_ORE = 1;
    private const int TYPE_FREE_SMELT = 2;
    private const int TYPE_EQUIPMENT_UPGRADE = 3;
    private const int TYPE_GEMS = 4;

    /// <summary>
    /// Class-wide countdown shared by every crate, so only one timer runs no matter how many crates
    /// are on screen.
    /// </summary>
    private static float secondsToNextCrate = 60; //First crate at 1 minute
    private static float secondsPerCrate = 180; //3 minutes
    /// <summary>
    /// Prefab cache, loaded on the first AddChute and reused afterwards.
    /// </summary>
    private static GameObject ChuteObject;
    private int type;
    private RectTransform rectTransform;
    /// <summary>
    /// Counts down 3, 2, 1 as the crate moves from Canvas3 to Canvas1; each panel has its own x
    /// range.
    /// </summary>
    private int currentPanel = 3;
    private float xPos = 1150;
    private float xSpeed = 35;
    private float yPos = 120;
    private bool floatingDown = true;
    private float secondsPaused;
    private bool pausing;
    private bool tapped;

    /// <summary>
    /// Re-rolls until the type is allowed: the equipment upgrade is only kept when at least one
    /// slot is filled. The other three types are always accepted, so the loop ends.
    /// </summary>
    public void SetReward() {
        bool validReward = false;
        while (!validReward) {
            // The integer overload excludes the upper bound, giving 1 to 4.
            type = Random.Range(1, 5);
            if (type != TYPE_EQUIPMENT_UPGRADE || CombatScript.Weapon != null || CombatScript.Armor != null || CombatScript.Helmet != null || CombatScript.Shield != null) {
                validReward = true;
            }
        }
    }

    public static void AddChute() {
        if (ChuteObject == null) {
            ChuteObject = Resources.Load<GameObject>("Random/ChuteObject");
        }
        GameObject chute = Object.Instantiate<GameObject>(ChuteObject);
        chute.transform.SetParent(GlobalFunctions.Canvas3.transform.Find("ChuteLayer"));
    }

    public void Tap() {
        // Blocks a second reward while the 0.6 second tap animation plays before the object is
        // destroyed.
        if (tapped) return;
        tapped = true;
        transform.GetComponent<Animator>().Play("ChuteTap");
        Destroy(gameObject, 0.6f);
        SoundScript.PlayCrate();
        switch (type) {
            case TYPE_ORE:
                PopupTextScript.ShowVersatileText(1, "Ore Drop!\n10 metal gained.", 5);
                GlobalFunctions.Canvas1.GetComponent<MiningScript>().AddCartMetal(10);
                break;
            case TYPE_FREE_SMELT:
                PopupTextScript.ShowVersatileText(2, "Free ingots!\nSmith will auto-smelt the next 50 ore.", 5);
                SmithingScript.FreeSmelts += 50;
                break;
            case TYPE_GEMS:
                PopupTextScript.ShowVersatileText(2, "TRIGEMS!!\nThree free TriGems were inside the crate!", 5);
                GlobalData.TriGems += 3;
                break;
            case TYPE_EQUIPMENT_UPGRADE:
                // Codes 1 to 4 stand for weapon, armor, shield and helmet, in the same order as
                // the cases below.
                List<int> possible = new List<int>();
                if (CombatScript.Weapon != null) possible.Add(1);
                if (CombatScript.Armor != null) possible.Add(2);
                if (CombatScript.Shield != null) possible.Add(3);
                if (CombatScript.Helmet != null) possible.Add(4);
                // SetReward only kept this type if a slot was filled, but an ascension between
                // spawn and tap empties every slot: then the crate holds nothing.
                if (possible.Count == 0) break;
                // Picks one filled slot with equal chance.
                switch (possible[Random.Range(0, possible.Count)]) {
                    case 1:
                        PopupTextScript.ShowVersatileText(3, "Equipment drop!\n+1 Bonus to your Weapon.", 5);
                        ++CombatScript.Weapon.bonus;
                        CombatScript.SetEquipment();
                        CombatScript.ShowEquipmentPop(1);
                        break;
                    case 2:
                        PopupTextScript.ShowVersatileText(3, "Equipment drop!\n+1 Bonus to your Armor.", 5);
                        ++CombatScript.Armor.bonus;
                        CombatScript.SetEquipment();
                        CombatScript.ShowEquipmentPop(3);
                        break;
                    case 3:
                        PopupTextScript.ShowVersatileText(3, "Equipment drop!\n+1 Bonus to your Shield.", 5);
                        ++CombatScript.Shield.bonus;
                        CombatScript.SetEquipment();
                        CombatScript.ShowEquipmentPop(2);
                        break;
                    case 4:
                        PopupTextScript.ShowVersatileText(3, "Equipment drop!\n+1 Bonus to your Helmet.", 5);
                        ++CombatScript.Helmet.bonus;
                        CombatScript.SetEquipment();
                        CombatScript.ShowEquipmentPop(4);
                        break;
                }
                break;
            default: break;
        }
    }

    // Use this for initialization
    void Start() {
        rectTransform = transform.GetComponent<RectTransform>();
        SetReward();
    }

    // Update is called once per frame
    void Update() {
        // A tapped crate stops moving and stays in place while its animation plays.
        if (tapped) return;
        xPos -= xSpeed * Time.deltaTime;
        if (!pausing) {
            if (floatingDown) {
                // The vertical speed is a third of the horizontal: 35 / 3 ≈ 11.7 units per second.
                // The first drop from 120 to below 115 takes about 0.43 s, and each later 10-unit
                // swing takes about 0.86 s.
                yPos -= xSpeed * Time.deltaTime / 3;
                if (yPos < 115) {
                    pausing = true;
                    secondsPaused = 0;
                }
            } else {
                yPos += xSpeed * Time.deltaTime / 3;
                if (yPos > 125) {
                    pausing = true;
                    secondsPaused = 0;
                }
            }
        } else {
            secondsPaused += Time.deltaTime;
            // After a one-second pause at either end, the drift reverses.
            if (secondsPaused > 1) {
                pausing = false;
                floatingDown = !floatingDown;
            }
        }

        // Each panel uses its own coordinates, so x jumps on reparenting. At 35 units per second,
        // panel 3 (1150 to 580) takes about 16 s, panel 2 (700 to 150) about 16 s, and panel 1
        // (300 to below -300) about 17 s.
        if (currentPanel == 3 && xPos <= 580) {
            currentPanel = 2;
            xPos = 700;
            transform.SetParent(GlobalFunctions.Canvas2.transform.Find("ChuteLayer"));
        }
        else if (currentPanel == 2 && xPos <= 150) {
            currentPanel = 1;
            xPos = 300;
            transform.SetParent(GlobalFunctions.Canvas1.transform.Find("ChuteLayer"));
        }
        else if (currentPanel == 1 && xPos < -300) {
            Destroy(gameObject);
            return;
        }

        rectTransform.anchoredPosition = new Vector2(xPos, yPos);
    }

    public static void UpdateTimer(float seconds) {
        secondsToNextCrate -= seconds;
        if (secondsToNextCrate <= 0) {
            // Resets to the full period instead of carrying over the overshoot, so one large step
            // spawns only one crate. The first crate comes after 60 counted seconds, and each
            // later one after 180.
            secondsToNextCrate = secondsPerCrate;
            AddChute();
        }
    }
}

/*
 * Runs the TriGem store: buying TriGem packs with real money through Unity IAP, and spending
 * TriGems on upgrades for the mining, smithing or combat mode chosen by SetData. The IAP
 * controller lives in static fields, so one initialization serves every store instance. Start
 * begins that initialization and the OnInitialized callback completes it. Purchases start in
 * BuyProductID and are credited and saved in ProcessPurchase. Each upgrade click checks the
 * matching GlobalData flag and the balance, deducts the cost, sets the flag, shows a popup and
 * calls SetData again so the labels show the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using TMPro;
using UnityEngine.SceneManagement;
using System;

public class StoreScript : MonoBehaviour, IStoreListener {

    /// <summary>
    /// Static so the controller outlives any one store panel; both fields stay null until
    /// OnInitialized, and IsInitialized needs both.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Product ids registered in InitializePurchasing and compared exactly, case-sensitively, in
    /// ProcessPurchase.
    /// </summary>
    public const string BUY75 = "ttbuy75";
    public const string BUY450 = "ttbuy450";
    public const string BUY1000 = "ttbuy1000";

    /// <summary>
    /// Mode ids with the same values as SoundScript's; SetData and every upgrade handler switch on
    /// them.
    /// </summary>
    public const int MINER = 1;
    public const int SMITH = 2;
    public const int COMBAT = 3;

    /// <summary>
    /// Mode this store is showing, set by SetData; the upgrade handlers read it, so SetData must
    /// run before any upgrade click.
    /// </summary>
    public int type;

    /// <summary>
    /// Refreshes the balance text and the upgrade labels for the given mode. An unlocked upgrade
    /// shows Unlocked!, an unbought damage upgrade is reset to its price label, and the other
    /// labels are left as they are while locked. The child paths must match the panel's hierarchy
    /// exactly, and a type other than 1–3 updates only the balance.
    /// </summary>
    public void SetData(int type) {
        this.type = type;
        Debug.Log(type);
        transform.Find("PointsText").GetComponent<TextMeshProUGUI>().text = "Your Trigems: " + IdleNumber.StringVersionA(GlobalData.TriGems);
        switch (type) {
            case MINER:
                if (GlobalData.MiningAdSkipUnlocked) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/AdButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                if (GlobalData.MiningDoubleAP) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/APButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                if (GlobalData.MiningDoubleDamage) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/DamageButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                else {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/DamageButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "~50 TriGems ~";
                }
                if (GlobalData.MiningDoubleIdle) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/IdleButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                break;
            case SMITH:
                if (GlobalData.SmithAdSkipUnlocked) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/AdButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                if (GlobalData.SmithDoubleAP) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/APButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                if (GlobalData.SmithDoubleDamage) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/DamageButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                else {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/DamageButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "~50 TriGems ~";
                }
                if (GlobalData.SmithDoubleIdle) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/IdleButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                break;
            case COMBAT:
                if (GlobalData.CombatAdSkipUnlocked) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/AdButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                if (GlobalData.CombatDoubleAP) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/APButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                if (GlobalData.CombatDoubleDamage) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/DamageButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                else {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/DamageButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "~50 TriGems ~";
                }
                if (GlobalData.CombatDoubleIdle) {
                    transform.Find("StorePanel/ScrollPanel/Scroll View/Viewport/IdleButton/TitleLabel").GetComponent<TextMeshProUGUI>().text = "Unlocked!";
                }
                break;
        }
    }

    /// <summary>
    /// Pack buttons only start a purchase; gems are credited later in ProcessPurchase.
    /// </summary>
    public void ClickBuy75() {
        BuyProductID(BUY75);
    }

    public void ClickBuy450() {
        BuyProductID(BUY450);
    }

    public void ClickBuy1k() {
        BuyProductID(BUY1000);
    }

    /// <summary>
    /// True only after OnInitialized has stored both objects.
    /// </summary>
    private bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Failed or cancelled purchases are only logged; no popup appears and nothing is credited.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// Registers the three packs as consumables, so each can be bought again and again, and starts
    /// asynchronous initialization with this object as the listener. The result arrives in
    /// OnInitialized or OnInitializeFailed, and the method returns at once if already initialized.
    /// </summary>
    public void InitializePurchasing() {
        if (IsInitialized()) { return; }
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(BUY75, ProductType.Consumable);
        builder.AddProduct(BUY450, ProductType.Consumable);
        builder.AddProduct(BUY1000, ProductType.Consumable);

        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Buys by raw product id, e.g. BUY450.
    /// </summary>
    public void BuyConsumable(string type) {
        BuyProductID(type);
    }

    private void BuyProductID(string productId) {
        if (IsInitialized()) {
            // WithID gives null for an id not in the configured catalog; the next check treats
            // that like an unavailable product.
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Only opens the platform purchase flow; the outcome returns later through
                // ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase [" + productId + "]");
                // The notice uses MINER as its location no matter which mode's store is open.
                PopupTextScript.ShowVersatileText(MINER, "The product you have requested is not currently available.  You have not been charged.  Please try again, soon!", 20f);
            }
        }
        else {
            // A click before initialization finishes is only logged; the player sees no popup.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Callback from UnityPurchasing.Initialize; storing both objects makes IsInitialized true and
    /// enables buying.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    /// <summary>
    /// After a failure the fields stay null, so the next store's Start tries to initialize again.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Called by Unity IAP for each completed purchase, including one left pending from an earlier
    /// session. Credits the pack's gems, shows a thank-you popup and saves; an unknown id is only
    /// logged and credits nothing.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args) {
        if (String.Equals(args.purchasedProduct.definition.id, BUY75, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GlobalData.TriGems += 75;
            PopupTextScript.ShowVersatileText(MINER, "Thank you!  75 TriGems obtained!", 10);
            // The save runs before Complete is returned, so the new balance does not wait on a
            // later save.
            new SaveData().Save();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, BUY450, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GlobalData.TriGems += 450;
            PopupTextScript.ShowVersatileText(MINER, "Thank you!  450 TriGems obtained!", 10);
            new SaveData().Save();
        }
        else if (String.Equals(args.purchasedProduct.definition.id, BUY1000, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GlobalData.TriGems += 1000;
            PopupTextScript.ShowVersatileText(MINER, "Thank you!  1,000 TriGems obtained!", 10);
            new SaveData().Save();
        } else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Calls ClickStore on each mode whose store is flagged open, using the canvases held by
        // GlobalFunctions; this also runs after an unrecognized product.
        if (MiningScript.StoreOpen) {
            GlobalFunctions.Canvas1.GetComponent<MiningScript>().ClickStore();
        }
        if (SmithingScript.StoreOpen) {
            GlobalFunctions.Canvas2.GetComponent<SmithingScript>().ClickStore();
        }
        if (CombatScript.StoreOpen) {
            GlobalFunctions.Canvas3.GetComponent<CombatScript>().ClickStore();
        }
        // Complete tells Unity IAP the purchase is finished so it is not delivered again, even
        // when the id was unrecognized.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Spends 200 TriGems to set the current mode's ad-skip flag. An already-unlocked flag or a
    /// short balance, e.g. 180 gems, shows a popup and returns before SetData, changing nothing.
    /// </summary>
    public void ClickAdButton() {
        switch (type) {
            case MINER:
                if (GlobalData.MiningAdSkipUnlocked) {
                    PopupTextScript.ShowVersatileText(MINER, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 200) {
                    PopupTextScript.ShowVersatileText(MINER, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 200;
                GlobalData.MiningAdSkipUnlocked = true;
                PopupTextScript.ShowVersatileText(MINER, "Mining Ads skipped forever!", 2);
                break;
            case SMITH:
                if (GlobalData.SmithAdSkipUnlocked) {
                    PopupTextScript.ShowVersatileText(SMITH, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 200) {
                    PopupTextScript.ShowVersatileText(SMITH, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 200;
                GlobalData.SmithAdSkipUnlocked = true;
                PopupTextScript.ShowVersatileText(SMITH, "Smithing Ads skipped forever!", 2);
                break;
            case COMBAT:
                if (GlobalData.CombatAdSkipUnlocked) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 200) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 200;
                GlobalData.CombatAdSkipUnlocked = true;
                PopupTextScript.ShowVersatileText(COMBAT, "Combat Ads skipped forever!", 2);
                break;
        }
        // Refreshes the labels; with a type other than 1–3 the switch above did nothing and only
        // this runs.
        SetData(type);
    }

    /// <summary>
    /// Same pattern as ClickAdButton at 200 TriGems for the double ascension points flag, which
    /// ClickClaimButton reads.
    /// </summary>
    public void ClickAPButton() {
        switch (type) {
            case MINER:
                if (GlobalData.MiningDoubleAP) {
                    PopupTextScript.ShowVersatileText(MINER, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 200) {
                    PopupTextScript.ShowVersatileText(MINER, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 200;
                GlobalData.MiningDoubleAP = true;
                PopupTextScript.ShowVersatileText(MINER, "Double mining ascension points forever!", 2);
                break;
            case SMITH:
                if (GlobalData.SmithDoubleAP) {
                    PopupTextScript.ShowVersatileText(SMITH, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 200) {
                    PopupTextScript.ShowVersatileText(SMITH, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 200;
                GlobalData.SmithDoubleAP = true;
                PopupTextScript.ShowVersatileText(SMITH, "Double smithing ascension points forever!", 2);
                break;
            case COMBAT:
                if (GlobalData.CombatDoubleAP) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 200) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 200;
                GlobalData.CombatDoubleAP = true;
                PopupTextScript.ShowVersatileText(COMBAT, "Double combat ascension points forever!", 2);
                break;
        }
        SetData(type);
    }

    /// <summary>
    /// Costs 50 TriGems and sets the mode's double damage flag. It then calls SetValues on that
    /// mode's canvas script, found with GameObject.Find, so the canvas must be active in the scene.
    /// </summary>
    public void ClickDamageButton() {
        switch (type) {
            case MINER:
                if (GlobalData.MiningDoubleDamage) {
                    PopupTextScript.ShowVersatileText(MINER, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 50) {
                    PopupTextScript.ShowVersatileText(MINER, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 50;
                GlobalData.MiningDoubleDamage = true;
                PopupTextScript.ShowVersatileText(MINER, "Double mining damage this ascension!", 2);
                GameObject.Find("MiningCanvas").transform.GetComponent<MiningScript>().SetValues();
                break;
            case SMITH:
                if (GlobalData.SmithDoubleDamage) {
                    PopupTextScript.ShowVersatileText(SMITH, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 50) {
                    PopupTextScript.ShowVersatileText(SMITH, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 50;
                GlobalData.SmithDoubleDamage = true;
                PopupTextScript.ShowVersatileText(SMITH, "Double smithing damage this ascension!", 2);
                GameObject.Find("SmithingCanvas").transform.GetComponent<SmithingScript>().SetValues();
                break;
            case COMBAT:
                if (GlobalData.CombatDoubleDamage) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 50) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 50;
                GlobalData.CombatDoubleDamage = true;
                PopupTextScript.ShowVersatileText(COMBAT, "Double combat damage this ascension!", 2);
                GameObject.Find("CombatCanvas").transform.GetComponent<CombatScript>().SetValues();
                break;
        }
        SetData(type);
    }

    /// <summary>
    /// Converts the XP spent this run into ascension points for 50 TriGems. The XP threshold is
    /// checked before the balance. Mining and smithing need 100 XP and give one point per 10, while
    /// combat needs 500 and gives one per 50. The double AP flag adds the same amount again. E.g.
    /// 350 mining XP gives 35 points, or 70 with double AP; 1200 combat XP gives 24, or 48.
    /// </summary>
    public void ClickClaimButton() {
        switch (type) {
            case MINER:
                if (MiningScript.CurrentRunXPSpent < 100) {
                    PopupTextScript.ShowVersatileText(MINER, "Earn a few more points, first!", 5);
                    return;
                }
                else if (GlobalData.TriGems < 50) {
                    PopupTextScript.ShowVersatileText(MINER, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 50;
                PopupTextScript.ShowVersatileText(MINER, "Mining Ascension Points Claimed!", 2);
                GlobalData.MiningAscensionPoints += MiningScript.CurrentRunXPSpent / 10;
                if (GlobalData.MiningDoubleAP) {
                    GlobalData.MiningAscensionPoints += MiningScript.CurrentRunXPSpent / 10;
                }
                // Zeroing the run's XP total stops the same spending from being claimed twice.
                MiningScript.CurrentRunXPSpent = 0;
                break;
            case SMITH:
                if (SmithingScript.CurrentRunXPSpent < 100) {
                    PopupTextScript.ShowVersatileText(SMITH, "Earn a few more points, first!", 5);
                    return;
                }
                else if (GlobalData.TriGems < 50) {
                    PopupTextScript.ShowVersatileText(SMITH, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 50;
                PopupTextScript.ShowVersatileText(SMITH, "Smithing Ascension Points Claimed!", 2);
                GlobalData.SmithingAscensionPoints += SmithingScript.CurrentRunXPSpent / 10;
                if (GlobalData.SmithDoubleAP) {
                    GlobalData.SmithingAscensionPoints += SmithingScript.CurrentRunXPSpent / 10;
                }
                SmithingScript.CurrentRunXPSpent = 0;
                break;
            case COMBAT:
                if (CombatScript.CurrentRunXPSpent < 500) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Earn a few more points, first!", 5);
                    return;
                }
                else if (GlobalData.TriGems < 50) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 50;
                PopupTextScript.ShowVersatileText(COMBAT, "Combat Ascension Points Claimed!", 2);
                GlobalData.CombatAscensionPoints += CombatScript.CurrentRunXPSpent / 50;
                if (GlobalData.CombatDoubleAP) {
                    GlobalData.CombatAscensionPoints += CombatScript.CurrentRunXPSpent / 50;
                }
                CombatScript.CurrentRunXPSpent = 0;
                break;
        }
        SetData(type);
    }

    /// <summary>
    /// Spends 150 TriGems to set the mode's double idle flag, with the same already-unlocked and
    /// balance checks as the other upgrades.
    /// </summary>
    public void ClickIdleButton() {
        switch (type) {
            case MINER:
                if (GlobalData.MiningDoubleIdle) {
                    PopupTextScript.ShowVersatileText(MINER, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 150) {
                    PopupTextScript.ShowVersatileText(MINER, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 150;
                GlobalData.MiningDoubleIdle = true;
                PopupTextScript.ShowVersatileText(MINER, "Double mining idle progress!", 2);
                break;
            case SMITH:
                if (GlobalData.SmithDoubleIdle) {
                    PopupTextScript.ShowVersatileText(SMITH, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 150) {
                    PopupTextScript.ShowVersatileText(SMITH, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 150;
                GlobalData.SmithDoubleIdle = true;
                PopupTextScript.ShowVersatileText(SMITH, "Double smithing idle progress!", 2);
                break;
            case COMBAT:
                if (GlobalData.CombatDoubleIdle) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Already unlocked!", 2);
                    return;
                }
                else if (GlobalData.TriGems < 150) {
                    PopupTextScript.ShowVersatileText(COMBAT, "Not enough TriGems!", 2);
                    return;
                }
                GlobalData.TriGems -= 150;
                GlobalData.CombatDoubleIdle = true;
                PopupTextScript.ShowVersatileText(COMBAT, "Double combat idle progress!", 2);
                break;
        }
        SetData(type);
    }

    // Use this for initialization
    void Start() {
        // The controller is static, so once one store has initialized, later stores skip this and
        // reuse it.
        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    // Update is called once per frame
    void Update() {

    }
}

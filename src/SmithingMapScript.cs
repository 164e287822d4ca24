/*
 * Runs a horizontal carousel of smithing items and an info panel for the item nearest the scroll
 * position. Start caches the panel labels, collects the viewport children whose names contain
 * "Item" and hooks the scroll callback. Each scroll then resizes the items around the centre and,
 * when the nearest index changes, refills the panel. An item's equipment type is parsed from its
 * name after the first four characters, and GlobalData's forged types decide whether it shows full
 * details or placeholders. The smith button passes the chosen type up to a SmithingScript two
 * levels above.
 */
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SmithingMapScript : MonoBehaviour
{
    /// <summary>
    /// Filled once in Start in sibling order; a position in this list is the index
    /// CurrentElementIndex maps the scroll to.
    /// </summary>
    private List<Transform> SmithingElements = new List<Transform>();

    private ScrollRect scrollRect;
    /// <summary>
    /// Horizontal normalized scroll position, nominally 0 at the first item and 1 at the last.
    /// </summary>
    private float currentValue;
    /// <summary>
    /// Starts at 0, so the first item's details show before any scrolling.
    /// </summary>
    private int currentIndex;
    private float totalPanelWidth;

    // Panel Items
    private TextMeshProUGUI NameText;
    private TextMeshProUGUI ModifierText;
    private TextMeshProUGUI ModifierValueText;
    private TextMeshProUGUI BonusText;
    private TextMeshProUGUI DescriptionText;
    private TextMeshProUGUI HPText;
    private TextMeshProUGUI PenaltyText;

    // Use this for initialization
    void Start()
    {
        NameText = transform.Find("InfoPanel").Find("Name").GetComponent<TextMeshProUGUI>();
        ModifierText = transform.Find("InfoPanel").Find("ModifierLabel").GetComponent<TextMeshProUGUI>();
        ModifierValueText = transform.Find("InfoPanel").Find("ModifierValueLabel").GetComponent<TextMeshProUGUI>();
        HPText = transform.Find("InfoPanel").Find("HPLabel").GetComponent<TextMeshProUGUI>();
        PenaltyText = transform.Find("InfoPanel").Find("PenaltyLabel").GetComponent<TextMeshProUGUI>();
        BonusText = transform.Find("InfoPanel").Find("BonusLabel").GetComponent<TextMeshProUGUI>();
        DescriptionText = transform.Find("InfoPanel").Find("Description").GetComponent<TextMeshProUGUI>();


        // Get rectTransform Width
        totalPanelWidth = transform.Find("CarouselPanel/ScrollPanel/Scroll View/Viewport").transform.GetComponent<RectTransform>().sizeDelta.x;

        // Get Scroll View rect
        scrollRect = transform.Find("CarouselPanel/ScrollPanel/Scroll View").transform.GetComponent<ScrollRect>();

        // Add Function Listener
        scrollRect.onValueChanged.AddListener(ScrollRectListener);

        // Get the different IdleElement Panels
        foreach (Transform t in transform.Find("CarouselPanel/ScrollPanel/Scroll View/Viewport"))
        {
            // Each matching child needs a number after its first four characters, or the later
            // int.Parse calls throw.
            if (t.name.Contains("Item"))
            {
                SmithingElements.Add(t);
            }
        }

        SetElementSizes();
        SetElementImages();

        // SetPanel reads SmithingElements[currentIndex], so the list must not be empty here.
        SetPanel();
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ScrollRectListener(Vector2 value)
    {
        currentValue = value.x;
        SetElementSizes();

        // Refreshing only when the nearest index changes avoids rebuilding the panel on every
        // scroll event.
        if (CurrentElementIndex() != currentIndex)
        {
            currentIndex = CurrentElementIndex();

            // Overshoot can push the position past 1, e.g. 1.2 with 5 items gives (1.2 + 0.125) *
            // 4 = 5.3, index 5, outside the list; such an index is stored but not shown.
            if (currentIndex >= 0 && currentIndex < SmithingElements.Count)
            {
                SetPanel();
            }
        }
    }

    public void ClickSmithIt()
    {
        // A child named "Item1001" yields type 1001.
        transform.parent.parent.GetComponent<SmithingScript>().ClickSmithButton(int.Parse(SmithingElements[currentIndex].name.Substring(4)));
    }

    // Sets the information panel to display the new idleElement's info
    public void SetPanel()
    {
        int type = int.Parse(SmithingElements[currentIndex].name.Substring(4));

        Equipment currentElement = new Equipment(type);

        if (GlobalData.SmithingCountTypes.Contains(type))
        {
                NameText.text = currentElement.Name;

                switch (currentElement.equipmentFamily)
                {
                    case 1000:
                        ModifierText.text = "Damage:";
                        ModifierValueText.text = "x" + IdleNumber.StringVersionA(currentElement.DamageModifier());
                        break;
                    case 1001:
                        ModifierText.text = "XP Gain:";
                        ModifierValueText.text = "x" + IdleNumber.StringVersionA(currentElement.XPMultiplier());
                        break;
                    case 1002:
                        ModifierText.text = "Crit Damage:";
                        ModifierValueText.text = "x" + IdleNumber.StringVersionA(currentElement.CritDamageBonusModifier());
                        break;
                    case 1003:
                        ModifierText.text = "Boss Time:";
                        ModifierValueText.text = "x" + IdleNumber.StringVersionA(currentElement.BossTimeModifier());
                        break;
                }

                BonusText.text = "Total Forged:\n" + IdleNumber.StringVersionA(GlobalData.SmithingEquipmentCount(type));

                DescriptionText.text = currentElement.Description();

                HPText.text =  IdleNumber.StringVersionA(currentElement.SmithingHP);
                PenaltyText.text = IdleNumber.StringVersionA(currentElement.SuccessPenalty) + "%";

            
        }
        else
        {
            ModifierText.text = "???:";
            NameText.text = "???";
            ModifierValueText.text = "???";
            // An unforged item still shows its success penalty when the type just below it has
            // been forged, except for type 1000.
            if (type > 1 && !(type == 1000) && GlobalData.SmithingCountTypes.Contains(type - 1)){
                PenaltyText.text = IdleNumber.StringVersionA(currentElement.SuccessPenalty) + "%";
            }
            else
            {
                PenaltyText.text = "???";
            }
            HPText.text = "x?.??";
            BonusText.text = "Total Forged:\n0";
            DescriptionText.text = "???";
        }

        // Can't use it yet
        if (SmithingScript.SuccessRate < currentElement.SuccessPenalty)
        {
            // The button is hidden whenever the success rate is below the item's penalty, e.g. a
            // rate of 40 against a penalty of 50, and this check also runs for unforged items.
            transform.Find("InfoPanel/MineButton").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("InfoPanel/MineButton").gameObject.SetActive(true);
        }
    }

    private void SetElementImages()
    {
        foreach (Transform t in SmithingElements)
        {
            int type = int.Parse(t.name.Substring(4));

            Equipment currentElement = new Equipment(type);

            t.Find("Image").GetComponent<Image>().sprite = currentElement.ItemSprite();

            // Set it black if the element has yet to be acquired
            if (!(GlobalData.SmithingCountTypes.Contains(currentElement.equipmentType)))
            {
                // Unforged items become black silhouettes with the name hidden; this check uses
                // the equipment's own type rather than the parsed one.
                t.Find("Image").transform.GetComponent<Image>().color = Color.black;
                t.Find("Name").gameObject.SetActive(false);
            }
            else
            {
                t.Find("Image").transform.GetComponent<Image>().color = Color.white;
                t.Find("Name").gameObject.SetActive(true);
                t.Find("Name").GetComponent<TextMeshProUGUI>().text = currentElement.Name;
                t.Find("Image/QuestionMark").gameObject.SetActive(false);
            }
        }
    }

    public void Open()
    {
        // Layer -1 with normalized time 0 restarts the open animation from its beginning.
        transform.GetComponent<Animator>().Play("MapOpen", -1, 0);

        // The list stays empty until Start has run, so an earlier Open only plays the animation.
        if (SmithingElements.Count > 0)
        {
            SetPanel();
            SetElementImages();
        }
    }

    private void SetElementSizes()
    {
        int newTempCurrentElementIndex = CurrentElementIndex();
        for (int i = 0; i < SmithingElements.Count; i++)
        {
            // Only the nearest item and its two neighbours are resized; the others keep their last
            // size.
            if (System.Math.Abs(newTempCurrentElementIndex - i) <= 1)
            {
                // Size it appropriately
                float tempValue = 1.0f / (SmithingElements.Count - 1);

                // Height shrinks with the square of distance from the scroll value, counted in
                // spacings: one spacing away keeps three quarters of the full 223 height.
                float sizeDiff = 223f * Mathf.Pow((Mathf.Abs(currentValue - (i * tempValue)) / (2 * tempValue)), 2.0f);

                // With 5 items the spacing is 0.25, so at scroll 0.6 item 2 (at 0.5) gets (0.1 /
                // 0.5)^2 * 223 = 8.92, a height of 214.08 at the fixed width of 156.
                SmithingElements[i].GetComponent<RectTransform>().sizeDelta = new Vector2(156f, 223f - sizeDiff);
            }
        }
    }

    /// <summary>
    /// Maps the scroll position to the nearest item index, e.g. 5 items at 0.6 give
    /// (0.6 + 0.125) * 4 = 2.9, truncated to 2.
    /// </summary>
    private int CurrentElementIndex()
    {
        // The cast truncates toward zero, so a slight underscroll still gives 0, e.g. -0.2 with 5
        // items gives (-0.2 + 0.125) * 4 = -0.3, cast to 0.
        return (int)(((currentValue) + (0.5 / (SmithingElements.Count - 1))) * (SmithingElements.Count - 1));
    }
}

/*
 * Drives a scrolling carousel of metal entries and a detail panel for the entry nearest the scroll
 * position. Start collects the viewport children whose names contain "Metal" and registers a
 * listener on the scroll view; the listener reshapes nearby entries and refreshes the panel
 * whenever the centred entry changes. Each entry's metal number is parsed from its name after the
 * five-letter prefix, and what is shown depends on which metals appear in GlobalData's mined-type
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MiningMapScript : MonoBehaviour
{
    private ScrollRect scrollRect;
    private float currentValue = 0;
    private int currentIndex = 0;
    /// <summary>
    /// Kept in the viewport's child order, which must match the order of scroll positions from 0 to
    /// 1.
    /// </summary>
    private List<Transform> MiningElements = new List<Transform>();
    private float totalPanelWidth;
    private TextMeshProUGUI NameText, HPText, DefenseText, XPMultText, BonusText, DescriptionText;

    public void ScrollRectListener(Vector2 value)
    {
        // The horizontal normalized scroll position, 0 at the left end and 1 at the right.
        currentValue = value.x;
        SetElementSizes();
        if (CurrentElementIndex() != currentIndex)
        {
            currentIndex = CurrentElementIndex();
            // Keeps an overscrolled position outside 0 to 1 from indexing past either end of the
            // list.
            if (currentIndex >= 0 && currentIndex < MiningElements.Count)
            {
                SetPanel();
            }
        }
    }

    public void ClickMineIt()
    {
        // Passes the centred entry's metal number to the MiningScript two levels up the hierarchy.
        transform.parent.parent.GetComponent<MiningScript>().ClickMineButton(int.Parse(MiningElements[currentIndex].name.Substring(5)));
    }

    public void SetPanel()
    {
        int elementNum = int.Parse(MiningElements[currentIndex].name.Substring(5));
        // GemPossible false, so the metal is exactly the parsed number with no random roll.
        Metal elementMetal = new Metal(elementNum,false);
        if (GlobalData.MiningCountTypes.Contains(elementMetal.MetalType))
        {
            NameText.text = elementMetal.Name;
            HPText.text = IdleNumber.StringVersionA(elementMetal.MiningHP);
            DefenseText.text = IdleNumber.StringVersionA(elementMetal.MiningDefense);
            XPMultText.text = "x" + IdleNumber.StringVersionA(elementMetal.MiningXP);
            BonusText.text = "Total Mined:\n" + IdleNumber.StringVersionA(GlobalData.MiningMetalCount(elementNum));
            DescriptionText.text = elementMetal.Description();
        }
        else
        {
            NameText.text = "???";
            HPText.text = "???";
            // An unmined metal still shows its defense when the one numbered just below it has
            // been mined, e.g. Iron (4) mined reveals Chromium's 20; Stone and Crystal are
            // excluded as the first of their series.
            if (elementNum > 1 && elementNum != 1000 && GlobalData.MiningCountTypes.Contains(elementMetal.MetalType - 1))
            {
                DefenseText.text = IdleNumber.StringVersionA(elementMetal.MiningDefense);
            }
            else
            {
                DefenseText.text = "???";
            }
            XPMultText.text = "x?.??";
            BonusText.text = "Total Mined:\n" + "0";
            DescriptionText.text = "???";
        }

        // DPS must exceed the defense, e.g. a DPS of 20 against Chromium's 20 hides the button;
        // gems always hide it.
        if (MiningScript.DPS <= elementMetal.MiningDefense || elementNum >= Metal.CRYSTAL) //can't mine it
        {
            transform.Find("InfoPanel/MineButton").gameObject.SetActive(false);
        }
        else
        {
            transform.Find("InfoPanel/MineButton").gameObject.SetActive(true);
        }
    }

    void SetElementImages()
    {
        foreach (Transform t in MiningElements)
        {
            int elementNum = int.Parse(t.name.Substring(5));
            Metal elementMetal = new Metal(elementNum,false);
            t.Find("Name").transform.GetComponent<TextMeshProUGUI>().text = elementMetal.Name;
            t.Find("Image").GetComponent<Image>().sprite = elementMetal.getSprite();
            // Unmined metals appear as a black silhouette with the name hidden.
            if (!GlobalData.MiningCountTypes.Contains(elementMetal.MetalType))
            {
                t.Find("Image").transform.GetComponent<Image>().color = Color.black;
                t.Find("Name").gameObject.SetActive(false);
            }
            else
            {
                t.Find("Image").transform.GetComponent<Image>().color = Color.white;
                t.Find("Name").gameObject.SetActive(true);
                t.Find("Image/QuestionMark").gameObject.SetActive(false);
            }
        }
    }

    public void Open()
    {
        transform.GetComponent<Animator>().Play("MapOpen",-1,0);
        // Skipped until Start has collected the entries, since SetPanel indexes the list.
        if (MiningElements.Count > 0)
        {
            SetPanel();
            SetElementImages();
        }
    }

    private void SetElementSizes()
    {
        // Computed fresh from currentValue; this local shadows the field, which may still hold the
        // previous index.
        int currentIndex = CurrentElementIndex();
        for (int i = 0; i < MiningElements.Count; i++)
        {
            // Only the centred entry and its two neighbours are resized; entries further away keep
            // the size last given to them.
            if (Math.Abs(currentIndex - i) <= 1)
            {
                // With 5 entries spacing is .25; at scroll .4 the third entry (position .5) is .1
                // away, giving 223 * (.1/.5)^2 ≈ 8.9 and a height of about 214.
                float spacing = (1.0f) / (MiningElements.Count - 1);
                // Height shrinks with the square of distance from centre, counted in spacings: one
                // spacing away keeps three quarters of the full 223 height, two would keep nothing.
                float factor = 223f * Mathf.Pow(Math.Abs(currentValue - i * spacing) / (2 * spacing),2);
                MiningElements[i].GetComponent<RectTransform>().sizeDelta = new Vector2(156f, 223f - factor);
            }
        }
    }

    private int CurrentElementIndex()
    {
        // Example with 5 elements: value .4 gives (.4 + .125) * 4 = 2.1, so the third element.
        return (int)((currentValue + (.5 / (MiningElements.Count - 1))) * (MiningElements.Count - 1));
    }

    void Start()
    {
        NameText = transform.Find("InfoPanel/Name").GetComponent<TextMeshProUGUI>();
        HPText = transform.Find("InfoPanel/HP").GetComponent<TextMeshProUGUI>();
        DefenseText = transform.Find("InfoPanel/Defense").GetComponent<TextMeshProUGUI>();
        XPMultText = transform.Find("InfoPanel/XPMult").GetComponent<TextMeshProUGUI>();
        BonusText = transform.Find("InfoPanel/BonusLabel").GetComponent<TextMeshProUGUI>();
        DescriptionText = transform.Find("InfoPanel/Description").GetComponent<TextMeshProUGUI>();

        totalPanelWidth = transform.Find("CarouselPanel/ScrollPanel/Scroll View/Viewport").transform.GetComponent<RectTransform>().sizeDelta.x;
        scrollRect = transform.Find("CarouselPanel/ScrollPanel/Scroll View").transform.GetComponent<ScrollRect>();
        scrollRect.onValueChanged.AddListener(ScrollRectListener);
        foreach (Transform t in transform.Find("CarouselPanel/ScrollPanel/Scroll View/Viewport").transform)
        {
            if (t.name.Contains("Metal"))
            {
                MiningElements.Add(t);
            }
        }
        // Runs only after the list is filled, since sizing, images and the panel all read it.
        SetElementSizes();
        SetElementImages();
        SetPanel();
    }

    void Update()
    {
    }
}

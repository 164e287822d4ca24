/*
 * Spawns timed popup messages from prefabs loaded from Resources and removes them on a tap or a
 * timeout. There are three styles, and each is placed under its own canvas. ShowVersatileText
 * chooses the style from the current panel in portrait, or from the caller's preferred type
 * otherwise. ShowText then creates the popup, sets its text and overrides its display time. Update
 * counts that time down each frame and calls Tap when it runs out.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupTextScript : MonoBehaviour
{
    float secondsToDisplay = 8;
    float secondsDisplayed = 0;
    bool tapped = false;

    public const int STONE = 1;
    public const int PARCHMENT = 2;
    public const int FANTASY = 3;


    public void Tap()
    {
        // Taps are ignored during the first second. The tapped flag also stops Update's repeated
        // calls after the timeout from restarting the exit animation every frame. For example,
        // with secondsToShow 0.5 the popup stays until secondsDisplayed reaches 1.
        if (tapped || secondsDisplayed < 1) return;

        tapped = true;
        // The half-second delay lets the exit animation play before the object is destroyed.
        Destroy(gameObject, 0.5f);
        transform.GetComponent<Animator>().Play("ObjectTapAway", -1, 0f);
    }


    void Close()
    {
    }

    public static void ShowVersatileText(int preferredType, string txt, float secondsToShow)
    {
        if(GlobalFunctions.IsPortrait())
        {
            ShowTextOnPortrait(txt, secondsToShow);
        }
        else
        {
            ShowText(preferredType, txt, secondsToShow);
        }
    }

    public static void ShowTextOnPortrait(string txt, float secondsToShow)
    {
        // Panel values other than 1, 2 and 3 show nothing.
        switch ((int)GlobalFunctions.currentPanel)
        {
            case 1:
                ShowText(STONE, txt, secondsToShow);
                break;
            case 2:
                ShowText(PARCHMENT, txt, secondsToShow);
                break;
            case 3:
                ShowText(FANTASY, txt, secondsToShow);
                break;
        }
    }

    public static void ShowText(int type, string txt, float secondsToShow)
    {
        GameObject ptGO = null;
        // Canvas1 serves STONE. A type outside 1–3 leaves ptGO null, so the method returns below
        // without showing anything.
        Transform parent = GlobalFunctions.Canvas1;

        switch(type)
        {
            case STONE:
                ptGO = Instantiate(Resources.Load("PopupTextPrefab")) as GameObject;
                break;
            case PARCHMENT:
                ptGO = Instantiate(Resources.Load("PopupTextPrefabParchment")) as GameObject;
                parent = GlobalFunctions.Canvas2;
                break;
            case FANTASY:
                ptGO = Instantiate(Resources.Load("PopupTextPrefabFantasy")) as GameObject;
                parent = GlobalFunctions.Canvas3;
                break;
        }
        if (ptGO == null) return;
        ptGO.transform.SetParent(parent, false);
        // The prefab must have a child named "Text" with a TextMeshProUGUI.
        ptGO.transform.Find("Text").transform.GetComponent<TextMeshProUGUI>().text = txt;
        // This replaces the default of 8 seconds. Update first runs on a later frame, so the
        // countdown starts from this value.
        ptGO.transform.GetComponent<PopupTextScript>().secondsToDisplay = secondsToShow;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        secondsDisplayed += Time.deltaTime;
        secondsToDisplay -= Time.deltaTime;
        if (secondsToDisplay < 0) Tap();
    }

}

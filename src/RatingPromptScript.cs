/*
 * Handles the rating prompt's buttons, and each button ends by destroying the prompt object. Yes
 * opens the store page on Android, shows a 60-second thank-you popup and grants 25 TriGems. Yes
 * and No both mark the rating as clicked and save. Later only marks the prompt as shown for this
 * session.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using TMPro;
public class RatingPromptScript : MonoBehaviour
{
    /// <summary>
    /// This is static, so it outlasts each prompt instance for the rest of the run.
    /// </summary>
    public static bool RatingShownThisSession = false;
    public void ClickRatingYes()
    {

        if(Application.platform == RuntimePlatform.Android)
        {
            string appId = "com.sysaren.tapteamtroika";
            Application.OpenURL("https://play.google.com/store/apps/details?id=" + appId);
        }
        else
        {
            ClickClose();
        }
        PopupTextScript.ShowVersatileText(PopupTextScript.STONE, "Thank you!  +25 TriGems Rewarded!\n\nWe hope you continue to enjoy Tap Team Troika!", 60);
        GlobalData.TriGems += 25;
        RatingShownThisSession = true;
        GlobalData.RatingClicked = true;
        // Saving comes after the GlobalData changes, so those values are set when Save runs.
        SaveData sd = new SaveData();
        sd.Save();
        ClickClose();
    }

    public void ClickRatingNo()
    {
        RatingShownThisSession = true;
        GlobalData.RatingClicked = true;
        SaveData sd = new SaveData();
        sd.Save();
        ClickClose();
    }

    public void ClickRatingLater()
    {
        RatingShownThisSession = true;
        ClickClose();
    }

    public void ClickClose()
    {
        Destroy(gameObject, 0);
    }


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}

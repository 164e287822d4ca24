using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on the main Canvas: the three panels, the messages every panel shows, and the per-frame
/// jobs that belong to no single panel (play time, crates, swipes, the rating prompt, saving on
/// leaving).
/// </summary>
public class GlobalFunctions : MonoBehaviour
{
    public static Transform Canvas1;
    public static Transform Canvas2;
    public static Transform Canvas3;
    /// <summary>
    /// The panel shown in portrait: 1 mining, 2 smithing, 3 combat.
    /// </summary>
    public static int currentPanel = 1;

    private const float SwipeMinimumDistance = 100f;

    private SwipeAction swipe;
    private bool swiping = false;
    private GameObject ratingPrompt;

    public static bool IsPortrait()
    {
        return Screen.height > Screen.width;
    }

    public static void ShowFloatingText(Transform target, string text, Color color, float seconds)
    {
        GameObject floatingText = Instantiate(Resources.Load<GameObject>("FloatingText"));
        floatingText.transform.SetParent(target, false);
        floatingText.GetComponent<Text>().text = text;
        floatingText.GetComponent<Text>().color = color;
        floatingText.GetComponent<DestroyMe>().seconds = seconds;
    }

    public static void ShowAchievementMessage(int panel, Transform parent, string message)
    {
        GameObject achievementMessage = Instantiate(Resources.Load<GameObject>("AchievementMessage"));
        achievementMessage.transform.SetParent(parent, false);
        achievementMessage.GetComponent<Text>().text = message;
        SoundScript.PlayAchievement(panel, 0f);
    }

    private void Awake()
    {
        Canvas1 = GameObject.Find("MiningCanvas").transform;
        Canvas2 = GameObject.Find("SmithingCanvas").transform;
        Canvas3 = GameObject.Find("CombatCanvas").transform;
    }

    private void Start()
    {
        SettingsScript.SetMusicVolume();
        SettingsScript.SetAutoScreenRotation();
        SoundScript.PlayMusic("MainTheme");
        PlacePanels();
    }

    private void Update()
    {
        GlobalData.totalSecondsPlayed += Time.deltaTime;
        ChuteScript.UpdateTimer(Time.deltaTime);
        ReadSwipe();
        PlacePanels();

        // Shown once the tutorial is done, until it is answered or put off for this session.
        if (GlobalData.TutorialProgress >= 10 && !GlobalData.RatingClicked && !RatingPromptScript.RatingShownThisSession && ratingPrompt == null)
        {
            ratingPrompt = Instantiate(Resources.Load<GameObject>("RatingPrompt"));
            ratingPrompt.transform.SetParent(transform, false);
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            new SaveData().Save();
        }
    }

    private void OnApplicationQuit()
    {
        new SaveData().Save();
    }

    /// <summary>
    /// A horizontal swipe in portrait moves one panel: to the right goes from the miner to the smith.
    /// </summary>
    private void ReadSwipe()
    {
        foreach (Touch touch in InputHelper.GetTouches())
        {
            if (touch.phase == TouchPhase.Began)
            {
                swipe = new SwipeAction();
                swipe.startPosition = touch.position;
                swipe.startTime = Time.timeSinceLevelLoad;
                swiping = true;
            }
            else if (swiping)
            {
                swipe.endPosition = touch.position;
                swipe.rawDirection = swipe.endPosition - swipe.startPosition;
                swipe.distance = (float)Math.Sqrt(swipe.rawDirection.x * swipe.rawDirection.x + swipe.rawDirection.y * swipe.rawDirection.y);
                if (touch.phase == TouchPhase.Ended)
                {
                    swiping = false;
                    swipe.endTime = Time.timeSinceLevelLoad;
                    swipe.duration = swipe.endTime - swipe.startTime;
                    swipe.direction = Direction(swipe.rawDirection);
                    if (IsPortrait() && swipe.direction == SwipeDirection.Right)
                    {
                        currentPanel = Math.Min(3, currentPanel + 1);
                    }
                    else if (IsPortrait() && swipe.direction == SwipeDirection.Left)
                    {
                        currentPanel = Math.Max(1, currentPanel - 1);
                    }
                }
            }
        }
    }

    private static SwipeDirection Direction(Vector2 move)
    {
        if (Math.Abs(move.x) >= Math.Abs(move.y) && Math.Abs(move.x) >= SwipeMinimumDistance)
        {
            return move.x > 0 ? SwipeDirection.Right : SwipeDirection.Left;
        }
        if (Math.Abs(move.y) >= SwipeMinimumDistance)
        {
            return move.y > 0 ? SwipeDirection.Up : SwipeDirection.Down;
        }
        return SwipeDirection.None;
    }

    /// <summary>
    /// In portrait the current panel fills the screen with the others beside it; in landscape the
    /// three stand side by side.
    /// </summary>
    private static void PlacePanels()
    {
        Transform[] canvases = { Canvas1, Canvas2, Canvas3 };
        for (int i = 0; i < canvases.Length; i++)
        {
            float x = IsPortrait() ? (i + 1 - currentPanel) * Screen.width : (i - 1) * Screen.width / 3f;
            canvases[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(x, 0);
        }
    }
}

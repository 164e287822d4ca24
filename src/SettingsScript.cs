/*
 * Drives a settings panel that edits shared GlobalData values: music volume, one sound-effects
 * volume chosen by the panel's type, a number-style dropdown index and a screen-rotation flag.
 * SetData must run first, because it stores the type that the label refresh and ClickMuteAll read,
 * and it copies the stored values into the controls. Control callbacks write values back to
 * GlobalData and then refresh the labels, and that refresh snaps near-silent volumes to zero. The
 * static helpers push stored values to the music AudioSource and to the screen's autorotation
 * settings.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class SettingsScript : MonoBehaviour
{
    /// <summary>
    /// Type codes for the three sound-effect channels; any other type leaves the sound-effects
    /// slider and the stored channel volumes untouched.
    /// </summary>
    public const int MINER = 1;
    public const int SMITH = 2;
    public const int COMBAT = 3;
    /// <summary>
    /// Channel the panel currently edits, set by SetData; SetSoundLabels reads it to pick which
    /// stored volume to label.
    /// </summary>
    public int type;

    public static void SetMusicVolume()
    {
        // The source is looked up by object name on every call, so the scene object must carry
        // exactly this name.
        GameObject.Find("Music Audio Source").GetComponent<AudioSource>().volume = GlobalData.MusicVolume;
    }

    public void MusicVolumeChange()
    {
        float musicValue = transform.Find("MusicSlider").transform.GetComponent<Slider>().value;

        GlobalData.MusicVolume = musicValue;

        // Labels are refreshed before the volume is applied because the refresh snaps a value at
        // or below 0.05 to 0, so the AudioSource receives the snapped value.
        SetSoundLabels();   

        SetMusicVolume();
    }

    /// <summary>
    /// The parameter, not the type field, picks which stored volume is written, while the label
    /// refresh reads the field set by SetData.
    /// </summary>
    public void SoundEffectsVolumeChange(int type)
    {
        float SEValue = transform.Find("SESlider").transform.GetComponent<Slider>().value;

        switch (type)
        {
            case MINER:
                GlobalData.MiningSEVolume = SEValue;
                break;
            case SMITH:
                GlobalData.SmithingSEVolume = SEValue;
                break;
            case COMBAT:
                GlobalData.CombatSEVolume = SEValue;
                break;
        }

        SetSoundLabels();
    }

    private void SetSoundLabels()
    {
        // A value at or below 0.05 counts as off and is stored back as 0, but the slider keeps its
        // position; otherwise the label shows a whole percentage, e.g. 0.456 becomes 45.
        if (GlobalData.MusicVolume <= 0.05f)
        {
            GlobalData.MusicVolume = 0;
            transform.Find("MusicText").transform.GetComponent<TextMeshProUGUI>().text = "Music Volume: Off"; 
        }
        else
        {
            transform.Find("MusicText").transform.GetComponent<TextMeshProUGUI>().text = "Music Volume: " + (int)(GlobalData.MusicVolume * 100); 
        }

        // Starts at 1 so a type outside the three codes labels the sound effects at 100.
        float SEVolume = 1;
        switch (type)
        {
            case MINER:
                SEVolume = GlobalData.MiningSEVolume;
                break;
            case SMITH:
                SEVolume = GlobalData.SmithingSEVolume;
                break;
            case COMBAT:
                SEVolume = GlobalData.CombatSEVolume;
                break;
        }

        if (SEVolume <= 0.05f)
        {
            switch (type)
            {
                case MINER:
                    GlobalData.MiningSEVolume = 0;
                    break;
                case SMITH:
                    GlobalData.SmithingSEVolume = 0;
                    break;
                case COMBAT:
                    GlobalData.CombatSEVolume = 0;
                    break;
            }

            transform.Find("SEText").transform.GetComponent<TextMeshProUGUI>().text = "Sound Effects Volume: Off";
        }
        else
        {
            transform.Find("SEText").transform.GetComponent<TextMeshProUGUI>().text = "Sound Effects Volume: " + (int)(SEVolume * 100);
        }
    }

    public void SetNumberStyle()
    {
        GlobalData.Numberstyle = transform.Find("Dropdown").transform.GetComponent<Dropdown>().value;  
    }

    public void SetScreenRotation()
    {
        // Only stores the flag; SetAutoScreenRotation applies it to the screen.
        GlobalData.ScreenRotationEnabled = transform.Find("Toggle").transform.GetComponent<Toggle>().isOn;
    }

    public void ClickMuteAll()
    {
        GlobalData.MiningSEVolume = 0;
        GlobalData.SmithingSEVolume = 0;
        GlobalData.CombatSEVolume = 0;
        GlobalData.MusicVolume = 0;

        SetMusicVolume();
        // Re-reads the zeroed values into the sliders and labels for the current channel.
        SetData(type);
    }

    public static void SetAutoScreenRotation()
    {
        bool screenRotationEnabled = GlobalData.ScreenRotationEnabled;

        Screen.autorotateToLandscapeLeft = screenRotationEnabled;
        Screen.autorotateToLandscapeRight = screenRotationEnabled;
        Screen.autorotateToPortrait = screenRotationEnabled;
        Screen.autorotateToPortraitUpsideDown = screenRotationEnabled;
    }

    public void SetData(int type)
    {
        this.type = type;

        transform.Find("MusicSlider").transform.GetComponent<Slider>().value = GlobalData.MusicVolume;
        switch (type)
        {
            case MINER:
                transform.Find("SESlider").transform.GetComponent<Slider>().value = GlobalData.MiningSEVolume;
                break;
            case SMITH:
                transform.Find("SESlider").transform.GetComponent<Slider>().value = GlobalData.SmithingSEVolume;
                break;
            case COMBAT:
                transform.Find("SESlider").transform.GetComponent<Slider>().value = GlobalData.CombatSEVolume;
                break;
        }

        
        transform.Find("Dropdown").transform.GetComponent<Dropdown>().value = GlobalData.Numberstyle;
        transform.Find("Toggle").transform.GetComponent<Toggle>().isOn = GlobalData.ScreenRotationEnabled;

        SetSoundLabels();
    }

    void Start()
    {
    }

    void Update()
    {
    }
}

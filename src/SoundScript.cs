/*
 * Plays the game's music and sound effects through two AudioSources found in the scene by
 * GameObject name. Its methods are static, so any script can call them without a reference. The
 * effect source and clips load lazily through ObjectCheck on the first effect request, and each
 * effect's loudness comes from a mode volume in GlobalData. Delayed effects run as coroutines on
 * the instance stored in Start, so those calls need a SoundScript whose Start has already run.
 */
using System.Collections;
using UnityEngine;

public class SoundScript : MonoBehaviour {

    /// <summary>
    /// Shared effect source, null until the first effect call runs SetAudio; setting it back to
    /// null makes the next call reload every clip.
    /// </summary>
    public static AudioSource _audio = null;

    private static AudioClip tap, minerSwing, smithSwing, combatSwing, tada, woosh, cut, crate, bloop, rocks, boom;

    private static SoundScript ssInstance;

    /// <summary>
    /// Mode ids read by effectVolume; any other value gets the fixed fallback volume.
    /// </summary>
    public const int MINER = 1;
    public const int SMITH = 2;
    public const int COMBAT = 3;

    /// <summary>
    /// Loads the clip from Resources/Audio/Music and restarts the music source with it; the source
    /// is looked up by name on every call and no volume check applies.
    /// </summary>
    public static void PlayMusic(string name) {
        AudioClip music = Resources.Load<AudioClip>("Audio/Music/" + name);
        AudioSource audio = GameObject.Find("Music Audio Source").transform.GetComponent<AudioSource>();
        audio.clip = music;
        audio.Play();
    }

    /// <summary>
    /// Waits delay seconds of scaled game time, then plays the clip once on the shared source.
    /// </summary>
    private static IEnumerator PlayWithDelay(AudioClip clip, float volume, float delay) {
        yield return new WaitForSeconds(delay);
        _audio.PlayOneShot(clip, volume);
    }

    public static void PlayCombatSwing(float delay) {
        if (GlobalData.CombatSEVolume > 0) {
            ObjectCheck();
            // Adds 0.1 s to the delay and uses a fifth of the combat volume, e.g. volume 1 and
            // delay 0.3 play at 0.2 after 0.4 s.
            ssInstance.StartCoroutine(PlayWithDelay(cut, GlobalData.CombatSEVolume * 0.2f, delay + 0.1f));
        }
    }

    public static void PlayWoosh(int panelNumber, float delay) {
        float volume = effectVolume(panelNumber);
        if (volume > 0) {
            ObjectCheck();
            ssInstance.StartCoroutine(PlayWithDelay(woosh, volume * 0.5f, delay + 0.1f));
        }
    }

    public static void PlayAscend(int panelType) {
        float volume = effectVolume(panelType);
        if (volume > 0) {
            ObjectCheck();
            // This clip is loaded from Resources on each call rather than cached in SetAudio.
            AudioClip ascend = Resources.Load<AudioClip>("Audio/SoundEffects/TTAscend");
            _audio.PlayOneShot(ascend, volume);
        }
    }

    public static void PlayExplosion(int panelNumber, float delay) {
        float volume = effectVolume(panelNumber);
        if (volume > 0) {
            ObjectCheck();
            ssInstance.StartCoroutine(PlayWithDelay(boom, volume * 0.18f, delay));
        }
    }

    public static void PlayMinerSwing(float delay) {
        if (GlobalData.MiningSEVolume > 0) {
            ObjectCheck();
            ssInstance.StartCoroutine(PlayWithDelay(minerSwing, GlobalData.MiningSEVolume * 0.4f, delay));
        }
    }

    public static void PlaySmithSwing(float delay) {
        if (GlobalData.SmithingSEVolume > 0) {
            ObjectCheck();
            ssInstance.StartCoroutine(PlayWithDelay(smithSwing, GlobalData.SmithingSEVolume * 0.4f, delay));
        }
    }

    public static void PlayAchievement(int location, float delay) {
        float volume = effectVolume(location);
        if (volume > 0) {
            ObjectCheck();
            // Near-zero delays play at once without a coroutine.
            if (delay < 0.05) {
                _audio.PlayOneShot(tada, volume);
            }
            else {
                ssInstance.StartCoroutine(PlayWithDelay(tada, volume, delay));
            }
        }
    }

    public static void PlayBloop(int location) {
        float volume = effectVolume(location);
        if (volume > 0) {
            ObjectCheck();
            _audio.PlayOneShot(bloop, volume);
        }
    }

    /// <summary>
    /// Maps a mode id to that mode's effect volume; any other id, e.g. 0, falls through to a fixed
    /// 0.75.
    /// </summary>
    private static float effectVolume(int panelType) {
        switch (panelType) {
            case MINER:
                return GlobalData.MiningSEVolume;
            case SMITH:
                return GlobalData.SmithingSEVolume;
            case COMBAT:
                return GlobalData.CombatSEVolume;
        }
        return 0.75f;
    }

    public static void PlayTap(int panelType) {
        float volume = effectVolume(panelType);
        if (volume > 0) {
            ObjectCheck();
            _audio.PlayOneShot(tap, volume);
        }
    }

    private static float HighestSEVolume() {
        // Takes the loudest of the three mode volumes, e.g. 0.2, 0.6 and 0 give 0.6, so the crate
        // sound plays unless all three are muted.
        float c = Mathf.Max(Mathf.Max(GlobalData.CombatSEVolume, GlobalData.SmithingSEVolume), GlobalData.MiningSEVolume);
        return c;
    }

    public static void PlayCrate() {
        float volume = HighestSEVolume();
        if (volume > 0) {
            ObjectCheck();
            _audio.PlayOneShot(crate, volume);
        }
    }

    public static void PlayCartLeave() {
        float volume = GlobalData.MiningSEVolume;
        if (volume > 0) {
            ObjectCheck();
            // The rocks clip plays now and again one second later.
            _audio.PlayOneShot(rocks, volume);
            ssInstance.StartCoroutine(PlayWithDelay(rocks, volume, 1));
        }
    }

    //This makes sure we can initialize Sound even if we haven't gone to the title screen yet
    private static void ObjectCheck() {
        if (_audio == null) {
            SetAudio();
        }
    }

    private static void SetAudio() {
        // Needs an active object with this exact name in the loaded scene; a clip missing from
        // Resources loads as null.
        _audio = GameObject.Find("Sound Effect Audio Source").transform.GetComponent<AudioSource>();
        tap = Resources.Load<AudioClip>("Audio/SoundEffects/Tap");
        minerSwing = Resources.Load<AudioClip>("Audio/SoundEffects/MineSwing");
        smithSwing = Resources.Load<AudioClip>("Audio/SoundEffects/SmithSwing");
        combatSwing = Resources.Load<AudioClip>("Audio/SoundEffects/CombatSwing");
        tada = Resources.Load<AudioClip>("Audio/SoundEffects/Tada");
        woosh = Resources.Load<AudioClip>("Audio/SoundEffects/Woosh");
        cut = Resources.Load<AudioClip>("Audio/SoundEffects/Cut");
        crate = Resources.Load<AudioClip>("Audio/SoundEffects/Crate");
        bloop = Resources.Load<AudioClip>("Audio/SoundEffects/Bloop");
        rocks = Resources.Load<AudioClip>("Audio/SoundEffects/Rocks");
        boom = Resources.Load<AudioClip>("Audio/SoundEffects/Boom");
    }

    // Use this for initialization
    void Start() {
        // The static delayed-play methods start their coroutines on this instance.
        ssInstance = this;
    }

    // Update is called once per frame
    void Update() {

    }
}

/*
 * Drives menu music, in-game music and sound-effect muting from levels held in decibels. Start
 * reads the saved mute flags and sets both music tweens, and one second later it starts the menu
 * track. Update then turns the tween values into AudioSource volumes every frame. The
 * IsMenuMusicOn setter, SetMusic and the Decibel setter only retarget the tweens. IsMenuMusicOn
 * also starts, once, a coroutine that alternates between two game tracks. Mute changes are saved
 * to PlayerData and pushed to every registered listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;

public class SoundManager : GenericSingletonMonoBehaviour<SoundManager>
{
#region Variables

    /// <summary>
    /// Receives the sound mute flag; registering pushes the current value at once, and every later
    /// SetSound or SetMusic pushes it again.
    /// </summary>
    private List<IListener<bool>> soundListeners = new List<IListener<bool>>();

    private List<IListener<bool>> musicListeners = new List<IListener<bool>>();

    private bool isSoundMute;

    private bool isMusicMute;

    /// <summary>
    /// Menu music level in decibels; Update reads its value each frame and converts it to a volume.
    /// </summary>
    private SmoothedFloat menuMusicTween;

    /// <summary>
    /// Game music level in decibels, shared by every entry in gameAudioSources.
    /// </summary>
    private SmoothedFloat gameMusicTween;

    private int currentSourceIndex;

    /// <summary>
    /// The rotation in InGameMusicRoutine uses indexes 0 and 1, so this list needs at least two
    /// sources.
    /// </summary>
    [SerializeField] private List<AudioSource> gameAudioSources = new List<AudioSource>();

    [SerializeField] private AudioSource menuMusic;

    /// <summary>
    /// Makes sure the first IsMenuMusicOn assignment is the only one that schedules the in-game
    /// rotation.
    /// </summary>
    private bool musicInitialized = false;

    private bool isMenuMusicOn = true;

    /// <summary>
    /// Set by the one-second timer in Start; until then Update only sets volumes and never plays or
    /// stops the menu source.
    /// </summary>
    private bool isMenuMusicStarted = false;

    /// <summary>
    /// Kept so that RefreshGameMusic can stop the running rotation before it starts a new one.
    /// </summary>
    private IEnumerator inGameRoutine;

#endregion Property

#region MonoBehaviour

    void Awake()
    {
        base.Awake();
    }

    public bool IsMusicMute => isMusicMute;

    
    // Use this for initialization
	private	void Start ()
    {
        isSoundMute = PlayerData.Instance.SavedData.IsSoundMute;

        isMusicMute = PlayerData.Instance.SavedData.IsMusicMute;

        // -44 dB stands for muted and -3 dB for full menu level. ConvertFromDb maps them to
        // volumes of about 0.00004 and 0.5.
        var bgMusicInitTarget = (isMusicMute) ? -44 : -3;
        menuMusicTween = new SmoothedFloat(bgMusicInitTarget, .5f)
        {
            easeType = EaseType.QuintIn
        };
        gameMusicTween = new SmoothedFloat(-3f, .5f)
        {
            easeType = EaseType.QuintIn
        };
        
        // Goes through the Decibel setter so that the game tween gets its own target as well. With
        // the menu on, that target is -44.
        Decibel = bgMusicInitTarget;
        // The argument is the negation of the saved sound mute flag.
        AudioManager.TriggerSfxMute(!isSoundMute);
        AudioManager.TriggerSfxMute(!isSoundMute);

        TimerUtility.Instance.RegisterTimer(1f,CountdownScope.Game,
            p =>
            {
                menuMusic.Play();
                isMenuMusicStarted = true;
            });
    }

    private void Update()
    {
        // Volumes are rebuilt from the tweens every frame, so a fade is only the tween moving
        // between its two values.
        menuMusic.volume = ConvertFromDb(menuMusicTween.value);
        gameAudioSources.ForEach(item =>
        {
            item.volume = ConvertFromDb(gameMusicTween.value);
        });
        
        if (!isMenuMusicStarted)
        {
            return;
        }

        // Once the level has faded to about -44 dB the source is stopped, and it is played again
        // as soon as the level rises above -43. This keeps a silent track from running.
        if (menuMusicTween.value <= -43.0f && menuMusic.isPlaying)
        {
            menuMusic.Stop();
        }
        else if (menuMusicTween.value >= -43.0f && !menuMusic.isPlaying)
        {
            menuMusic.Play();
        }
    }
    #endregion
    
#region Methods

    /// <summary>
    /// A listener that is already in the list is not added again, but it still gets the current
    /// value.
    /// </summary>
    public void RegisterSoundListener(IListener<bool> listener)
    {
        if (!soundListeners.Contains(listener))
        {
            soundListeners.Add(listener);
        }
        listener.OnValueChanged(isSoundMute);
    }

    public void RegisterMusicListener(IListener<bool> listener)
    {
        if (!musicListeners.Contains(listener))
        {
            musicListeners.Add(listener);
        }
        listener.OnValueChanged(isMusicMute);
    }
	
    #endregion

    #region Methods

    public void SetSound(bool isSoundMute)
    {
        AudioManager.TriggerSfxMute(!isSoundMute);

        // The tap sound plays only on a change from muted to unmuted. It comes after
        // TriggerSfxMute so that the new state is already applied when it plays.
        if(!isSoundMute && this.isSoundMute != isSoundMute)
            AudioManager.TriggerSfx("Button_Tap");
        
        this.isSoundMute = isSoundMute;

        PlayerData.Instance.SavedData.IsSoundMute = isSoundMute;

        UpdateListeners();
    }

    public bool IsMenuMusicOn
    {
        get => isMenuMusicOn;
        // Every assignment starts a new TransitionRoutine. The two-second timer that begins the
        // in-game rotation is registered only on the first assignment.
        set
        {
            isMenuMusicOn = value;
            if (!musicInitialized)
            {
                TimerUtility.Instance.RegisterTimer(2f,CountdownScope.Game,
                    p =>
                    {
                        inGameRoutine = InGameMusicRoutine();
                        StartCoroutine(inGameRoutine);
                    });
                musicInitialized = true;
            }

            StartCoroutine(TransitionRoutine());
        }
    }

    /// <summary>
    /// Fades one track before the other with 0.5 s between them. The track being switched off
    /// always moves from its current value toward -44. The track being switched on moves toward -44
    /// if music is muted. Otherwise it is set straight to its level: -3 dB for the menu, -4 dB for
    /// the game.
    /// </summary>
    private IEnumerator TransitionRoutine()
    {
        if (isMenuMusicOn)
        {
            bool isgameMusicFadingIn = isMusicMute || isMenuMusicOn;
            if(isgameMusicFadingIn)
                gameMusicTween.resetFromAndToValues(gameMusicTween.value, (isMusicMute || isMenuMusicOn) ? -44 : -4);
            else
                gameMusicTween.resetFromAndToValues(-4, -4);
            
            yield return new WaitForSeconds(.5f);
            

            bool isMenuMusicFadingIn = isMusicMute || !isMenuMusicOn;
            if (isMenuMusicFadingIn)
                menuMusicTween.resetFromAndToValues(menuMusicTween.value, (isMusicMute || !isMenuMusicOn) ? -44 : -3);
            else
                menuMusicTween.resetFromAndToValues(-3, -3);
        }
        else
        {
            var isMenuMusicFadingIn = isMusicMute || !isMenuMusicOn;
            if (isMenuMusicFadingIn)
                menuMusicTween.resetFromAndToValues(menuMusicTween.value, (isMusicMute || !isMenuMusicOn) ? -44 : -3);
            else
                menuMusicTween.resetFromAndToValues(-3, -3);

            yield return new WaitForSeconds(.5f);

            bool isgameMusicFadingIn = isMusicMute || isMenuMusicOn;
            if (isgameMusicFadingIn)
                gameMusicTween.resetFromAndToValues(gameMusicTween.value, (isMusicMute || isMenuMusicOn) ? -44 : -4);
            else
                gameMusicTween.resetFromAndToValues(-4, -4);
        }
    }

    /// <summary>
    /// Stops the rotation and every game source, then starts again. Because the saved index flips
    /// on each pass, the restart plays the other track.
    /// </summary>
    public void RefreshGameMusic()
    {
        if(inGameRoutine!=null)
            StopCoroutine(inGameRoutine);
        gameAudioSources.ForEach(item =>
        {
            item.Stop();
        });
        
        inGameRoutine = InGameMusicRoutine();
        StartCoroutine(inGameRoutine);
    }

    /// <summary>
    /// Alternates between sources 0 and 1, starting with the one not saved as last played. A saved
    /// 1 gives 0, and any other value gives 1. The index is saved before playing, then the routine
    /// waits until the clip ends and pauses 3 seconds.
    /// </summary>
    private IEnumerator InGameMusicRoutine()
    {
        var index = PlayerData.Instance.SavedData.LastPlayedMusicIndex;
        while (true)
        {
            if (index == 1)
            {
                index = 0;
            }
            else
            {
                index = 1;
            }
            PlayerData.Instance.SavedData.LastPlayedMusicIndex = index;
            gameAudioSources[index].Play();
            while (gameAudioSources[index].isPlaying)
            {
                yield return null;
            }

            yield return new WaitForSeconds(3);
        }
    }

    public void SetMusic(bool isMusicMute)
    {
        // The flag is set before Decibel is assigned, because the setter reads it to pick the
        // targets.
        this.isMusicMute = isMusicMute;
        
        Decibel = isMusicMute ? -44 : -3;

        PlayerData.Instance.SavedData.IsMusicMute = isMusicMute;

        UpdateListeners();
    }

    private void UpdateListeners()
    {
        soundListeners.ForEach(item =>
        {
            item.OnValueChanged(isSoundMute);
        });

        musicListeners.ForEach(item =>
        {
            item.OnValueChanged(isMusicMute);
        });
    }

    private float ConvertToDb(float ratio)
    {
        var db = Mathf.Log10(ratio) * 10.0f;
        return db;
    }

    /// <summary>
    /// Uses the power-ratio formula 10^(dB/10), so -3 gives about 0.501 and -44 about 0.00004.
    /// </summary>
    private float ConvertFromDb(float decibels)
    {
        var ratio = Mathf.Pow(10.0f, decibels / 10.0f);
        return ratio;
    }
    #endregion

    #region Property
    /// <summary>
    /// Menu: if music is muted or the menu is off, it fades from its current value to -44.
    /// Otherwise it is set straight to the given value. Game: if music is muted or the menu is on,
    /// it fades to -44. Otherwise it is set to value-1. For example, with value -3, the menu on and
    /// music unmuted, the menu sits at -3 and the game fades to -44.
    /// </summary>
    public float Decibel
    {
        set
        {
            var isMenuMusicFadingIn = isMusicMute || !isMenuMusicOn;
            if (isMenuMusicFadingIn)
                menuMusicTween.resetFromAndToValues(menuMusicTween.value, (isMusicMute || !isMenuMusicOn) ? -44 : value);
            else
                menuMusicTween.resetFromAndToValues(value, value);
            
            bool isgameMusicFadingIn = isMusicMute || isMenuMusicOn;
            if(isgameMusicFadingIn)
                gameMusicTween.resetFromAndToValues(gameMusicTween.value, (isMusicMute || isMenuMusicOn) ? -44 : value-1);
            else
                gameMusicTween.resetFromAndToValues(value-1, value-1);
        }
    }
    #endregion Property
}

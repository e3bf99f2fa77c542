/*
 * Plays the game's music and sound effects from clips loaded under Sounds/ in Resources. Awake
 * stores the most recently woken instance in a static field and adds two audio sources: a looping
 * one for background music and one for effects. Both must exist before any Play method runs. Start
 * begins the main-menu music. Each public method names one clip; setting a new music clip replaces
 * the track that is playing.
 */
using UnityEngine;

public class SISoundmanager : MonoBehaviour
{
    public static SISoundmanager instance;

    AudioSource mMusicSource;
    AudioSource mEffectSource;

    void Awake()
    {
        instance = this;
        mMusicSource = gameObject.AddComponent<AudioSource>();
        mMusicSource.loop = true;
        mEffectSource = gameObject.AddComponent<AudioSource>();
    }

    void Start()
    {
        PlayMainSceneBGMusic();
    }

    public void PlayMainSceneBGMusic()
    {
        PlayMusic("main_bg");
    }

    public void PlayGameSceneBGMusic()
    {
        PlayMusic("game_bg");
    }

    public void PlayClickSound()
    {
        PlayEffect("click");
    }

    public void PlayFootStep()
    {
        PlayEffect("footstep");
    }

    public void PlayMoveBlock()
    {
        PlayEffect("move_block");
    }

    public void PlayPutEggInNestSound()
    {
        PlayEffect("egg_in_nest");
    }

    public void PlayLevelCompletedSound()
    {
        PlayEffect("level_completed");
    }

    void PlayMusic(string clipName)
    {
        mMusicSource.clip = Resources.Load<AudioClip>("Sounds/" + clipName);
        mMusicSource.Play();
    }

    void PlayEffect(string clipName)
    {
        mEffectSource.PlayOneShot(Resources.Load<AudioClip>("Sounds/" + clipName));
    }
}

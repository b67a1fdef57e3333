using UnityEngine;

/// <summary>
/// Plays the game's sound effects. The music and sound settings are read back from the keys that
/// MainMenuManager.ToggleMusic and ToggleSFX write (1 on, 0 off; on when never set).
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public static bool gMusicEnabled = true;
    public static bool gSoundEnabled = true;

    public AudioClip boostPickupSound;
    public AudioClip coinPickupSound;
    public AudioClip countDownSound;
    public AudioClip hitSound;
    public AudioClip loseFanfare;
    public AudioClip winFanfare;
    public AudioClip menuSelectSound;
    public AudioClip pointGainSound;
    public AudioClip springSound;
    public AudioClip staticSound;
    public AudioClip typingSound;
    public AudioClip whooshSound;
    // One per GameplayManager.ECharacters and one per GameplayManager.ECarTypes, in enum order.
    public AudioClip[] characterSounds;
    public AudioClip[] hornSounds;

    private AudioSource sfxSource;
    private AudioSource typingSource;

    void Awake()
    {
        instance = this;

        gMusicEnabled = PlayerPrefs.GetInt("gumball_music_volume", 1) == 1;
        gSoundEnabled = PlayerPrefs.GetInt("gumball_sfx_volume", 1) == 1;

        sfxSource = gameObject.AddComponent<AudioSource>();
        typingSource = gameObject.AddComponent<AudioSource>();
        typingSource.clip = typingSound;
        typingSource.loop = true;
    }

    private void Play(AudioClip clip)
    {
        if (gSoundEnabled)
        {
            sfxSource.PlayOneShot(clip);
        }
    }

    public void PlayBoostPickupSound() { Play(boostPickupSound); }
    public void PlayCoinPickupSound() { Play(coinPickupSound); }
    public void PlayCountDownSound() { Play(countDownSound); }
    public void PlayHitSound() { Play(hitSound); }
    public void PlayLoseFanfare() { Play(loseFanfare); }
    public void PlayWinFanfare() { Play(winFanfare); }
    public void PlayMenuSelectSound() { Play(menuSelectSound); }
    public void PlayPointGainSound() { Play(pointGainSound); }
    public void PlaySpringSound() { Play(springSound); }
    public void PlayStaticSound() { Play(staticSound); }
    public void PlayWhooshSound() { Play(whooshSound); }

    public void PlayCharacterSound(int character)
    {
        Play(characterSounds[character]);
    }

    public void PlayHornSound(int car)
    {
        Play(hornSounds[car]);
    }

    /// <summary>
    /// Starts the typing loop; while it is already looping this does nothing.
    /// </summary>
    public void PlayTypingSound()
    {
        if (gSoundEnabled && !typingSource.isPlaying)
        {
            typingSource.Play();
        }
    }

    public void StopTypingSound()
    {
        typingSource.Stop();
    }
}

/*
 * Plays background music on this object's AudioSource and keeps three volume settings in
 * PlayerPrefs and an AudioMixer. Start restores the saved slider values, or 1 when none is saved,
 * into the mobile slider set, which every other method then reads. AttractMusic and RandomAudio
 * start a clip at the remembered volume, and StopMusic makes Update fade the source out instead of
 * stopping it.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class mbMusicPlayer : MonoBehaviour
{
    private AudioSource audioSrc;
    /// <summary>
    /// Volume to restore when a clip starts, since a fade-out leaves audioSrc.volume at or near
    /// zero.
    /// </summary>
    private float maxVolume = 1f;
    private bool stopPlaying;

    public AudioMixer mainMixer;

    public AudioClip attractMusic;

    public AudioClip[] gameMusic;

    private Slider musicVol, masterVol, fxVolume;
    public Slider consolemusicVol, consolemasterVol, consolefxVolume;
    public Slider pcmusicVol, pcmasterVol, pcfxVolume;
    public Slider mobmusicVol, mobmasterVol, mobfxVolume;

    public float volume
    {
        set
        {
            maxVolume = value;
            audioSrc.volume = value;
            PlayerPrefs.SetFloat("savedMusicVolume", musicVol.value);
            PlayerPrefs.SetFloat("savedMasterVolume", masterVol.value);
            PlayerPrefs.SetFloat("savedFXVolume", fxVolume.value);
        }
    }

    private void Start()
    {
        audioSrc = GetComponent<AudioSource>();
        float musicVolume = 1, masterVolume = 1, fxVolumeSaved = 1;
        if (PlayerPrefs.HasKey("savedMusicVolume"))
        {
            musicVolume = PlayerPrefs.GetFloat("savedMusicVolume");
        }
        if (PlayerPrefs.HasKey("savedMasterVolume"))
        {
            masterVolume = PlayerPrefs.GetFloat("savedMasterVolume");
        }
        if (PlayerPrefs.HasKey("savedFXVolume"))
        {
            fxVolumeSaved = PlayerPrefs.GetFloat("savedFXVolume");
        }

        musicVol = mobmusicVol;
        masterVol = mobmasterVol;
        fxVolume = mobfxVolume;
        musicVol.value = musicVolume;
        masterVol.value = masterVolume;
        fxVolume.value = fxVolumeSaved;
    }

    private void Update()
    {
        if (stopPlaying && audioSrc.volume > 0)
        {
            // Dropping a third of full volume per second, a fade from 1 reaches 0 in about three
            // seconds.
            audioSrc.volume -= Time.deltaTime / 3;
        }
    }

    public void SetVolume()
    {

        // With music at 0.8 and master at 0.4, the average 0.6 is clamped to 0.8 and then to 0.4.
        // For non-negative sliders the result is therefore the smaller of the two values.
        float volume = (musicVol.value + masterVol.value) / 2;
        volume = Mathf.Clamp(volume, 0f, musicVol.value);
        volume = Mathf.Clamp(volume, 0f, masterVol.value);
        this.volume = volume;
    }

    public void SetMasterVolume()
    {
        mainMixer.SetFloat("masterVolume", masterVol.value);
        PlayerPrefs.SetFloat("savedMasterVolume", masterVol.value);
    }

    public void SetMusicVolume()
    {
        mainMixer.SetFloat("musicVolume", musicVol.value);
        PlayerPrefs.SetFloat("savedMusicVolume", musicVol.value);
    }

    public void SetFXVolume()
    {
        mainMixer.SetFloat("fxVolume", fxVolume.value);
        PlayerPrefs.SetFloat("savedFXVolume", fxVolume.value);
    }

    public void AttractMusic()
    {
        audioSrc.clip = attractMusic;
        audioSrc.volume = maxVolume;
        stopPlaying = false;
        audioSrc.Play();
    }

    public void RandomAudio()
    {
        // Random.Range with int arguments already returns an index from 0 to Length - 1, so the
        // rounding changes nothing. An empty gameMusic array makes the access throw.
        int indexOfRandomClip = Mathf.RoundToInt(UnityEngine.Random.Range(0, gameMusic.Length));
        audioSrc.clip = gameMusic[indexOfRandomClip];
        audioSrc.volume = maxVolume;
        stopPlaying = false;
        audioSrc.Play();
    }

    public void DelayMusicStart()
    {
        // Invoke finds RandomAudio by name, so renaming that method silently stops this call from
        // doing anything.
        Invoke("RandomAudio", 5);
    }

    public void StopMusic()
    {
        stopPlaying = true;
    }
}

/*
 * Plays one-shot sound effects and looping music through the first two AudioSource components on
 * its object. The PlaySound and PlaySfxInGame methods play nothing until setAudio(true) has run,
 * while PlayMusic and StopMusic act either way. PlaySfxInGame asks the main script for its state
 * to pick a volume.
 */
using UnityEngine;

public enum MusicsNames { MAIN_MENU=0, RACE, TITLE };


public class AudioController : MonoBehaviour {

    public AudioClip[] sounds;
    public AudioClip[] musics;

    [HideInInspector]
    public AudioSource audio_source, music_source;

    bool music_active;

    mk_derby_main scr_main;

    void Awake()
    {
        // The object needs at least two AudioSource components, and their order decides which one
        // becomes the music channel.
        AudioSource[] audios = GetComponents<AudioSource>();

        audio_source = audios[0];
        music_source = audios[1];

        music_source.priority = 0;
        music_source.loop = true;

        music_source.volume = 0.25f;

        GameObject g_main = GameObject.Find("_script");
        scr_main = g_main.GetComponent<mk_derby_main>();

    }

    public void PlaySound(SoundsNames sfx, int random_clips = 0, float volume=1.0f)
    {
        if (!music_active)
            return;

        // Adds a random offset below random_clips to the enum index: sfx 3 with random_clips 2
        // plays clip 3 or 4, and the default 0 plays clip 3 alone.
        audio_source.PlayOneShot(sounds[(int)sfx + Random.Range(0,random_clips)],volume);
    }

    public void PlaySound(AudioClip sfx)
    {
        if (!music_active)
            return;

        audio_source.PlayOneShot(sfx);
    }

    public void PlaySound_id(int id)
    {
        if (!music_active)
            return;

        audio_source.PlayOneShot(sounds[id], 1.0f);
    }

    public void PlaySfxInGame(SoundsNames sfx)
    {
        if (!music_active)
            return;

        float volume = 1.0f;

        // Effects play at half volume while the main script is in its game state.
        if (scr_main.getState() == mk_derby_main.STATE_GAME)
        {
            volume = 0.5f;
        }

        audio_source.PlayOneShot(sounds[(int)sfx], volume);
    }

    public void PlayRandomClickSfx()
    {

    }

    public void PlayMusic(MusicsNames mus)
    {

        music_source.Stop();
        music_source.clip = musics[(int)mus];

        music_source.Play();
    }

    public void StopMusic()
    {
        music_source.Stop();
    }



    public void setAudio(bool activate)
    {
        if (activate)
        {
            PlayMusic(MusicsNames.MAIN_MENU);
            music_active = true;
        }
        else
        {
            music_source.Stop();
            music_active = false;
        }
    }

}

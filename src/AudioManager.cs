/*
 * Music goes through this GameObject's AudioSource and effects through one-shot clips at the
 * camera. Any method that reads a volume first loads the settings if ValberixGames.ps is null.
 */
using UnityEngine;

/// <summary>
/// Plays looping or one-shot music and positional sound effects, with volumes read from the saved
/// settings in ValberixGames.ps.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public AudioClip[] musicclips;
    public AudioClip[] sfxclips;

    public void PlayMusic(int mc){
        AudioSource audiosource = GetComponent<AudioSource>();

        AdjustMusicVolume();
        // Tracks 0, 1, 2, 5 and 6 loop, while 3 and 4 play once. Any other index keeps the
        // source's current loop setting.
        switch(mc){
            case 0: case 1: case 2: case 5: case 6:
                audiosource.loop = true;
            break;
            case 3: case 4:
                audiosource.loop = false;
            break;
        }

        // Asking for the clip already assigned resumes it only if it has stopped, so a repeated
        // call does not restart the track.
        if(audiosource.clip == musicclips[mc]){
            if(!audiosource.isPlaying){
                audiosource.Play();
            }
        }else{
            audiosource.clip = musicclips[mc];
            audiosource.Play();
        }
    }
    public void PauseMusic(bool p){
        AudioSource audiosource = GetComponent<AudioSource>();
        if(p){
            audiosource.Pause();
        }else{
            audiosource.UnPause();
        }
    }
    public void AdjustMusicVolume(){
        if(ValberixGames.ps == null){
            ValberixGames.Load();
        }
        GetComponent<AudioSource>().volume = ValberixGames.ps.volumemusic;
    }
    public void PlaySfx(int sc){
        if(ValberixGames.ps == null){
            ValberixGames.Load();
        }
        // Out-of-range indices are clamped, so with 5 clips an sc of 9 plays clip 4 and -2 plays
        // clip 0.
        sc = Mathf.Clamp(sc, 0, sfxclips.Length - 1);
        AudioSource.PlayClipAtPoint(sfxclips[sc], Camera.main.transform.position, ValberixGames.ps.volumesfx);
    }
}

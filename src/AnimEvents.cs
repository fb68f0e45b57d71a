/*
 * Animation event handlers: FootL and FootR play footstep clips 0 and 1 at the camera with the
 * saved SFX volume, Hit only logs, and the rest do nothing.
 */
using UnityEngine;

public class AnimEvents : MonoBehaviour
{
    public AudioClip[] footstepsaudio;



    void Start()
    {
        // Makes sure ps exists before a footstep reads volumesfx.
        if(ValberixGames.ps == null){
            ValberixGames.Load();
        }
    }

    public void Hit(){
        Debug.Log("Attack Hit");
    }
    public void FootL(){
        AudioSource.PlayClipAtPoint(footstepsaudio[0], Camera.main.transform.position, ValberixGames.ps.volumesfx);
    }
    public void FootR(){
        AudioSource.PlayClipAtPoint(footstepsaudio[1], Camera.main.transform.position, ValberixGames.ps.volumesfx);
    }
    public void Land(){

    }
    public void Shoot(){

    }

    public void WeaponSwitch(){

    }

    
}

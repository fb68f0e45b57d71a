/*
 * Floating "+N" label showing ValberixGames.strongholdmanavalue. It turns its forward away from
 * the camera, rises 1.1 units per second, and after 0.21 seconds fades and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class BonusMana : MonoBehaviour
{
    private TextMeshPro thistext;

    void Start()
    {
        thistext = GetComponent<TextMeshPro>();
        transform.LookAt(Camera.main.transform);
        transform.forward = -transform.forward;

        thistext.text = "+" + ValberixGames.strongholdmanavalue;

        StartCoroutine(FadeAway());
    }

    void Update()
    {
        transform.Translate(0.0f, Time.deltaTime * 1.1f, 0.0f, Space.World);
    }

    IEnumerator FadeAway(){
        yield return new WaitForSeconds(0.21f);
        Color c = thistext.color;
        while(thistext.color.a > 0.1f){
            // Alpha falls by 1.6 per second, so from 1.0 it passes 0.1 after about 0.56 seconds.
            c.a -= Time.deltaTime * 1.6f;
            thistext.color = c;
            yield return null;
        }
        Destroy(this.gameObject);
    }
}

/*
 * Pops objtoscale up along animcurv over about 0.29 seconds and holds for 0.47 seconds. It then
 * shrinks its own transform at 2.9 per second until below 0.11 and destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Flag : MonoBehaviour
{
    public Transform objtoscale;
    public AnimationCurve animcurv;

    void Start()
    {
        StartCoroutine(ScaleTheObjToScale());
    }

    void Update()
    {
        
    }

    IEnumerator ScaleTheObjToScale(){
        float t = 0.0f;
        while(t < 1.0f){
            t += Time.deltaTime * 3.4f;
            // Clamping makes the last frame evaluate the curve exactly at 1.
            if(t > 1.0f) t = 1.0f;
            float scale = animcurv.Evaluate(t);
            objtoscale.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }
        yield return new WaitForSeconds(0.47f);
        StartCoroutine(Shrink());
    }

    IEnumerator Shrink(){
        while (transform.localScale.x > 0.11f)
        {
            // From scale 1 the shrink takes about 0.31 seconds.
            float scale = transform.localScale.x - Time.deltaTime * 2.9f;
            transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }
        Destroy(this.gameObject);
    }
}

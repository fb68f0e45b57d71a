/*
 * Animates a chest being opened for rewards. Init shows the model for a type from 1 to 3, tints
 * the landing particles and starts a drop-in of scale and height. When the drop-in ends, the
 * landing particles and a sound play. Open then tilts the chest forward while the lid swings up,
 * and callers can yield on it to wait for the lid.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ChestToOpen : MonoBehaviour
{
    public GameObject[] chestmodels;
    public GameObject[] chestlids;
    public ParticleSystem landparticles;
    public ParticleSystem rayparticles;
    [HideInInspector]
    public ParticleSystem landparticleschild;
    public Color[] landparticlescolors;
    public AnimationCurve animcuropenlid;
    public AnimationCurve animcurvscale;
    public AnimationCurve animcurvpos;
    public AudioClip chestlandaudio;

    GameObject thechest;
    GameObject thelid;

    [HideInInspector]
    public int chesttype;

    void Start ()
    {
	}
	
	void Update ()
    {
	
	}

    public void Init(int chesttype)
    {
        for (int i = 0; i < chestmodels.Length; i++)
        {
            chestmodels[i].SetActive(false);
        }

        this.chesttype = chesttype;

        // chesttype is 1-based, matching the numbers Chest.Open passes (Common 1, Rare 2, Epic 3).
        thechest = chestmodels[chesttype - 1];
        thechest.SetActive(true);
        thelid = chestlids[chesttype - 1];
        StartCoroutine(ScaleChest());
        StartCoroutine(PosChest());

        landparticleschild = landparticles.transform.GetChild(0).GetComponent<ParticleSystem>();
        var mainparticlesys = landparticles.main;
        // Multiplying a Color by a float scales all four channels. The parent particles therefore
        // start at 92% of the color, alpha included, and the child at the full color.
        mainparticlesys.startColor = landparticlescolors[chesttype-1] * 0.92f;
        var mainparticlesyschild = landparticleschild.main;
        mainparticlesyschild.startColor = landparticlescolors[chesttype-1];
    }

    public IEnumerator Open()
    {
        StartCoroutine(RotateForwardCor());
        // Both coroutines run at speed 3.4, about 0.3 s each; only the lid one is waited on.
        yield return StartCoroutine(OpenLidCor());
    }

    IEnumerator ScaleChest()
    {
        float t = 0;
        float amountheight = 0;
        float speed = 2.1f;

        while (t < 1)
        {
            t += Time.deltaTime * speed;
            amountheight = animcurvscale.Evaluate(t);
            transform.localScale = new Vector3(amountheight, amountheight, amountheight);
            yield return null;
        }
    }

    IEnumerator PosChest()
    {
        float t = 0;
        float amountheight = 0;
        float speed = 2.1f;

        while (t < 1)
        {
            t += Time.deltaTime * speed;
            // Height follows the scale curve: a value of 0 puts the chest 0.74 below its origin
            // and a value of 1 puts it at 0.
            amountheight = animcurvscale.Evaluate(t) * 0.74f- 0.74f;
            transform.localPosition = new Vector3(0, amountheight, 0);
            yield return null;
        }

        landparticles.Play();
        AudioSource.PlayClipAtPoint(chestlandaudio, Camera.main.transform.position, ValberixGames.ps.volumesfx);
    }

    IEnumerator OpenLidCor()
    {
        rayparticles.Play();
        float t = 0;
        float lidspeed = 3.4f;

        while (t < 1)
        {
            t += Time.deltaTime * lidspeed;
            float amountlidangle = animcuropenlid.Evaluate(t) * -56;
            thelid.transform.localRotation = Quaternion.Euler(amountlidangle, 0, 0);
            yield return null;
        }
    }

    IEnumerator RotateForwardCor()
    {
        float t = 0;
        float speed = 3.4f;
        while (t < 1)
        {
            t += Time.deltaTime * speed;
            float amountheight = animcuropenlid.Evaluate(t)* 43;
            transform.localRotation = Quaternion.Euler(amountheight, 0, 0);
            yield return null;
        }
    }
}

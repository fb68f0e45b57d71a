using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the "Base" ring of each stronghold and unit and makes it glow in its team colour:
/// from the colour times 1.5 back to the colour over 0.5 s, once (units) or every interval
/// seconds (strongholds).
/// </summary>
public class GlowInterval : MonoBehaviour
{
    // Seconds from the start of one pulse to the next, when repeating.
    public float interval = 2f;

    [HideInInspector]
    public Team.TeamType teamtype;

    const float glowtime = 0.5f;

    Coroutine glowcor;

    /// <summary>
    /// Called right after the ring's material is set to the team's material.
    /// </summary>
    public void Restart(Team.TeamType teamtype, bool repeat)
    {
        this.teamtype = teamtype;
        if (glowcor != null)
        {
            StopCoroutine(glowcor);
        }
        glowcor = StartCoroutine(Glow(repeat));
    }

    IEnumerator Glow(bool repeat)
    {
        // .material hands out this renderer's own copy, so no other ring changes with it.
        Material mat = GetComponent<Renderer>().material;
        Color teamcolor = mat.color;

        while (true)
        {
            float t = 0;
            while (t < glowtime)
            {
                // Brightness goes from 1.5 down to 1; alpha stays as it was.
                Color c = teamcolor * (1.5f - 0.5f * t / glowtime);
                c.a = teamcolor.a;
                mat.color = c;
                t += Time.deltaTime;
                yield return null;
            }
            mat.color = teamcolor;

            if (!repeat)
            {
                yield break;
            }
            yield return new WaitForSeconds(interval - glowtime);
        }
    }
}

/*
 * Tracks the units standing in its trigger and changes owner when exactly one living unit remains
 * there and that unit is not already on the owning team. UpdateTeam stores the new owner and
 * recolours the ring, and InitSH resets the owner to defaultteam. GameManager counts teamtype
 * across all strongholds to award mana every two seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class Stronghold : MonoBehaviour
{
    // Default side
    public Team.TeamType defaultteam;

    // Capture / host opposing team within
    public bool capturable = true;
    
    // current side
    [HideInInspector]
    public Team.TeamType teamtype;

    /// <summary>
    /// Units currently inside the trigger. Entries turn null once a unit object is destroyed, and
    /// Update prunes them.
    /// </summary>
    List<GameObject> unitstouchingthis = new List<GameObject>();

    public GameObject captureparticlesPrefab;
    
    public AudioClip capturesound;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(capturable)
        {
            // Walks backward so RemoveAt does not shift entries that are still to be checked.
            for (int i = unitstouchingthis.Count - 1; i >= 0; i--)
            {
                GameObject u = unitstouchingthis[i];
                if(u == null)
                {
                    unitstouchingthis.RemoveAt(i);
                }
                else if(u.GetComponent<Unit>().health <= 0)
                {
                    // Units that are defeated but not yet destroyed still occupy the trigger, so
                    // they are dropped here and cannot capture.
                    unitstouchingthis.RemoveAt(i);
                }
            }

            // If only one team unit remains in the stronghold, capture it
            if (unitstouchingthis.Count == 1)
            {
                // Capture needs exactly one unit inside, so two units block it even when both are
                // on the same team.
                GameObject u = unitstouchingthis[0];
                if(u != null)
                {
                    if (u.GetComponent<Unit>().health > 0)
                    {
                        Team.TeamType unitsTeam = u.GetComponent<Unit>().team.teamtype;

                        // A unit already on the owning team changes nothing, so the particles and
                        // sound play only when the owner actually changes.
                        if (unitsTeam != teamtype)
                        {
                            GameObject gobj = Instantiate(captureparticlesPrefab, transform);
                            gobj.transform.localPosition = new Vector3(0, 2.1f, 0);
                            gobj.transform.forward = Vector3.up;
                            // The sound plays at the main camera, so it is heard at full sfx
                            // volume wherever the stronghold is.
                            AudioSource.PlayClipAtPoint(capturesound, Camera.main.transform.position, ValberixGames.ps.volumesfx);

                            UpdateTeam(unitsTeam);
                        }
                    }
                }
                
                
            }
        }
    }

    private void OnEnable()
    {
        // Clears entries left over from a previous match, which could otherwise block or trigger a
        // capture.
        unitstouchingthis.Clear();
    }

    public void InitSH()
    {
        UpdateTeam(defaultteam);
    }

    public void UpdateTeam(Team.TeamType teamtype)
    {
        this.teamtype = teamtype;

        // Uses the same index mapping as Unit.UpdateTeam: Left is 0, Right is 1, and Neutral or
        // anything else is 2.
        int matindex = 2;
        if (teamtype == Team.TeamType.Left)
            matindex = 0;
        if (teamtype == Team.TeamType.Right)
            matindex = 1;
        if (teamtype == Team.TeamType.Neutral)
            matindex = 2;

        Transform ringobj = transform.Find("Base");
        ringobj.GetComponent<Renderer>().material = GameObject.FindGameObjectWithTag("ObjectReferences").GetComponent<ObjectReferences>().teammats[matindex];
        ringobj.GetComponent<GlowInterval>().Restart(teamtype, true);
    }

    public void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag("Unit"))
        {
            unitstouchingthis.Add(other.gameObject);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Unit"))
        {
            // A unit that left without ever being recorded is ignored.
            if(unitstouchingthis.Contains(other.gameObject))
                unitstouchingthis.Remove(other.gameObject);
        }
    }
}

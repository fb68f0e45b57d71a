/*
 * An area effect placed by a spell card. InitSpell shows the particle child chosen by
 * cardinfo.specialid and sets a lifetime. Update counts that lifetime down and destroys the
 * object. OnTriggerStay applies the effect for that specialid to units inside on each physics
 * step. Units on the caster's team are touched only by the healing spell. Spells 5 and 6 destroy
 * themselves after the first enemy they reach.
 */
using UnityEngine;

public class Spell : MonoBehaviour
{
    public GameObject[] particles;

    [HideInInspector]
    public CardInfo cardinfo;

    [HideInInspector]
    public Team.TeamType teamtype;

    float timetolast;

    // Start is called before the first frame update
    void Start()
    {       
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down the lifetime set by InitSpell. For example, a level 3 spell other than
        // specialid 1 lasts 2 + 0.6 = 2.6 seconds.
        timetolast -= Time.deltaTime;

        if (timetolast <= 0)
            Destroy(gameObject);
    }

    public void InitSpell(CardInfo cardinfo, Team.TeamType teamtype)
    {
        this.cardinfo = cardinfo;
        this.teamtype = teamtype;

        // particles needs an entry at every specialid in use, because it is indexed directly.
        particles[this.cardinfo.specialid].SetActive(true);

        // Set time to last on the field depending on spell id
        if (this.cardinfo.specialid == 1)
            timetolast = 1.1f;
        else
            timetolast = 2 + this.cardinfo.level * 0.2f;
    }

    private void OnTriggerStay(Collider other)
    {
        if(other.CompareTag("Unit"))
        {
            Unit unit = other.GetComponent<Unit>();            

            // Check for healing
            if(cardinfo.specialid == 3)
            {
                // Friendly units gain health at the rate the damage spells take it.
                if (unit.team.teamtype == teamtype)
                    unit.health += 2.1f * Time.deltaTime;
                return;
            }

            if (unit.team.teamtype != teamtype)
            {
                // Check for defeat
                if(cardinfo.specialid == 5)
                {
                    unit.GetDamage(1000000);
                    Destroy(gameObject);
                    return;
                }
                if (cardinfo.specialid == 6)
                {
                    // Swaps the unit between the local player's Team object and the enemy one. A
                    // unit matching neither keeps its team, and UpdateTeam recolours its ring in
                    // every case.
                    GameManager gameManager = GameObject.Find("GameManager").GetComponent<GameManager>();
                    if (gameManager.GetTeam(true).teamtype == unit.team.teamtype)
                        unit.team = gameManager.GetTeam(false);
                    else if (gameManager.GetTeam(false).teamtype == unit.team.teamtype)
                        unit.team = gameManager.GetTeam(true);
                    unit.UpdateTeam();
                    Destroy(gameObject);
                    return;
                }
                // Check for freeze
                if (cardinfo.specialid == 4)
                {
                    // Each step the unit stays inside, its destination is reset to where it
                    // stands, which holds it in place. MoveTo also sets it back to Walking.
                    unit.MoveTo(unit.transform.position);
                    return;
                }
                // Check for tornado
                if(cardinfo.specialid == 2)
                {
                    // Changes only the unit's speed field. For ground units it reaches the agent
                    // when Unit's walking branch recomputes nmagent.speed from that field.
                    unit.speed = 0.34f;
                    return;
                }

                // Every other id deals 2.1 damage per second of contact. For example, half a
                // second inside costs a unit 1.05 health.
                unit.GetDamage(2.1f * Time.deltaTime);
            }
        }
    }
}

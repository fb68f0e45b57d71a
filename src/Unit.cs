/*
 * A unit spawned from a card. InitUnit builds its model, scales its stats by level and applies
 * team colours, so it must run before the first Update. Update drives a state machine: Idle and
 * Walking call CheckAttack, while Attacking and Defeated do nothing. CheckAttack finds enemies in
 * range in GameManager's units list and, once the cooldown has passed, starts the Attack
 * coroutine. In networked games it also sends an attack message, but only for the local player's
 * units. Attack plays the animation, waits out a wind-up, damages the targets by unitid, and may
 * resume the last move. GetDefeated removes the unit from the shared list and destroys it later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using EasyMobile;
using Newtonsoft.Json;
using System.Text;

public class Unit : MonoBehaviour
{
    public enum UnitState { Idle, Walking, Attacking, Defeated };

    //Enums:
    [HideInInspector]
    public CardInfo cardinfo;

    [HideInInspector]
    public UnitState unitstate;

    //Vector3:
    [HideInInspector]
    public Vector3 destination;
    /// <summary>
    /// Vector3.zero means no destination has been set yet. Attack resumes walking only when this is
    /// non-zero.
    /// </summary>
    Vector3 lastdestination = Vector3.zero;

    //Custom
    [HideInInspector]
    public Team team;

    //GameObject[]
    public GameObject shinyparticles;
    public ParticleSystem spawnparticles;
    public ParticleSystem defeatedparticles;

    //List:
    List<Unit> targetenemyunits = new List<Unit>();

    //Floats | Ints:
    [HideInInspector]
    public float health = 1;
    [HideInInspector]
    public float damage = 1;
    [HideInInspector]
    public float attackSpeed = 1;
    [HideInInspector]
    public float speed = 1;

    //Standard compos:
    [HideInInspector]
    public Animator animcon;

    //Custom compos:
    NavMeshAgent nmagent;

    /// <summary>
    /// The id that attack lists and network messages use to find this unit in GameManager's units
    /// list.
    /// </summary>
    public int unitid;

    // Messages
    TalvizoNetworking.PlayerActionsMessage playeractionsmessage = new TalvizoNetworking.PlayerActionsMessage();

    // Object references shortcut
    ObjectReferences objrefs;

    GameObject unitmodel;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Initialize unit with given info
    public void InitUnit(CardInfo cardinfo, Team team)
    {
        this.cardinfo = cardinfo;
        this.team = team;

        // Search and destroy old model
        int childcount = transform.childCount;
        // The child count is read once before the loop. Destroy takes effect at the end of the
        // frame, so the indices stay valid while the loop runs.
        for (int i = 0; i < childcount; i++)
        {
            if(transform.GetChild(i).CompareTag("UnitModel"))
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }

        objrefs = GameObject.FindGameObjectWithTag("ObjectReferences").GetComponent<ObjectReferences>();

        // set model and compos
        // initialize model
        // Clamps specialid in place on the shared cardinfo so it stays a valid model index.
        cardinfo.specialid = Mathf.Clamp(cardinfo.specialid, 0, objrefs.unitmodels.Length - 1);
        // The new model is parented under this object with zero local offset and rotated to match
        // it.
        unitmodel = Instantiate(objrefs.unitmodels[cardinfo.specialid], Vector3.zero, Quaternion.identity);
        unitmodel.transform.SetParent(transform);
        unitmodel.transform.localPosition = Vector3.zero;
        unitmodel.transform.rotation = transform.rotation;

        //Set unit stat values based on level
        health = cardinfo.baseHealth + cardinfo.baseHealth * cardinfo.level * 0.1f;
        // Health, damage and speed each grow by 10% of their base per level. For example,
        // baseDamage 10 at level 3 gives 13.
        damage = cardinfo.baseDamage + cardinfo.baseDamage * cardinfo.level * 0.1f;
        // attackSpeed is the cooldown in seconds that CheckAttack compares against, so it shrinks
        // with level instead. For example, a base of 2 at level 3 gives 1.4.
        attackSpeed = cardinfo.baseAttackSpeed - cardinfo.baseAttackSpeed * cardinfo.level * 0.1f;
        speed = cardinfo.baseSpeed + cardinfo.baseSpeed * cardinfo.level * 0.1f;

        // Check if shiny or foil card -> Enable shiny particles
        if (cardinfo.rarity >= 3)
            shinyparticles.SetActive(true);
        else
            shinyparticles.SetActive(false);

        // Set components
        nmagent = GetComponent<NavMeshAgent>();
        // The Animator comes from the model just created, so each card's model supplies its own
        // controller.
        animcon = unitmodel.GetComponent<Animator>();        

        // Setup game state idle
        nmagent.speed = speed;

        // Flying and ground models use different animator parameters, and that split is repeated
        // in MoveTo, StopThere and Attack.
        if (cardinfo.flying)
        {
            animcon.SetTrigger("ToIdle");
        }
        else
        {
            animcon.SetFloat("Velocity Z", 0.7f);
            animcon.SetBool("Moving", false);
            animcon.SetInteger("Weapon", cardinfo.weapon);
            animcon.SetTrigger("InstantSwitchTrigger");
        }

        // Update team color
        UpdateTeam();
    }

    // Update is called once per frame
    void Update()
    {
        // The cooldown timer runs in every state, so a unit can attack as soon as it returns to
        // Idle or Walking once the cooldown has passed.
        timesincelastattack += Time.deltaTime;
        switch (unitstate)
        {
            case UnitState.Idle:
                {
                    CheckAttack();
                }
                break;
            case UnitState.Walking:
                {
                    // Check closer navmes area
                    if(!cardinfo.flying)
                    {
                        // Check if on new terrain type
                        NavMeshHit hit;
                        // Samples the area under the agent at zero distance. Log base 2 of a
                        // single-bit mask gives the area index, so a mask of 8 gives index 3.
                        // Speed is divided by that area's cost, so a cost of 2 halves it.
                        if (!nmagent.SamplePathPosition(~0, 0.0f, out hit))
                        {
                            // The area index is determined by the existance of its in the NavMeshAreas.asset
                            // So area index starts at zero
                            nmagent.speed = speed / nmagent.GetAreaCost((int)Mathf.Log(hit.mask, 2));
                        }
                    }

                    

                    // The unit counts as arrived slightly outside the stopping distance, 0.11
                    // beyond it, and then goes Idle.
                    if (nmagent.remainingDistance < nmagent.stoppingDistance + 0.11f)
                    {
                        StopThere();
                    }

                    // Walking units can attack mid-move, and Attack later resumes the move.
                    CheckAttack();
                }
                break;
            case UnitState.Attacking:
                {
                    // Ignore
                }
                break;
            case UnitState.Defeated:
                {
                    // Ignore
                }
                break;
        }
    }

    public void MoveTo(Vector3 pos)
    {
        // Remembered so Attack can return to this point after a kill.
        lastdestination = pos;
        nmagent.destination = pos;
        nmagent.isStopped = false;

        if (cardinfo.flying)
        {
            animcon.SetTrigger("ToFlyForward");
        }
        else
        {
            animcon.SetBool("Moving", true);
        }

        unitstate = UnitState.Walking;
    }

    public void StopThere()
    {
        nmagent.isStopped = true;

        if (cardinfo.flying)
        {
            animcon.SetTrigger("ToIdle");
        }
        else
        {
            animcon.SetBool("Moving", false);
        }

        unitstate = UnitState.Idle;
    }

    float timesincelastattack = 0;

    public void CallAttack(List<int> unitidstoattack)
    {
        // The handle is kept so GetDefeated can stop an attack that is still winding up.
        attackcor = StartCoroutine(Attack(unitidstoattack));
    }

    Coroutine attackcor;

    public IEnumerator Attack(List<int> unitidstoattack)
    {
        // The Attacking state keeps Update from calling CheckAttack again until StopThere sets the
        // unit back to Idle.
        unitstate = UnitState.Attacking;

        nmagent.isStopped = true;

        if (cardinfo.flying)
        {
            animcon.SetTrigger("ToAttack");
            yield return new WaitForSeconds(0.43f);
        }
        else
        {
            // Special code depending on weapon!
            if (cardinfo.weapon == 1)
            {
                // Weapon 1 uses a special spin or one of six attack animations, 6 uses one of
                // three casts, 7 picks a buff or an area cast, and any other weapon uses the six
                // attacks.
                if(cardinfo.specialspinattack)
                    animcon.SetTrigger("Special1Trigger");
                else
                    animcon.SetTrigger("Attack" + Random.Range(1, 6 + 1) + "Trigger");
            }
            else if (cardinfo.weapon == 6)
                animcon.SetTrigger("CastAttack" + Random.Range(1, 3 + 1) + "Trigger");
            else if (cardinfo.weapon == 7)
                if (Random.value < 0.5f)
                    animcon.SetTrigger("CastBuff" + Random.Range(1, 2 + 1) + "Trigger");
                else
                    animcon.SetTrigger("CastAOE" + Random.Range(1, 2 + 1) + "Trigger");
            else
                animcon.SetTrigger("Attack" + Random.Range(1, 6 + 1) + "Trigger");
            
            // Damage lands only after this 0.43 second wind-up, so a unit defeated earlier deals
            // none.
            yield return new WaitForSeconds(0.43f);

            // Special code depending on weapon!
            if (cardinfo.weapon == 1)
            {
                if (cardinfo.specialspinattack)
                    animcon.SetTrigger("SpecialEndTrigger");
            }
            else if (cardinfo.weapon == 6)
                animcon.SetTrigger("CastEndTrigger");
            else if (cardinfo.weapon == 7)
                animcon.SetTrigger("CastEndTrigger");
        }

        // The cooldown restarts when the blow lands, not when the attack begins.
        timesincelastattack = 0;

        // inflict damage to target
        StopThere();

        // Each requested id is looked up in the live list. Targets already removed are skipped.
        for (int i = 0; i < unitidstoattack.Count; i++)
        {
            for (int j = 0; j < objrefs.gamemanager.units.Count; j++)
            {
                if (unitidstoattack[i] == objrefs.gamemanager.units[j].unitid)
                {
                    Unit targetunit = objrefs.gamemanager.units[j];
                    // If this hit defeats the target and a destination was recorded, the unit
                    // resumes walking there; otherwise it stays Idle after StopThere.
                    targetunit.GetDamage(damage);

                    // return to original destination
                    if (targetunit.health <= 0 && lastdestination != Vector3.zero)
                        MoveTo(lastdestination);
                }
            }
        }
    }

    void CheckAttack()
    {
        List<int> attackidsfound = new List<int>();

        //Check if any target units within range
        targetenemyunits.Clear();

        // Only units on another team within cardinfo.range, measured as straight-line distance,
        // are collected.
        for (int i = 0; i < objrefs.gamemanager.units.Count; i++)
        {
            // check that units are enemies
            if (objrefs.gamemanager.units[i].team.teamtype != team.teamtype)
            {
                // check that units are within range
                if (Vector3.Distance(objrefs.gamemanager.units[i].transform.position, transform.position) <= cardinfo.range)
                {
                    targetenemyunits.Add(objrefs.gamemanager.units[i]);
                }
            }
        }


        // define target unit ids
        for (int i = 0; i < targetenemyunits.Count; i++)
        {
            // Destroyed units compare equal to null in Unity and are skipped.
            if (targetenemyunits[i] != null)
            {
                attackidsfound.Add(targetenemyunits[i].unitid);
            }
        }

        // Without aoe only the first enemy found is kept. That is the first in units-list order,
        // not the nearest.
        if (!cardinfo.aoe)
        {
            // Use first id only
            while (attackidsfound.Count > 1)
                attackidsfound.RemoveAt(1);
        }

        // Attacks only once more than attackSpeed seconds have passed since the last blow. For
        // example, with 1.4 the attack starts at the first frame past 1.4 seconds.
        if (attackidsfound.Count > 0 && timesincelastattack > attackSpeed)
        {
            playeractionsmessage.action = (int)TalvizoNetworking.ActionType.Attacking;
            playeractionsmessage.unitid = unitid;
            playeractionsmessage.uidstoattk = attackidsfound;

            if (ValberixGames.isAIgame)
            {
                // The unit faces the first enemy found, even when it hits several.
                transform.LookAt(targetenemyunits[0].transform, Vector3.up);
                CallAttack(attackidsfound);
            }
            else
            {
                transform.LookAt(targetenemyunits[0].transform, Vector3.up);

                // In networked games only the local player's units start attacks here and
                // broadcast them. Units of the other team do not start attacks in this method.
                if (objrefs.gamemanager.GetTeam(true).teamtype == team.teamtype)
                {
                    CallAttack(attackidsfound);

                    // convert to byte and send via networking
                    byte[] byteArray = Encoding.UTF8.GetBytes(JsonUtility.ToJson(playeractionsmessage));
                    objrefs.lestatnetworking.SendNetworkingMessage(byteArray, true);
                }
            }          
        }
    }

    public void UpdateTeam()
    {
        // Index 0 is Left, 1 is Right, and Neutral or anything else is 2, matching teammats in
        // ObjectReferences.
        int matindex = 2;
        if (team.teamtype == Team.TeamType.Left)
            matindex = 0;
        if (team.teamtype == Team.TeamType.Right)
            matindex = 1;
        if (team.teamtype == Team.TeamType.Neutral)
            matindex = 2;

        Transform ringobj = transform.Find("Base");
        ringobj.GetComponent<Renderer>().material = objrefs.teammats[matindex];
        ringobj.GetComponent<GlowInterval>().Restart(team.teamtype, false);
    }

    public void GetDamage(float amount)
    {
        // Health can go below zero and is not clamped.
        health -= amount;
        // A unit already defeated (e.g. still under a spell) is not defeated again.
        if (health <= 0 && unitstate != UnitState.Defeated)
        {
            GetDefeated();
        }
    }

    public void GetDefeated()
    {
        // Stops an attack still winding up, so this unit deals no damage after it is defeated.
        if(attackcor != null)
            StopCoroutine(attackcor);

        unitstate = UnitState.Defeated;
        // The model is hidden and the agent disabled at once, while the object stays alive so the
        // defeat particles can play.
        unitmodel.SetActive(false);
        nmagent.isStopped = true;
        nmagent.enabled = false;
        defeatedparticles.Play(true);

        // Once removed, the unit is no longer targeted by CheckAttack or included in the transform
        // sync.
        objrefs.gamemanager.units.Remove(this);

        // Achievement progress is reported only for enemy defeats, as a percentage of all of them.
        if (objrefs.gamemanager.GetTeam(true).teamtype != team.teamtype)
        {
            ValberixGames.ps.unitsdefeated++;
            GameServices.UnlockAchievement("1 Unit Defeated");
            // Progress is reported as a percentage. For example, 25 defeats report 250 for the
            // ten-defeat achievement and 25 for the hundred-defeat one.
            GameServices.ReportAchievementProgress("10 Units Defeated", ValberixGames.ps.unitsdefeated * 100d / 10);
            GameServices.ReportAchievementProgress("100 Units Defeated", ValberixGames.ps.unitsdefeated * 100d / 100);
            GameServices.ReportAchievementProgress("1000 Units Defeated", ValberixGames.ps.unitsdefeated * 100d / 1000);
            GameServices.ReportAchievementProgress("10000 Units Defeated", ValberixGames.ps.unitsdefeated * 100d / 10000);
        }

        // The object is destroyed 2.1 seconds later, after the defeat particles have had time to
        // play.
        Destroy(gameObject, 2.1f);
    }
}

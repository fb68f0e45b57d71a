/*
 * Displays one card. InitCard picks a background texture by card type and team, fills the center
 * with a unit model or a material from ObjectReferences, writes the labels, toggles shinyparticles
 * by rarity and then starts Grow. Shrink later scales the card away and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class Card : MonoBehaviour
{
    public Renderer bgr;
    public Renderer bgr2;
    public Renderer center;
    public TextMeshPro idtext;
    public TextMeshPro nametext;
    public TextMeshPro ecosttext;
    public TextMeshPro leveltext;
    public Transform charm;
    public Transform equipm;
    public Transform spellm;
    public GameObject shinyparticles;

    public Texture cardgrey;
    public Texture cardgreen;
    public Texture cardred;
    public Texture cardblue;
    public Texture cardpurple;

    [HideInInspector]
    public CardInfo cardinfo;



    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void InitCard(CardInfo cardinfo, Team.TeamType teamtype){
        this.cardinfo = cardinfo;
        // Grey is the fallback for any card type or team the switch does not match.
        Texture targettexture = cardgrey;

        ObjectReferences objrefs = GameObject.FindGameObjectWithTag("ObjectReferences").GetComponent<ObjectReferences>();

        switch(cardinfo.cardtype){
            case CardType.Character:
                switch(teamtype){
                    case Team.TeamType.Neutral:
                        targettexture = cardgrey;
                    break;
                    case Team.TeamType.Left:
                        targettexture = cardblue;
                    break;
                    case Team.TeamType.Right:
                        targettexture = cardred;
                    break;
                }
                // The clamp writes back into the passed CardInfo, so the caller's object sees the
                // clamped id. Its stats were already set by Init from the original id.
                cardinfo.specialid = Mathf.Clamp(cardinfo.specialid, 0, objrefs.unitmodels.Length - 1);
                GameObject model = Instantiate(objrefs.unitmodels[cardinfo.specialid], charm);
                model.transform.localPosition = Vector3.zero;
                model.transform.forward = this.transform.forward;
                model.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
                model.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                // Ids 28 and 29 are the Dragon and Red Dragon in CardInfo, and only they get a
                // smaller model scale.
                if(cardinfo.specialid == 28){
                    model.transform.localScale = new Vector3(0.34f, 0.34f, 0.34f);
                }
                if(cardinfo.specialid == 29){
                    model.transform.localScale = new Vector3(0.52f, 0.52f, 0.52f);
                }
                Animator anim = model.GetComponent<Animator>();
                // Only non-flying characters get these Animator parameters; flying ones (CardInfo
                // ids 26 to 29) leave the Animator as the model starts.
                if(!cardinfo.flying){
                    anim.SetFloat("Velocity Z", 0.7f);
                    anim.SetBool("Moving", false);
                    anim.SetInteger("Weapon", cardinfo.weapon);
                    anim.SetTrigger("InstantSwitchTrigger");
                }
            break;
            case CardType.Upgrade:
                targettexture = cardpurple;
                center.material = objrefs.equipmats[cardinfo.specialid];
            break;
            case CardType.Spell:
                targettexture = cardgreen;
                center.material = objrefs.spellmats[cardinfo.specialid];
            break;
        }
        // The material is read, changed and assigned back, so only bgr's main texture differs.
        Material m = bgr.material;
        m.mainTexture = targettexture;
        bgr.material = m;

        // specialid is padded to two digits, so 7 becomes "07" while 12 stays "12".
        idtext.text = "#" + cardinfo.cardtype + "." + cardinfo.specialid.ToString().PadLeft(2, '0');
        nametext.text = cardinfo.cardname;
        ecosttext.text = cardinfo.energycost.ToString();
        leveltext.text = cardinfo.level.ToString();

        // 3 is the highest rarity CardInfo assigns. Only the King, Queen, Knight 4, Red Dragon,
        // the four rarity-3 upgrades and one spell qualify.
        if(cardinfo.rarity >= 3){
            shinyparticles.SetActive(true);
        }else{
            shinyparticles.SetActive(false);
        }

        Grow();
    }

    public void Grow(){
        StartCoroutine(CorGrow());
    }
    public void Shrink(){
        StartCoroutine(CorShrink());
    }
    /// <summary>
    /// Grows by 430 units of scale per second from the current scale, so from 0 it reaches 100 in
    /// about 0.23 seconds. The final line snaps any overshoot back to exactly 100.
    /// </summary>
    IEnumerator CorGrow(){
        float growspeed = 430.0f;
        while(transform.localScale.x < 100.0f){
            yield return null;
            float expandedscale = transform.localScale.x + Time.deltaTime * growspeed;
            transform.localScale = new Vector3(expandedscale, expandedscale, expandedscale);
        }
        transform.localScale = new Vector3(100.0f, 100.0f, 100.0f);
    }
    /// <summary>
    /// Shrinks at 430 and rises at 740 local units per second. From 100 it drops below 1 in about
    /// 0.23 seconds after moving up about 170, then the card is destroyed.
    /// </summary>
    IEnumerator CorShrink(){
        float shrinkspeed = 430.0f;
        float upspeed = 740.0f;
        while(transform.localScale.x > 1.0f){
            float expandedscale = transform.localScale.x - Time.deltaTime * shrinkspeed;
            transform.localScale = new Vector3(expandedscale, expandedscale, expandedscale);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + Time.deltaTime * upspeed, transform.localPosition.z);
            yield return null;
        }
        Destroy(this.gameObject);
    }
}

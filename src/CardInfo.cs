/*
 * Stat sheet for one card. The constructor stores type, id and level, then Init fills in name,
 * energy cost, rarity and the type's stats from hard-coded tables keyed by cardtype and specialid.
 * Characters have ids 0 to 29 with base stats, upgrades have ids 0 to 15 with one bonus stat each,
 * and spells have ids 0 to 6 with only name, cost and rarity. A pair with no entry keeps every
 * field at its default and exists stays false.
 */
using UnityEngine;

public class CardInfo
{
    public int cardtype;//0unit,1equip,2spell
    /// <summary>
    /// Selects the entry within the type's table in Init. Card also uses it to pick the unit model
    /// or the upgrade and spell material.
    /// </summary>
    public int specialid;
    /// <summary>
    /// Stored by the constructor but never read by Init, so it changes no stat here.
    /// </summary>
    public int level = 1;
    public int rarity;//0common,1rare,2epic,3legendary
    public int amountowned;
    /// <summary>
    /// True only when Init matched an entry. For example, upgrade id 16 leaves it false and the
    /// name as "Card Name".
    /// </summary>
    public bool exists;
    /// <summary>
    /// No entry sets description, so the placeholder text stays on every card, and the placeholder
    /// name stays on unmatched ids.
    /// </summary>
    public string cardname = "Card Name";
    public string description = "Card Descriptions Coming Soon";
    /// <summary>
    /// Defaults apply to any field an entry does not set. Every entry sets energycost, so 1 here
    /// only survives for unmatched ids.
    /// </summary>
    public int energycost = 1;
    public float baseHealth = 1.0f;
    /// <summary>
    /// Base stats are set only by character entries; upgrades and spells keep these defaults.
    /// </summary>
    public float baseDamage = 1.0f;
    public float baseAttackSpeed = 1.0f;
    /// <summary>
    /// Every character entry sets baseSpeed, so 3.5 remains only on upgrades, spells and unmatched
    /// ids.
    /// </summary>
    public float baseSpeed = 3.5f;
    /// <summary>
    /// Characters that set no range keep 2.0. Knight, Giant and Caster (id 4) keep it, for example,
    /// while Archer sets 4.0.
    /// </summary>
    public float range = 2.0f;
    public bool flying = false;
    /// <summary>
    /// Giant and Skull set 0 here themselves.
    /// </summary>
    public int weapon = 0;
    public bool targetAir = false;
    public bool aoe = false;
    public bool specialspinattack = false;
    /// <summary>
    /// Only upgrade entries set the plus fields, each entry setting exactly one of them; all other
    /// cards leave them at 0.
    /// </summary>
    public float plusHealth;
    public float plusDamage;
    public float plusAttackSpeed;
    public float plusSpeed;


    /// <summary>
    /// Init runs after cardtype and specialid are stored, since it branches on them. For example,
    /// (Upgrade, 9, 2) yields Fine Cloth with cost 2, rarity 1 and plusHealth 4.
    /// </summary>
    public CardInfo(int cardtype, int specialid, int level){
        this.cardtype = cardtype;
        this.specialid = specialid;
        this.level = level;
        Init();
    }

    /// <summary>
    /// Init only assigns the fields the matched entry names and resets nothing. Calling it again
    /// after changing cardtype or specialid keeps values an earlier entry set, such as range or
    /// flying.
    /// </summary>
    public void Init(){
        // Unknown cardtype values match no case and leave every field at its default.
        switch(cardtype){
            // Character ids 0 to 29 match the range AI draws from with Random.Range(0, 30).
            case CardType.Character:
                switch(specialid){
                    // The King is the only entry with aoe and specialspinattack. It is one of four
                    // rarity-3 characters, with the Queen, Knight 4 and Red Dragon.
                    case 0:
                        cardname = "King"; energycost = 4; rarity = 3; weapon = 1; baseHealth = 10.0f; baseDamage = 4.0f; baseAttackSpeed = 1.0f; baseSpeed = 1.5f; targetAir = true; aoe = true; specialspinattack = true; exists = true;
                    break;
                    case 1:
                        cardname =	"Queen"; energycost = 3; rarity = 3; weapon = 2; baseHealth = 10.0f; baseDamage = 3.4f; baseAttackSpeed = 0.74f; baseSpeed = 1.5f; range = 3.0f; exists = true;
                    break;	
                    case 2:
                        cardname =	"Knight"; energycost = 2; rarity = 1; weapon = 1; baseHealth = 5.0f; baseDamage = 2.0f; baseAttackSpeed = 1.0f; baseSpeed = 1.5f; exists = true;
                    break;	
                    case 3:
                        // Giant has the highest baseAttackSpeed of any character, at 1.6.
                        cardname =	"Giant"; energycost = 2; rarity = 1; weapon = 0; baseHealth = 20.0f; baseDamage = 1.6f; baseAttackSpeed = 1.6f; baseSpeed = 1.1f; targetAir = true; exists = true;
                    break;	
                    case 4:
                        cardname =	"Caster"; energycost = 2; rarity = 1; weapon = 7; baseHealth = 4.0f; baseDamage = 2.5f; baseAttackSpeed = 1.0f; baseSpeed = 2.0f; targetAir = true; exists = true;
                    break;	
                    case 5:
                        cardname =	"Knight 2"; energycost = 2; rarity = 0; weapon = 1; baseHealth = 9.0f; baseDamage = 2.4f; baseAttackSpeed = 0.83f; baseSpeed = 1.5f; exists = true;
                    break;
                    case 6:
                        // Crossbow, Sheriff, Archer and Red Dragon share the longest range, 4.0.
                        cardname =	"Crossbow"; energycost = 2; rarity = 0; weapon = 5; baseHealth = 4.0f; baseDamage = 2.72f; baseAttackSpeed = 0.74f; baseSpeed = 2.0f; range = 4.0f; targetAir = true; exists = true;
                    break;	
                    case 7:
                        cardname =	"Knight 4"; energycost = 4; rarity = 3; weapon = 1; baseHealth = 10.0f; baseDamage = 3.1f; baseAttackSpeed = 0.7f; baseSpeed = 2.5f; exists = true;
                    break;	
                    case 8:
                        cardname =	"Spear Goblin"; energycost = 1; rarity = 0; weapon = 2; baseHealth = 3.0f; baseDamage = 1.0f; baseAttackSpeed = 1.0f; baseSpeed = 1.5f; range = 3.0f; exists = true;
                    break;	
                    case 9:
                        cardname =	"Mage Water"; energycost = 2; rarity = 1; weapon = 6; baseHealth = 7.0f; baseDamage = 4.4f; baseAttackSpeed = 1.2f; baseSpeed = 1.8f; range = 3.0f; targetAir = true; exists = true;
                    break;	
                    case 10:
                        // Giant 2 has the highest baseHealth among characters, at 30.0.
                        cardname =	"Giant 2"; energycost = 3; rarity = 2; weapon = 9; baseHealth = 30.0f; baseDamage = 2.4f; baseAttackSpeed = 1.4f; baseSpeed = 1.1f; targetAir = true; exists = true;
                    break;
                    case 11:
                        cardname =	"Mage Fire"; energycost = 2; rarity = 1; weapon = 6; baseHealth = 7.0f; baseDamage = 2.9f; baseAttackSpeed = 0.74f; baseSpeed = 2.5f; range = 3.0f; targetAir = true; exists = true;
                    break;	
                    case 12:
                        cardname =	"Knight 3"; energycost = 2; rarity = 1; weapon = 1; baseHealth = 8.0f; baseDamage = 2.5f; baseAttackSpeed = 0.92f; baseSpeed = 1.5f; exists = true;
                    break;	
                    case 13:
                        cardname =	"Pirate"; energycost = 1; rarity = 2; weapon = 1; baseHealth = 8.0f; baseDamage = 2.1f; baseAttackSpeed = 0.74f; baseSpeed = 1.8f; exists = true;
                    break;	
                    case 14:
                        // baseAttackSpeed 0.52 is the lowest value, shared by Samurai, Sheriff,
                        // Archer and all four flying characters.
                        cardname =	"Samurai"; energycost = 2; rarity = 2; weapon = 1; baseHealth = 10.0f; baseDamage = 2.1f; baseAttackSpeed = 0.52f; baseSpeed = 1.5f; exists = true;
                    break;	
                    case 15:
                        cardname =	"Samurai 2"; energycost = 2; rarity = 1; weapon = 1; baseHealth = 9.0f; baseDamage = 2.5f; baseAttackSpeed = 0.56f; baseSpeed = 1.5f; exists = true;
                    break;	
                    case 16:
                        cardname =	"Pirate 2"; energycost = 1; rarity = 2; weapon = 1; baseHealth = 9.0f; baseDamage = 3.4f; baseAttackSpeed = 0.74f; baseSpeed = 1.8f; exists = true;
                    break;
                    case 17:
                        cardname =	"Sheriff"; energycost = 3; rarity = 2; weapon = 5; baseHealth = 10.0f; baseDamage = 3.1f; baseAttackSpeed = 0.52f; baseSpeed = 3f; range = 4.0f; targetAir = true; exists = true;
                    break;	
                    case 18:
                        cardname =	"Samurai 3"; energycost = 2; rarity = 1; weapon = 1; baseHealth = 8.0f; baseDamage = 2.4f; baseAttackSpeed = 0.74f; baseSpeed = 1.8f; exists = true;
                    break;
                    case 19:
                        // Skull is one of six characters costing 1, with Spear Goblin, both
                        // Pirates, Skull Axe and Goblin.
                        cardname =	"Skull"; energycost = 1; rarity = 0; weapon = 0; baseHealth = 4.0f; baseDamage = 1.4f; baseAttackSpeed = 0.83f; baseSpeed = 1.5f; exists = true;
                    break;
                    case 20:
                        // Skull Axe has the lowest baseSpeed of any character, at 0.9.
                        cardname =	"Skull Axe"; energycost = 1; rarity = 1; weapon = 3; baseHealth = 7.0f; baseDamage = 2.4f; baseAttackSpeed = 1.0f; baseSpeed = 0.9f; exists = true;
                    break;
                    case 21:
                        cardname =	"Viking"; energycost = 4; rarity = 2; weapon = 3; baseHealth = 14.0f; baseDamage = 3.1f; baseAttackSpeed = 0.83f; baseSpeed = 1.0f; exists = true;
                    break;
                    case 22:
                        cardname =	"Viking 2"; energycost = 2; rarity = 0; weapon = 3; baseHealth = 7.0f; baseDamage = 3.0f; baseAttackSpeed = 0.83f; baseSpeed = 1.0f; exists = true;
                    break;
                    case 23:
                        cardname =	"Goblin"; energycost = 1; rarity = 0; weapon = 9; baseHealth = 5.0f; baseDamage = 2.4f; baseAttackSpeed = 1.0f; baseSpeed = 1.5f; exists = true;
                    break;	
                    case 24:
                        cardname =	"Caster 2"; energycost = 2; rarity = 1; weapon = 7; baseHealth = 7.0f; baseDamage = 3.4f; baseAttackSpeed = 0.74f; baseSpeed = 2.0f; range = 3.0f; targetAir = true; exists = true;
                    break;	
                    case 25:
                        cardname =	"Archer"; energycost = 4; rarity = 1; weapon = 4; baseHealth = 5.0f; baseDamage = 3.8f; baseAttackSpeed = 0.52f; baseSpeed = 1.8f; range = 4.0f; targetAir = true; exists = true;
                    break;
                    case 26:
                        // Ids 26 to 29 are the only flying characters. They set no weapon, so
                        // weapon stays 0.
                        cardname =	"Bat"; energycost = 2; rarity = 0; baseHealth = 5.0f; baseDamage = 2.4f; baseAttackSpeed = 0.52f; baseSpeed = 1.8f; targetAir = true; flying = true; exists = true;
                    break;	
                    case 27:
                        cardname =	"Bat 2"; energycost = 3; rarity = 1; baseHealth = 7.0f; baseDamage = 2.9f; baseAttackSpeed = 0.52f; baseSpeed = 2f; targetAir = true; flying = true; exists = true;
                    break;
                    case 28:
                        cardname =	"Dragon"; energycost = 3; rarity = 2; baseHealth = 16.0f; baseDamage = 3.4f; baseAttackSpeed = 0.52f; baseSpeed = 1.5f; range = 3.0f; targetAir = true; flying = true; exists = true;
                    break;
                    case 29:
                        cardname =	"Red Dragon"; energycost = 4; rarity = 3; baseHealth = 25.0f; baseDamage = 4.4f; baseAttackSpeed = 0.52f; baseSpeed = 2f; range = 4.0f; targetAir = true; flying = true; exists = true;
                    break;
                }
            break;
            // Upgrades come in four groups of four ids: damage 0 to 3, attack speed 4 to 7, health
            // 8 to 11 and speed 12 to 15. Within each group the cost runs 1, 2, 2, 3 and the
            // rarity runs 0 to 3.
            case CardType.Upgrade:
                switch(specialid){
                    case 0:
                        // Bonus sizes grow within a group, for example plusDamage 0.4, 0.7, 1.1
                        // and 1.6 for ids 0 to 3.
                        cardname =	"Magic Dagger"; energycost = 1; rarity = 0; plusDamage = 0.4f; exists = true;
                    break;
                    case 1:
                        cardname =	"Magic Sword"; energycost = 2; rarity = 1; plusDamage = 0.7f; exists = true;
                    break;
                    case 2:
                        cardname =	"Dwarf Axe"; energycost = 2; rarity = 2; plusDamage = 1.1f; exists = true;
                    break;
                    case 3:
                        cardname =	"Ethereal Axe"; energycost = 3; rarity = 3; plusDamage = 1.6f; exists = true;
                    break;
                    case 4:
                        cardname =	"Old Bracers"; energycost = 1; rarity = 0; plusAttackSpeed = 0.04f; exists = true;
                    break;
                    case 5:
                        cardname =	"New Bracers"; energycost = 2; rarity = 1; plusAttackSpeed = 0.07f; exists = true;
                    break;
                    case 6:
                        cardname =	"Metal Bracers"; energycost = 2; rarity = 2; plusAttackSpeed = 0.11f; exists = true;
                    break;
                    case 7:
                        cardname =	"Lion Bracers"; energycost = 3; rarity = 3; plusAttackSpeed = 0.16f; exists = true;
                    break;
                    case 8:
                        cardname =	"Common Cloth"; energycost = 1; rarity = 0; plusHealth = 1f; exists = true;
                    break;
                    case 9:
                        cardname =	"Fine Cloth"; energycost = 2; rarity = 1; plusHealth = 4f; exists = true;
                    break;
                    case 10:
                        cardname =	"Rusty Armor"; energycost = 2; rarity = 2; plusHealth = 7f; exists = true;
                    break;
                    case 11:
                        cardname =	"Shiny Armor"; energycost = 3; rarity = 3; plusHealth = 11f; exists = true;
                    break;
                    case 12:
                        cardname =	"Common Boots"; energycost = 1; rarity = 0; plusSpeed = 0.1f; exists = true;
                    break;
                    case 13:
                        cardname =	"Fine Boots"; energycost = 2; rarity = 1; plusSpeed = 0.21f; exists = true;
                    break;
                    case 14:
                        cardname =	"Magic Boots"; energycost = 2; rarity = 2; plusSpeed = 0.29f; exists = true;
                    break;
                    case 15:
                        cardname =	"Ethereal Boots"; energycost = 3; rarity = 3; plusSpeed = 0.34f; exists = true;
                    break;
                }
            break;
            // Spell entries set only name, cost and rarity, so no field here carries a spell's
            // effect and all stats stay at their defaults.
            case CardType.Spell:
                switch(specialid){
                    case 0:
                        // Spell costs rise with id: 1, 2, 2, 3, 3, 4, 4 for ids 0 to 6.
                        cardname =	"Meteor"; energycost = 1; rarity = 0; exists = true;
                    break;
                    case 1:
                        cardname =	"Flames"; energycost = 2; rarity = 1; exists = true;
                    break;
                    case 2:
                        cardname =	"Tornado"; energycost = 2; rarity = 1; exists = true;
                    break;
                    case 3:
                        cardname =	"Heal"; energycost = 3; rarity = 1; exists = true;
                    break;
                    case 4:
                        cardname =	"Freeze"; energycost = 3; rarity = 1; exists = true;
                    break;
                    case 5:
                        // The two cost-4 spells are the only ones above rarity 1, at rarity 2 and
                        // 3.
                        cardname =	"Defeat 1"; energycost = 4; rarity = 2; exists = true;
                    break;
                    case 6:
                        cardname =	"Change of Heart 1"; energycost = 4; rarity = 3; exists = true;
                    break;
                }
            break;
        }
    }
}

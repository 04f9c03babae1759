/*
 * Serializable spell definition covering type, effect, cost, range and zone settings, targeting,
 * animation and video references, plus its effect and condition lists. The name and description
 * fields hold LangLoader keys. The Name and Description getters return translated text, and the
 * setters store the keys unchanged. ModelEntity.getSpell returns instances taken from SpellsLoader
 * by id.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ModelSpell
{

    /// <summary>
    /// Each enum types one field below: launchzonetype, typeeffect, typespell, typetarget and
    /// zonetype.
    /// </summary>
    public enum LaunchZoneTypeEnum { diagonal, cross, star, square, all }
    public enum TypeEffectEnum {damage,indrance,reinforcement,invocation,glyph,transformation,heal,move,movetarget}
    public enum TypeSpellEnum {passive,normal,ultimate}
    public enum TypeTargetEnum {mob,mobally,persoally,ally,everyone,ennemy,mobennemy,persoennemy,perso,emptycell,everything}
    public enum ZoneTypeEnum {nozone,square,t,star,cross,circle,diagonalstar,line,singlecell}

    public int id;
    [SerializeField]
    public string name;
    [SerializeField]
    public string description;
    public TypeSpellEnum typespell;
    public TypeEffectEnum typeeffect;
    public string icon;
    public int launchcost;
    public int nbbyturn;
    public int nbbytarget;
    public int intervalrelance;
    public int minpo;
    public int maxpo;
    public bool poupdatable;
    public LaunchZoneTypeEnum launchzonetype;
    public ZoneTypeEnum zonetype;
    public int zonepo;
    public bool lineofsight;
    public TypeTargetEnum typetarget;
    public float durationanim;
    public bool intervalrelanceisinit;
    public string pathvideobundlename;
    public string pathvideo;
    public List<ModelSpellEffect> listspelleffect;
    public List<ModelSpellCondition> listspellcondition;


    public string Name 
    { 
        set 
        {
            this.name = value;
        }
        get
        {
            return LangLoader.getInstance().getValue(this.name);
        }
    }
    public string Description 
    { 
        set 
        { 
            this.description = value; 
        } 
        get 
        {
            return LangLoader.getInstance().getValue(this.description); 
        } 
    }

    public ModelSpell()
    { 
    }  
}

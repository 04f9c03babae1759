/*
 * Serializable hero definition holding weights, base stats, an unlock condition and a spell list.
 * The name and description fields store lookup keys. The Name and Description getters return the
 * LangLoader value for that key, while their setters store the key unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ModelHero
{

    public enum ConditionUnlockEnum {dungeon,lvl,shop};

    public int id;
    public string assetbundlename;
    public string asset;
    public string avatar;
    [SerializeField]
    public string name;
    [SerializeField]
    public string description;
    public int weightindrance;
    public int weightresistanceindrance;
    public int weightphysicalattack;
    public int weightmagicalattack;
    public int weightphysicaldefense;
    public int weightmagicaldefense;
    public int weightheal;
    public int weightbuff;
    public int weightdifficulty;
    public int baselife;
    public int basemana;
    public int basephysicalattack;
    public int basemagicalattack;
    public int basephysicaldefense;
    public int basemagicaldefense;
    public int basedebuffpower;
    public int basedebuffresistance;
    public int basebuffpower;
    public int basetacle;
    public int baseescape;
    public int crit;
    public int pm;
    public ConditionUnlockEnum conditionunlock;
    public int lvlunlock;
    public int priceunlock;
    /// <summary>
    /// Walked in list order by ModelEntity.getSpell. It may be null, which getSpell treats as
    /// having no spells.
    /// </summary>
    public List<ModelHeroSpell> listherospell;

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

    public ModelHero()
    {
      
    }
    
   
}

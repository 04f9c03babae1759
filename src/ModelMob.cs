/*
 * Serializable mob definition with combat stats, an experience reward, asset references, an iatype
 * value and a spell list. The name field stores a LangLoader key that the Name getter translates.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ModelMob
{

    public enum IaTypeEnum {hitandrun,bouftou,supportHeal,ackNorthGuardian};

    public int id;
    [SerializeField]
    public string name;
    public int physicalattack;
    public int magicalattack;
    public int physicaldefense;
    public int magicaldefense;
    public int debuffpower;
    public int debuffresistance;
    public int buffpower;
    public int basetacle;
    public int baseescape;
    public int crit;
    public int mana;
    public int pm;
    public int lifepoints;
    public int xpwhenkilled;
    public string asset;
    public string assetbundlename;
    public string avatar;
    public IaTypeEnum iatype;
    /// <summary>
    /// ModelEntity.getSpell walks this list in list order and treats null as empty. Only the full
    /// constructor creates an empty list; the parameterless one leaves it to whatever fills the
    /// fields.
    /// </summary>
    public List<ModelMobSpell> listmobspell;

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

    /// <summary>
    /// Sets name through the Name setter, which stores the key untranslated. assetbundlename is not
    /// among the parameters and keeps its default value.
    /// </summary>
    public ModelMob(int id, string name, int physicalattack, int magicalattack, int physicaldefense, int magicaldefense, int debuffpower, int debuffresistance, int buffpower, int basetacle, int baseescape, int crit, int mana, int pm, int lifepoints, int xpwhenkilled, string asset, string avatar, IaTypeEnum iatype)
    {
        this.id = id;
        this.Name = name;
        this.physicalattack = physicalattack;
        this.magicalattack = magicalattack;
        this.physicaldefense = physicaldefense;
        this.magicaldefense = magicaldefense;
        this.debuffpower = debuffpower; 
        this.debuffresistance = debuffresistance;
        this.buffpower = buffpower;
        this.basetacle = basetacle;
        this.baseescape = baseescape;
        this.crit = crit;
        this.mana = mana;
        this.pm = pm;
        this.lifepoints = lifepoints;
        this.xpwhenkilled = xpwhenkilled;
        this.asset = asset;
        this.avatar = avatar;
        this.iatype = iatype;
        this.listmobspell = new List<ModelMobSpell>();
    }

    public ModelMob()
    {
      
    }
   
}

/*
 * Serializable spell data. ModelSpellEffect carries one effect's definition plus runtime launcher,
 * target, payload and trigger state. Its copy constructor turns a loaded definition into a fresh
 * instance. getEffectText fills the %1 and %2 placeholders of the localized description,
 * formatting by which name list, built once in the static constructor, holds the raw effect name.
 * ModelCondition and ModelSpellCondition keep raw text keys and resolve them through LangLoader in
 * their Name and Text properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class ModelSpellEffect
{
    public int id;
    public int idspell;
    public int ideffect;
    public int idspelleffectparent;
    public string value;
    public TargetConcernedEnum targetconcerned;
    public int nbtourduration;
    public int nbtourdelay;
    public int nbcumulatedmax;
    public int nbcumulatedbyturnmax;
    public bool ispassive;
    [SerializeField]
    public string effectname;
    [SerializeField]
    public string effectdescription;
    /// <summary>
    /// These lists choose getEffectText's formatting and are matched against the raw effectname
    /// key, not the localized text.
    /// </summary>
    private static List<string> doubleValue;
    private static List<string> simpleValueWithPayload;
    private static List<string> simpleValueWithPercent;
    private static List<string> simpleValueWithPercentWithOtherValue;

    public List<ModelSpellCondition> listeffectcondition;

    /// <summary>
    /// Starts empty on every instance, including copies, because the copy constructor does not fill
    /// it.
    /// </summary>
    public HashSet<ModelEntity> applicationTargets = new HashSet<ModelEntity>();
    public List<ModelSpellEffect> triggeredSpellEffects = new List<ModelSpellEffect>();

    /// <summary>
    /// Excluded from serialization, so deserialized or copied effects start with a null launcher
    /// and target and an untriggered flag until the setters run.
    /// </summary>
    [NonSerialized]
    private object launcher;
    [NonSerialized]
    private object target;
    [NonSerialized]
    private bool trigerred = false;
    /// <summary>
    /// getEffectText prints this number instead of value for names in the payload list.
    /// </summary>
    public int payloadValue = 0;

    public ModelSpellEffect()
    {
    }

    /// <summary>
    /// Copies the definition fields but leaves listeffectcondition, applicationTargets, launcher,
    /// target, trigger flag and payloadValue at their defaults. triggeredSpellEffects receives the
    /// same element references, not copies of the elements.
    /// </summary>
    public ModelSpellEffect(ModelSpellEffect toCopy)
    {
        id = toCopy.id;
        idspell = toCopy.idspell;
        ideffect = toCopy.ideffect;
        value = toCopy.value;
        targetconcerned = toCopy.targetconcerned;
        nbtourduration = toCopy.nbtourduration;
        nbtourdelay = toCopy.nbtourdelay;
        nbcumulatedmax = toCopy.nbcumulatedmax;
        nbcumulatedbyturnmax = toCopy.nbcumulatedbyturnmax;
        ispassive = toCopy.ispassive;
        // Through the setter this stores the raw key, not the localized text that the getter
        // returns.
        Effectname = toCopy.effectname;
        Effectdescription = toCopy.effectdescription;
        idspelleffectparent = toCopy.idspelleffectparent;
        triggeredSpellEffects.AddRange(toCopy.triggeredSpellEffects);
    }
    public string Effectname
    {
        get { return LangLoader.getInstance().getValue(effectname); }
        set { effectname = value; }
    }
    public string Effectdescription
    {
        get {  return LangLoader.getInstance().getValue(effectdescription); }
        set {  effectdescription = value;   }
    }
    /// <summary>
    /// Takes the first matching list in the order double, payload, percent, percent-with-other, and
    /// otherwise uses the default. For example, 'heal' with value '10;20' puts 10 in %1 and 20 in
    /// %2, while a percent effect with value '0.25' shows 25.
    /// </summary>
    public static string getEffectText(ModelSpellEffect modelSpellEffect)
    {
        string res = modelSpellEffect.Effectdescription;

        if (doubleValue.Contains(modelSpellEffect.effectname))
        {
            res = getEffectDoubleValue(res, modelSpellEffect.value);
        }
        else if (simpleValueWithPayload.Contains(modelSpellEffect.effectname))
        {
            res = getEffectSimpleValue(res, modelSpellEffect.payloadValue.ToString());
        }
        else if (simpleValueWithPercent.Contains(modelSpellEffect.effectname))
        {
            res = getEffectSimplePercentValue(res, (modelSpellEffect.value).ToString());
        }
        else if (simpleValueWithPercentWithOtherValue.Contains(modelSpellEffect.effectname))
        {
            res = getEffectSimplePercentValueWithOtherValue(res, modelSpellEffect.value);
        }
        else
        {
            res = getEffectSimpleValue(res, modelSpellEffect.value);
        }

        return res;
    }

    /// <summary>
    /// Split always yields at least one part, so %1 is always replaced, but %2 only when a second
    /// ';' part exists; a value of '10' leaves %2 untouched.
    /// </summary>
    private static string getEffectDoubleValue(string description, string value)
    {
        string[] s = value.Split(';');
        string res = description;
        if (s.Length > 0)
        {
            res = res.Replace("%1", s[0]);
        }
        if (s.Length > 1)
        {
            res = res.Replace("%2", s[1]);
        }
        return res;
    }

    private static string getEffectSimpleValue(string description, string value)
    {
        return description.Replace("%1", value);
    }

    /// <summary>
    /// Parses with the invariant culture, so the decimal point is '.' whatever the locale. It then
    /// scales by 100 and truncates: '0.125' becomes 12.
    /// </summary>
    private static string getEffectSimplePercentValue(string description, string value)
    {
        int percent = (int)(float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) * 100);
        return description.Replace("%1", percent.ToString());
    }

    /// <summary>
    /// Value must be 'fraction;other': '0.5;2' gives %1 = 50 and %2 = 2. Without a second part,
    /// split[1] throws.
    /// </summary>
    private static string getEffectSimplePercentValueWithOtherValue(string description, string value)
    {
        string[] split = value.Split(';');
        int percent = (int)(float.Parse(split[0], System.Globalization.CultureInfo.InvariantCulture) * 100);
        return description.Replace("%1", percent.ToString()).Replace("%2", split[1]);
    }

    /// <summary>
    /// Typed as object; the battle message parser stores integer entity ids here.
    /// </summary>
    public void setLauncher(object launcher)
    {
        this.launcher = launcher;
    }

    public object getLauncher()
    {
        return this.launcher;
    }

    public void setTarget(object target)
    {
        this.target = target;
    }

    public object getTarget()
    {
        return this.target;
    }

    public void setIsTriggered()
    {
        this.trigerred = true;
    }

    public bool getIsTriggered()
    {
        return this.trigerred;
    }


    /// <summary>
    /// Runs once before the type is first used, so the four lists are filled before getEffectText
    /// reads them.
    /// </summary>
    static ModelSpellEffect()
    {
        List<string> doubleValueEffect = new List<string>();
        doubleValueEffect.Add("heal");
        doubleValueEffect.Add("inflict_magical_damage");
        doubleValueEffect.Add("inflict_physical_damage");
        doubleValueEffect.Add("update_pm");
        doubleValue = doubleValueEffect;
        List<string> payloadValueEffect = new List<string>();
        payloadValueEffect.Add("ack_special_mirror_force_delayed");
        payloadValueEffect.Add("update_tacle_from_debuff");
        payloadValueEffect.Add("update_pm_from_debuff");
        payloadValueEffect.Add("update_escape_from_debuff");
        simpleValueWithPayload = payloadValueEffect;
        List<string> percentValue = new List<string>();
        percentValue.Add("increase_pdv_percent_max");
        percentValue.Add("increase_percent_damage_cac");
        percentValue.Add("increase_percent_damage_distance");
        percentValue.Add("loose_life_percent");
        percentValue.Add("recover_life_percent");
        percentValue.Add("increase_percent_damage_final");
        percentValue.Add("increase_percent_damage_final_received");
        simpleValueWithPercent = percentValue;
        List<string> percentWithOtherValue = new List<string>();
        percentWithOtherValue.Add("recover_life_percent_end_turn_if_cac");
        simpleValueWithPercentWithOtherValue = percentWithOtherValue;
    }

    /// <summary>
    /// Numbered from 0 in declaration order (allmob 0, allmobally 1, allpersoally 2, ...), so
    /// inserting or reordering members shifts every later value.
    /// </summary>
    public enum TargetConcernedEnum
    {
        allmob=0
        ,allmobally
        ,allpersoally
        ,allally
        ,everyone
        ,allennemy
        ,allmobennemy
        ,allpersoennemy
        ,allperso
        ,myself
        ,alltargeted
        ,mobtargeted
        ,allytargeted
        ,ennemytargeted
        ,persotargeted
        ,emptycell
        ,allcac
        ,allycac
        ,ennemycac
        ,allteammate
        ,myinvocs
        ,hitoriginentity
        ,summoner
        ,allteammatenoinvoc
    };
}

[Serializable]
public class ModelEffect
{
    public int id;
    public string name;
    public string text;
}

[Serializable]
public class ModelCondition
{
    public int idcondition;
    [SerializeField]
    public string name;
    [SerializeField]
    public string text;
    /// <summary>
    /// Name and Text return the LangLoader text for the stored keys, and the setters store the key
    /// itself.
    /// </summary>
    public string Name
    {
        get { return LangLoader.getInstance().getValue(name); }
        set { name = value; }
    }
    public string Text
    {
        get { return LangLoader.getInstance().getValue(text); }
        set { text = value; }
    }
}

[Serializable]
public class ModelSpellCondition
{ 
    public int idcondition;
    [SerializeField]
    public string name;
    [SerializeField]
    public string text;
    public string value;
    /// <summary>
    /// As in ModelCondition, value stays raw, while Name and Text are localized on each read.
    /// </summary>
    public string Name
    {
        get { return LangLoader.getInstance().getValue(name); }
        set { name = value; }
    }
    public string Text
    {
        get { return LangLoader.getInstance().getValue(text); }
        set { text = value; }
    }

}

public class ModelVersion { 
    public int majorversion;
    public int minorversion;
    public string comment;
}

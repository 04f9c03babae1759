/*
 * Plays animations on an entity through its Animator, shows floating number text above it, and
 * keeps named aura objects parented to it. Start caches the Animator and the AnimationNameMapping
 * and marks the component as started. A die() call made before Start is remembered in applyDie and
 * run again by Start. Auras are kept in a dictionary by name: setAura ignores a name it already
 * holds, deleteAura destroys and removes one, and die removes them all. The floating text prefabs
 * come through a GameObjectLoader callback.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AnimationNameMapping))]
public class AnimatedEntity : MonoBehaviour
{
    Animator animator;
    AnimationNameMapping nameMapping;
    /// <summary>
    /// Set only at the end of Start; die() reads it to tell whether the Animator has been looked up
    /// yet.
    /// </summary>
    private bool started = false;
    private const string PREFAB_FLOAT_DAMAGE_PATH = "damage";
    private const string PREFAB_FLOAT_HEAL_PATH = "heal";
    private const string PREFAB_FLOAT_OTHER_PATH = "other";
    /// <summary>
    /// Records a die() request made before Start, so that Start can run it once the Animator is
    /// known.
    /// </summary>
    private bool applyDie;
    /// <summary>
    /// Maps each aura name to the instance created under this transform, so there is at most one
    /// instance per name.
    /// </summary>
    private Dictionary<string, GameObject> auras;

    public AnimatedEntity()
    {
        // Created here rather than in Start, so setAura and deleteAura work even when they are
        // called before Start.
        auras = new Dictionary<string, GameObject>();
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        nameMapping = GetComponent<AnimationNameMapping>();
        started = true;
        if (applyDie)
        {
            // This second call sees started true and sets the Die trigger; the first call already
            // removed the auras.
            die();
        }
    }

    public void setFloatingCarac(string prefix, int value, string suffix)
    {
        GameObjectLoader.getInstance().loadAssetsForObject("prefabs_damages_text", PREFAB_FLOAT_OTHER_PATH, PREFAB_FLOAT_OTHER_PATH, gameObject =>
        {
            DamageNumbersPro.DamageNumber dmgNumber = gameObject.GetComponent<DamageNumbersPro.DamageNumber>();
            dmgNumber.suffix = suffix;
            dmgNumber.prefix = prefix;
            // Uses local coordinates raised by one unit; damage and heal text is raised by two.
            dmgNumber.CreateNew(value, new UnityEngine.Vector3(transform.localPosition.x, transform.localPosition.y + 1, transform.localPosition.z));
        });
    }

    public void setFloatingDamage(int value)
    {
        GameObjectLoader.getInstance().loadAssetsForObject("prefabs_damages_text", PREFAB_FLOAT_DAMAGE_PATH, PREFAB_FLOAT_DAMAGE_PATH, gameObject =>
        {
            gameObject.GetComponent<DamageNumbersPro.DamageNumber>().CreateNew(value, new UnityEngine.Vector3(transform.localPosition.x, transform.localPosition.y + 2, transform.localPosition.z));
        });
    }

    public void setFloatingHeal(int value)
    {
        GameObjectLoader.getInstance().loadAssetsForObject("prefabs_damages_text", PREFAB_FLOAT_HEAL_PATH, PREFAB_FLOAT_HEAL_PATH, gameObject =>
        {
            // The value is negated before it is shown, so a heal of 15 is passed as -15.
            gameObject.GetComponent<DamageNumbersPro.DamageNumber>().CreateNew(-value, new UnityEngine.Vector3(transform.localPosition.x, transform.localPosition.y + 2, transform.localPosition.z));
        });
    }

    public void setAura(string name, GameObject gameObject)
    {
        // A repeated name keeps the first instance, and the new prefab is not instantiated.
        if (!auras.ContainsKey(name))
        {
            GameObject gameObjectAura = Instantiate(gameObject, transform);
            auras.Add(name, gameObjectAura);
        }
    }

    public void deleteAura(string name)
    {

        if (auras.ContainsKey(name))
        {
            Destroy(auras[name]);
            auras.Remove(name);
        }
    }

    public void startAnimation(AnimationTypeEnum animation)
    {
        // Restarts the mapped state from normalized time 0. The name is null when the mapping has
        // no entry for this type.
        animator.Play(nameMapping.getAnimationName(animation), -1, 0f);
    }

    public void triggerAnimation(string triggerName)
    {
        animator.SetTrigger(triggerName);
    }

    public void die()
    {
        if (!started)
        {
            applyDie = true;
        }
        else if (animator != null)
        {
            animator.SetTrigger("Die");
        }

        // Iterates over a copy of the dictionary, because deleteAura removes entries and a
        // Dictionary cannot be changed while it is enumerated.
        foreach (string key in new Dictionary<string, GameObject>(auras).Keys)
        {
            deleteAura(key);
        }
    }
}

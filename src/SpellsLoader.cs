/*
 * Downloads all spells once DownloadingScreenManager reports done, keeping each by id with its
 * icon sprite and indexing every spell effect by id. Within each spell, effects that name a parent
 * effect are attached to that parent's triggeredSpellEffects and removed from the spell's own
 * list. Only root effects remain there, and their children are reached as a tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;

public class SpellsLoader : MonoBehaviour
{
    List<ModelSpell> spellsList;
    Dictionary<int, ModelSpell> spellsMap;
    Dictionary<int, Sprite> spellsSpriteMap;
    /// <summary>
    /// Holds every effect, roots and children alike, so a child can still be found by id after it
    /// leaves its spell's list.
    /// </summary>
    Dictionary<int, ModelSpellEffect> spellEffectsMap;

    static SpellsLoader instance = null;

    bool isDone = false;
    
    public static SpellsLoader getInstance()
    {
        return instance;
    }

    public Dictionary<int, ModelSpell> getSpellsModelMap()
    {
        return spellsMap;
    }
    
    public Dictionary<int, Sprite> getSpellsSpriteMap()
    {
        return spellsSpriteMap;
    }
    
    public Dictionary<int, ModelSpellEffect> getSpellEffectsMap()
    {
        return spellEffectsMap;
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;

        spellsList = new List<ModelSpell>();
        spellsMap = new Dictionary<int, ModelSpell>();
        spellsSpriteMap = new Dictionary<int, Sprite>();
        spellEffectsMap = new Dictionary<int, ModelSpellEffect>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isDone && DownloadingScreenManager.getInstance().isDone)
        {
            isDone = true;
            StartCoroutine(API.GetHttp(Configuration.ArenaAPIServerURL + "/spells",
                www =>
                {
                    if (www.Request.result == UnityWebRequest.Result.Success)
                    {
                        spellsList = API.getJsonArray<ModelSpell>(www.Content);
                        foreach (ModelSpell spell in spellsList)
                        {
                            // The icon loads synchronously by name from the icons bundle; Add
                            // throws on a repeated spell id.
                            spellsSpriteMap.Add(spell.id, DownloadingScreenManager.getInstance().getMapAssetBundle()["icons_spells"].LoadAsset<Sprite>(spell.icon));
                            spellsMap.Add(spell.id, spell);

                            if (spell.listspelleffect != null ){
                                // For this spell, maps each effect id to the effects whose parent
                                // it is.
                                var effectsChildMap = new Dictionary<int, List<ModelSpellEffect>>();
                                var notRootEffects = new List<ModelSpellEffect>();
                                foreach (ModelSpellEffect effect in spell.listspelleffect)
                                {
                                    spellEffectsMap.Add(effect.id, effect);

                                    // The entry may already exist when a child was listed before
                                    // its parent.
                                    if (!effectsChildMap.ContainsKey(effect.id)){
                                        effectsChildMap.Add(effect.id, new List<ModelSpellEffect>());
                                    }
                                    // Parent ids above 0 count as links; 0 or less marks a root
                                    // effect.
                                    if (effect.idspelleffectparent > 0){
                                        if (!effectsChildMap.ContainsKey(effect.idspelleffectparent)){
                                            effectsChildMap.Add(effect.idspelleffectparent, new List<ModelSpellEffect>());
                                        }
                                        effectsChildMap[effect.idspelleffectparent].Add(effect);
                                        notRootEffects.Add(effect);
                                    }
                                }
                                // For example, effects 10 (no parent), 11 (parent 10) and 12
                                // (parent 11) end with 10 triggering 11 and 11 triggering 12.
                                foreach (ModelSpellEffect effect in spell.listspelleffect)
                                {
                                    // Every effect gets an entry in the first loop, so this lookup
                                    // cannot miss. AddRange appends to whatever
                                    // triggeredSpellEffects already held.
                                    effect.triggeredSpellEffects.AddRange(effectsChildMap[effect.id]);
                                }

                                // Only roots stay, so in the example the list becomes just effect
                                // 10. A child whose parent is not in this spell is also removed
                                // and is attached to no effect of this spell.
                                spell.listspelleffect.RemoveAll(x => notRootEffects.Contains(x));
                            }
                        }
                    }
                    else
                    {
                        // A failed request is made again on the next frame.
                        isDone = false;
                    }
                }));
        }
    }
}

/*
 * Manages a character's visible look across two alternative models, male and female, each made of
 * default part objects assigned in the inspector. A part can be replaced at runtime: a path goes
 * to PolytopeAssetLoader, and the prefab its callback returns is rebound to the default part's
 * bones and parent while the default is hidden. Fifteen colors are written into each part's
 * material under property names built as "_<NAME>COLOR". In play mode, Update pushes the colors
 * once on the first frame, then reapplies hair, beard, cape and helmet visibility on every frame.
 * Changing sex swaps which model is active and reloads the worn equipment under names with "Male"
 * and "Female" exchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class PolytopeAppearance : MonoBehaviour
{

    /// <summary>
    /// Selects which model and which set of default and current part fields the visibility and
    /// attachment code reads.
    /// </summary>
    public enum Sexe
    {
        MALE, FEMALE
    };

    public enum Part
    {
        HAIR, HEAD, BEARD, BODY, GAUNTLETS, LEGS, BOOTS, HELMET, CAPE, ARMES
    };

    // Parts "par défaut"
    private List<GameObject> characterDefaultParts;

    /// <summary>
    /// When set, UpdateColor assigns this material to every default and current part before writing
    /// the colors.
    /// </summary>
    [SerializeField]
    Material materialToApply;

    /// <summary>
    /// Read each frame by Update for hair visibility and by ApplyColor, which paints the hair slot
    /// with the skin color when this is false; Start forces it to true.
    /// </summary>
    [SerializeField]
    bool hasHair = false;
    [SerializeField]
    bool hasCape = false;
    /// <summary>
    /// Not reset in Start, so the inspector value holds until updateStuff sets it. While true,
    /// Update hides the hair as well as showing the helmet.
    /// </summary>
    [SerializeField]
    bool hasHelmet = false;
    [SerializeField]
    GameObject maleModel;

    [SerializeField]
    bool hasBeard = false;

    /// <summary>
    /// Default parts are the meshes already rigged under each model. A loaded replacement copies
    /// its parent, local transform, bones and root bone from these, and a default is hidden
    /// whenever a replacement for its slot exists.
    /// </summary>
    [SerializeField]
    GameObject maleDefaultBeard;
    [SerializeField]
    GameObject maleDefaultBody;
    [SerializeField]
    GameObject maleDefaultBoots;
    [SerializeField]
    GameObject maleDefaultGauntlets;
    [SerializeField]
    GameObject maleDefaultLegs;
    [SerializeField]
    GameObject maleDefaultHair;
    [SerializeField]
    GameObject maleDefaultHead;
    [SerializeField]
    GameObject maleDefaultHelmet;
    [SerializeField]
    GameObject maleDefaultCape;


    /// <summary>
    /// Replacement parts attached by ManageAssetAttachment, or null when the slot shows its
    /// default. Each holds the moved skinned mesh object, not the instantiated prefab root.
    /// </summary>
    GameObject maleCurrentBeard;
    GameObject maleCurrentBody;
    GameObject maleCurrentBoots;
    GameObject maleCurrentGauntlets;
    GameObject maleCurrentLegs;
    GameObject maleCurrentHair;
    GameObject maleCurrentHead;
    GameObject maleCurrentHelmet;
    GameObject maleCurrentCape;
    [SerializeField]
    GameObject femaleModel;
    [SerializeField]
    GameObject femaleDefaultBody;
    [SerializeField]
    GameObject femaleDefaultBoots;
    [SerializeField]
    GameObject femaleDefaultGauntlets;
    [SerializeField]
    GameObject femaleDefaultLegs;
    [SerializeField]
    GameObject femaleDefaultHair;
    [SerializeField]
    GameObject femaleDefaultHead;
    [SerializeField]
    GameObject femaleDefaultHelmet;
    [SerializeField]
    GameObject femaleDefaultCape;



    /// <summary>
    /// There is no female default beard, and SetBeard passes null as the female default, so this
    /// field is never filled by the code shown.
    /// </summary>
    GameObject femaleCurrentBeard;
    GameObject femaleCurrentBody;
    GameObject femaleCurrentBoots;
    GameObject femaleCurrentGauntlets;
    GameObject femaleCurrentLegs;
    GameObject femaleCurrentHair;
    GameObject femaleCurrentHead;
    GameObject femaleCurrentHelmet;
    GameObject femaleCurrentCape;

    /// <summary>
    /// ColorUsage(true, true) makes the inspector picker show alpha and allow HDR values;
    /// ApplyColor writes each of these colors into every part's material.
    /// </summary>
    [SerializeField]
    [ColorUsage(true, true)]
    public Color skinColor;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color eyesColor;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color scleraColor;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color hairColor;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color lipsColor;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color scarsColor;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color cloth1Color;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color cloth2Color;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color cloth3Color;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color leather1Color;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color leather2Color;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color leather3Color;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color metal1Color;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color metal2Color;

    [SerializeField]
    [ColorUsage(true, true)]
    public Color metal3Color;


    Material currentMaterial;

    /// <summary>
    /// Compared with the new value in SetSexe; changing it in the inspector does not switch the
    /// active model.
    /// </summary>
    [SerializeField]
    Sexe sexe = Sexe.FEMALE;

    /// <summary>
    /// Hold the last path requested for each slot. They are written when the loader callback runs,
    /// even if the prefab is null, so the getters report the request rather than what is shown.
    /// </summary>
    string beardAssetPath = null;
    string headAssetPath = null;
    string hairAssetPath = null;
    string bodyAssetPath = null;
    string bootsAssetPath = null;
    string gauntletsAssetPath = null;
    string legsAssetPath = null;
    string helmetAssetPath = null;
    string capeAssetPath = null;

    /// <summary>
    /// Set after the first play-mode Update so colors are pushed only once from Update; later
    /// changes go through SetAppearanceColors or UpdateColor.
    /// </summary>
    bool colorSetDone = false;
    public Sexe GetSex()
    {
        return sexe;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Overrides any inspector values for these three flags at startup; hasHelmet is left as
        // configured.
        hasHair = true;
        hasBeard = false;
        hasCape = false;
        // Falls back to direct children named exactly "Male" and "Female" for any model not
        // assigned. A field already set is never overwritten, and only the first matching child is
        // used.
        if (maleModel == null || femaleModel == null)
        {
            foreach (Transform t in transform)
            {
                if ("Male".Equals(t.name) && maleModel == null)
                {
                    maleModel = t.gameObject;
                }
                else if ("Female".Equals(t.name) && femaleModel == null)
                {
                    femaleModel = t.gameObject;
                }
            }
        }

        // Collects nine male and eight female defaults, seventeen entries with no female beard, so
        // UpdateColor can walk them in one loop. Unassigned defaults stay in the list as null
        // entries.
        characterDefaultParts = new List<GameObject>();
        characterDefaultParts.Add(maleDefaultBeard);
        characterDefaultParts.Add(maleDefaultHair);
        characterDefaultParts.Add(maleDefaultHead);
        characterDefaultParts.Add(maleDefaultHelmet);
        characterDefaultParts.Add(maleDefaultBody);
        characterDefaultParts.Add(maleDefaultGauntlets);
        characterDefaultParts.Add(maleDefaultBoots);
        characterDefaultParts.Add(maleDefaultLegs);
        characterDefaultParts.Add(maleDefaultCape);

        characterDefaultParts.Add(femaleDefaultHair);
        characterDefaultParts.Add(femaleDefaultHead);
        characterDefaultParts.Add(femaleDefaultHelmet);
        characterDefaultParts.Add(femaleDefaultBody);
        characterDefaultParts.Add(femaleDefaultGauntlets);
        characterDefaultParts.Add(femaleDefaultBoots);
        characterDefaultParts.Add(femaleDefaultLegs);
        characterDefaultParts.Add(femaleDefaultCape);



        // Start begins with every listed slot showing its default; the cape fields and the female
        // beard are not listed here.
        maleCurrentBeard = null;
        maleCurrentBody = null;
        maleCurrentBoots = null;
        maleCurrentGauntlets = null;

        maleCurrentHair = null;
        maleCurrentHead = null;
        maleCurrentHelmet = null;
        maleCurrentLegs = null;

        femaleCurrentBody = null;
        femaleCurrentBoots = null;
        femaleCurrentGauntlets = null;

        femaleCurrentHair = null;
        femaleCurrentHead = null;
        femaleCurrentHelmet = null;
        femaleCurrentLegs = null;
    }

    /// <summary>
    /// Builds the shader property name from a slot name. For example, "skin" becomes "_SKINCOLOR"
    /// and "cloth1" becomes "_CLOTH1COLOR", so shader property names must follow that upper-case
    /// pattern.
    /// </summary>
    private string GetShaderColorName(string colorName)
    {
        return "_" + colorName.ToUpper() + "COLOR";
    }

    /// <summary>
    /// Recolors every default part and every current replacement. It first swaps in materialToApply
    /// when that material is set and differs from currentMaterial, so the colors land on the new
    /// material.
    /// </summary>
    public void UpdateColor()
    {
        // Null defaults are skipped here and in ApplyMaterial, so partly configured characters do
        // not throw.
        if(materialToApply != null && materialToApply != currentMaterial)
        {
            if (characterDefaultParts != null)
            {
                foreach (GameObject go in characterDefaultParts)
                {
                    if (go != null) ApplyMaterial(go);
                }
            }

            ApplyMaterial(maleCurrentBeard);
            ApplyMaterial(maleCurrentBody);
            ApplyMaterial(maleCurrentBoots);
            ApplyMaterial(maleCurrentGauntlets);

            ApplyMaterial(maleCurrentHair);
            ApplyMaterial(maleCurrentHead);
            ApplyMaterial(maleCurrentHelmet);
            ApplyMaterial(maleCurrentLegs);
            ApplyMaterial(maleCurrentCape);

            ApplyMaterial(femaleCurrentBody);
            ApplyMaterial(femaleCurrentBoots);
            ApplyMaterial(femaleCurrentGauntlets);

            ApplyMaterial(femaleCurrentHair);
            ApplyMaterial(femaleCurrentHead);
            ApplyMaterial(femaleCurrentHelmet);
            ApplyMaterial(femaleCurrentLegs);
            ApplyMaterial(femaleCurrentCape);
        }
        // Runs unconditionally, so calling this after changing a color field or hasHair refreshes
        // every part, including those on the inactive model.
        if (characterDefaultParts != null)
        {
            foreach (GameObject go in characterDefaultParts)
            {
                ApplyColor(go);
            }
        }

        ApplyColor(maleCurrentBeard);
        ApplyColor(maleCurrentBody);
        ApplyColor(maleCurrentBoots);
        ApplyColor(maleCurrentGauntlets);

        ApplyColor(maleCurrentHair);
        ApplyColor(maleCurrentHead);
        ApplyColor(maleCurrentHelmet);
        ApplyColor(maleCurrentLegs);
        ApplyColor(maleCurrentCape);

        ApplyColor(femaleCurrentBody);
        ApplyColor(femaleCurrentBoots);
        ApplyColor(femaleCurrentGauntlets);

        ApplyColor(femaleCurrentHair);
        ApplyColor(femaleCurrentHead);
        ApplyColor(femaleCurrentHelmet);
        ApplyColor(femaleCurrentLegs);
        ApplyColor(femaleCurrentCape);

    }

    /// <summary>
    /// Needs a SkinnedMeshRenderer on the object itself; GetComponent returns null otherwise and
    /// the assignment throws.
    /// </summary>
    private void ApplyMaterial(GameObject go)
    {
        if (go != null)
        {
            go.GetComponent<SkinnedMeshRenderer>().material = materialToApply;
        }
    }
    /// <summary>
    /// Writes all fifteen colors into the renderer's material. Reading Renderer.material gives that
    /// renderer its own material instance, so these colors do not change the shared material asset.
    /// </summary>
    private void ApplyColor(GameObject go)
    {
        if (go != null)
        {
            Material material = go.GetComponent<SkinnedMeshRenderer>().material;
            material.SetColor(GetShaderColorName("skin"), skinColor);
            material.SetColor(GetShaderColorName("eyes"), eyesColor);
            // Without hair, the hair slot takes the skin color, so hair regions of the texture
            // blend into the skin.
            if (hasHair)
            {
                material.SetColor(GetShaderColorName("hair"), hairColor);
            }
            else
            {
                material.SetColor(GetShaderColorName("hair"), skinColor);
            }
            material.SetColor(GetShaderColorName("sclera"), scleraColor);
            material.SetColor(GetShaderColorName("lips"), lipsColor);
            material.SetColor(GetShaderColorName("scars"), scarsColor);


            material.SetColor(GetShaderColorName("cloth1"), cloth1Color);
            material.SetColor(GetShaderColorName("cloth2"), cloth2Color);
            material.SetColor(GetShaderColorName("cloth3"), cloth3Color);

            material.SetColor(GetShaderColorName("leather1"), leather1Color);
            material.SetColor(GetShaderColorName("leather2"), leather2Color);
            material.SetColor(GetShaderColorName("leather3"), leather3Color);

            material.SetColor(GetShaderColorName("metal1"), metal1Color);
            material.SetColor(GetShaderColorName("metal2"), metal2Color);
            material.SetColor(GetShaderColorName("metal3"), metal3Color);

        }
    }

    // Update is called once per frame
    void Update()
    {

        // Visibility is enforced again on every frame, so manual SetActive calls on parts are
        // overwritten by the flags on the next frame.
        if (Application.isPlaying)
        {
            // colorSetDone is set even if UpdateColor had nothing to recolor, so this path never
            // retries.
            if(!colorSetDone)
            {
                UpdateColor();
            }
            colorSetDone = true;
            // The helmet takes precedence over hair: with hasHair true and hasHelmet true, hair is
            // hidden and the helmet shown.
            EnableHair(hasHair && !hasHelmet);
            EnableBeard(hasBeard);
            EnableCape(hasCape);
            EnableHelmet(hasHelmet);
        }
    }

    /// <summary>
    /// Stores all colors and immediately recolors every part, unlike direct field edits, which
    /// Update applies only on its first frame.
    /// </summary>
    public void SetAppearanceColors(Color skinColor, Color eyesColor, Color scleraColor, Color hairColor, Color lipsColor, Color scarsColor, Color cloth1Color, Color cloth2Color, Color cloth3Color, Color leather1Color, Color leather2Color, Color leather3Color, Color metal1Color, Color metal2Color, Color metal3Color)
    {
        this.skinColor = skinColor;
        this.eyesColor = eyesColor;
        this.scleraColor = scleraColor;
        this.hairColor = hairColor;
        this.lipsColor = lipsColor;
        this.scarsColor = scarsColor;

        this.cloth1Color = cloth1Color;
        this.cloth2Color = cloth2Color;
        this.cloth3Color = cloth3Color;

        this.leather1Color = leather1Color;
        this.leather2Color = leather2Color;
        this.leather3Color = leather3Color;

        this.metal1Color = metal1Color;
        this.metal2Color = metal2Color;
        this.metal3Color = metal3Color;

        UpdateColor();
    }

    /// <summary>
    /// Only stores the flag; visibility follows on the next Update, and the hair color slot changes
    /// only on the next UpdateColor.
    /// </summary>
    public void SetHasHair(bool hasHair)
    {
        this.hasHair = hasHair;
    }

    public void SetHasBeard(bool hasBeard)
    {
        this.hasBeard = hasBeard;
    }

    /// <summary>
    /// Requires both models to be known, either assigned or found by Start, since they are used
    /// without a null check. Passing the current sex does nothing.
    /// </summary>
    public void SetSexe(Sexe sexe)
    {
        if(this.sexe != sexe)
        {
            this.sexe = sexe;
            // The sex field is updated before the reload so that ManageAssetAttachment attaches to
            // the new sex's defaults and fields.
            maleModel.SetActive(this.sexe == Sexe.MALE);
            femaleModel.SetActive(this.sexe == Sexe.FEMALE);
            updateStuffWhenSexeChange();
        }
    }

    /// <summary>
    /// Hair and cape use the shared two-sex visibility rule in ManageVisibility.
    /// </summary>
    public void EnableHair(bool boolValue)
    {
        ManageVisibility(boolValue, maleDefaultHair, femaleDefaultHair, maleCurrentHair, femaleCurrentHair);
    }
    public void EnableCape(bool boolValue)
    {
        ManageVisibility(boolValue, maleDefaultCape, femaleDefaultCape, maleCurrentCape, femaleCurrentCape);
    }

    /// <summary>
    /// The beard exists only for the male model. For a female character, both the default beard and
    /// any replacement are hidden whatever boolValue says.
    /// </summary>
    public void EnableBeard(bool boolValue)
    {
        if (maleDefaultBeard != null)
        {
            if (sexe == Sexe.MALE)
            {
                // Showing the default first and then hiding it when a replacement exists leaves
                // exactly one beard visible: the replacement if present, otherwise the default.
                maleDefaultBeard.SetActive(boolValue);
                if (maleCurrentBeard != null)
                {
                    maleDefaultBeard.SetActive(false);
                    maleCurrentBeard.SetActive(boolValue);
                }
            }
            else
            {
                maleDefaultBeard.SetActive(false);
                if(maleCurrentBeard != null)
                {
                    maleCurrentBeard.SetActive(false);
                }
            }
        }
    }

    private void EnableHelmet(bool boolValue)
    {
        ManageVisibility(boolValue, maleDefaultHelmet, femaleDefaultHelmet, maleCurrentHelmet, femaleCurrentHelmet);
    }

    /// <summary>
    /// Applies the flag to the current sex's part, choosing the replacement over the default.
    /// Example: male, boolValue true, maleCurrent set gives default off and replacement on. The
    /// other sex's objects are not touched.
    /// </summary>
    private void ManageVisibility(bool boolValue, GameObject maleDefault, GameObject femaleDefault, GameObject maleCurrent, GameObject femaleCurrent)
    {
        // Does nothing unless both sexes have a default for the slot, so a slot missing either
        // default is never toggled here.
        if (maleDefault != null && femaleDefault != null)
        {
            if (sexe == Sexe.MALE)
            {
                // Activating then deactivating within one call has no visible intermediate state,
                // since nothing renders between the two calls.
                maleDefault.SetActive(boolValue);
                if (maleCurrent != null)
                {
                    maleDefault.SetActive(false);
                    maleCurrent.SetActive(boolValue);
                }
            }
            else
            {
                femaleDefault.SetActive(boolValue);
                if(femaleCurrent != null)
                {
                    femaleDefault.SetActive(false);
                    femaleCurrent.SetActive(boolValue);
                }
            }
        }
    }

    /// <summary>
    /// Each Set method hands the path to the loader; the slot changes only when the loader invokes
    /// the callback, using the sex current at that moment.
    /// </summary>
    public void SetHair(string hairToLoad)
    {
        PolytopeAssetLoader.GetInstance().loadAssetAsync(hairToLoad, prefab =>
        {
            ManageAssetAttachment(prefab, hairToLoad, ref hairAssetPath, femaleDefaultHair, maleDefaultHair, ref femaleCurrentHair, ref maleCurrentHair);
        });
    }

    public void SetHead(string headToLoad)
    {
        PolytopeAssetLoader.GetInstance().loadAssetAsync(headToLoad, prefab =>
        {
            ManageAssetAttachment(prefab, headToLoad, ref headAssetPath, femaleDefaultHead, maleDefaultHead, ref femaleCurrentHead, ref maleCurrentHead);
        });
    }
    /// <summary>
    /// Passing null as the female default means that for a female character the loaded beard is
    /// instantiated and discarded without attaching, and a null prefab re-shows nothing.
    /// </summary>
    public void SetBeard(string beardToLoad)
    {
        PolytopeAssetLoader.GetInstance().loadAssetAsync(beardToLoad, prefab =>
        {
            ManageAssetAttachment(prefab, beardToLoad, ref beardAssetPath, null, maleDefaultBeard, ref femaleCurrentBeard, ref maleCurrentBeard);
        });
    }

    public void SetBody (string bodyToLoad)
    {
        PolytopeAssetLoader.GetInstance().loadAssetAsync(bodyToLoad, prefab =>
        {
            ManageAssetAttachment(prefab, bodyToLoad, ref bodyAssetPath, femaleDefaultBody, maleDefaultBody, ref femaleCurrentBody, ref maleCurrentBody);
        });
    }

    public void SetGauntlets (string toLoad)
    {
        PolytopeAssetLoader.GetInstance().loadAssetAsync(toLoad, prefab =>
        {
            ManageAssetAttachment(prefab, toLoad, ref gauntletsAssetPath, femaleDefaultGauntlets, maleDefaultGauntlets, ref femaleCurrentGauntlets, ref maleCurrentGauntlets);
        });
    }

    public void SetLegs (string toLoad)
    {
        PolytopeAssetLoader.GetInstance().loadAssetAsync(toLoad, prefab =>
        {
            ManageAssetAttachment(prefab, toLoad, ref legsAssetPath, femaleDefaultLegs, maleDefaultLegs, ref femaleCurrentLegs, ref maleCurrentLegs);
        });
    }

    public void SetBoots (string toLoad)
    {
        PolytopeAssetLoader.GetInstance().loadAssetAsync(toLoad, prefab =>
        {
            ManageAssetAttachment(prefab, toLoad, ref bootsAssetPath, femaleDefaultBoots, maleDefaultBoots, ref femaleCurrentBoots, ref maleCurrentBoots);
        });
    }

    public void SetHelmet (string toLoad)
    {
        PolytopeAssetLoader.GetInstance().loadAssetAsync(toLoad, prefab =>
        {
            ManageAssetAttachment(prefab, toLoad, ref helmetAssetPath, femaleDefaultHelmet, maleDefaultHelmet, ref femaleCurrentHelmet, ref maleCurrentHelmet);
        });
    }

    public void SetCape(string toLoad)
    {
        PolytopeAssetLoader.GetInstance().loadAssetAsync(toLoad, prefab =>
        {
            ManageAssetAttachment(prefab, toLoad, ref capeAssetPath, femaleDefaultCape, maleDefaultCape, ref femaleCurrentCape, ref maleCurrentCape);
        });
    }

    /// <summary>
    /// Replaces the current sex's part for one slot. It records the path, destroys the previous
    /// replacement, and either rigs the new prefab's skinned mesh onto the default's skeleton or,
    /// for a null prefab, re-shows the default. The ref parameters let it update the caller's
    /// fields.
    /// </summary>
    private void ManageAssetAttachment(GameObject prefab, string assetPath, ref string asset, GameObject femaleDefault, GameObject maleDefault, ref GameObject femaleCurrent, ref GameObject maleCurrent)
    {
        // Despite its name, this is the default part for whichever slot is being replaced, chosen
        // by the current sex.
        GameObject defaultBeard = ((sexe == Sexe.FEMALE) ? femaleDefault : maleDefault);
        asset = assetPath;
        // Only the current sex's previous replacement is destroyed; the other sex's field is left
        // as is.
        if (sexe == Sexe.FEMALE && femaleCurrent != null)
        {
            Destroy(femaleCurrent);
            femaleCurrent = null;
        }
        else if (sexe == Sexe.MALE && maleCurrent != null)
        {
            Destroy(maleCurrent);
            maleCurrent = null;
        }

        if (prefab != null)
        {
            // Instantiation happens even when this sex has no default for the slot; the copy is
            // then destroyed below without being attached.
            GameObject replacementStuff = Instantiate(prefab);
            if (defaultBeard != null)
            {
                SkinnedMeshRenderer currentReference = defaultBeard.GetComponent<SkinnedMeshRenderer>();
                // Takes the first SkinnedMeshRenderer found on the instantiated root or its
                // children; a prefab without one makes the following lines throw.
                SkinnedMeshRenderer skinnedReplacement = replacementStuff.GetComponentInChildren<SkinnedMeshRenderer>();
                skinnedReplacement.transform.parent = currentReference.transform.parent;
                skinnedReplacement.transform.localPosition = currentReference.transform.localPosition;
                skinnedReplacement.transform.localRotation = currentReference.transform.localRotation;
                skinnedReplacement.transform.localScale = currentReference.transform.localScale;
                // Reusing the default's bone array and root bone makes the new mesh deform with
                // the existing skeleton. This relies on the replacement mesh being skinned to the
                // same bone order as the default.
                skinnedReplacement.bones = currentReference.bones;
                skinnedReplacement.rootBone = currentReference.rootBone;
                skinnedReplacement.enabled = true;
                defaultBeard.SetActive(false);
                if (sexe == Sexe.FEMALE)
                {
                    femaleCurrent = skinnedReplacement.gameObject;
                }
                else
                {
                    maleCurrent = skinnedReplacement.gameObject;
                }


                // Only colors are applied; materialToApply is not assigned to the new part here.
                ApplyColor(skinnedReplacement.gameObject);
            }
            // Destroying the instantiated root discards the rest of the prefab copy; the
            // renderer's object has been reparented under the default's parent. Unity runs Destroy
            // at the end of the frame.
            Destroy(replacementStuff);

        }
        else if (defaultBeard != null)
        {
            // A null prefab means "no replacement": the default part, if this sex has one, comes
            // back.
            defaultBeard.SetActive(true);
        }
    }

    /// <summary>
    /// Equips a class's default gear, translating each name to the current sex first. Hair, head
    /// and beard are not touched.
    /// </summary>
    public void updateStuff(ClassDefaultStuff stuff)
    {
        SetBody(GetEquivalentNameFor(sexe, stuff.Body));
        // An empty or null helmet or cape name clears the flag, which hides that slot in Update
        // while the load request still goes out.
        hasHelmet = stuff.Helmet != null && stuff.Helmet.Length > 0;
        SetHelmet(GetEquivalentNameFor(sexe, stuff.Helmet));
        hasCape = stuff.Cape != null && stuff.Cape.Length > 0;
        SetCape(GetEquivalentNameFor(sexe, stuff.Cape));
        SetGauntlets(GetEquivalentNameFor(sexe, stuff.Gauntlets));
        SetBoots(GetEquivalentNameFor(sexe, stuff.Boots));
        SetLegs(GetEquivalentNameFor(sexe, stuff.Legs));
    }

    /// <summary>
    /// Called after the sex field has changed. It reads the names of the parts worn by the previous
    /// sex and requests the equivalent parts for the new one.
    /// </summary>
    private void updateStuffWhenSexeChange()
    {
        // Récupération des équipements pour les swapper
        string toLoadHelmet = null;
        string toLoadBody = null;
        string toLoadBoots = null;
        string toLoadGauntlets = null;
        string toLoadLegs = null;
        string toLoadCape = null;
        // When switching to male, the female fields hold what was worn. The reload key is the
        // attached object's name, not the stored asset path.
        if (sexe == Sexe.MALE)
        {
            if (femaleCurrentHelmet != null)
            {
                toLoadHelmet = GetEquivalentNameFor(sexe, femaleCurrentHelmet.name);
            }
            if(femaleCurrentBody != null)
            {
                toLoadBody = GetEquivalentNameFor(sexe, femaleCurrentBody.name);
            }
            if(femaleCurrentBoots != null)
            {
                toLoadBoots = GetEquivalentNameFor(sexe, femaleCurrentBoots.name);   
            }
            if(femaleCurrentGauntlets != null)
            {
                toLoadGauntlets = GetEquivalentNameFor(sexe, femaleCurrentGauntlets.name);
            }
            if (femaleCurrentLegs != null)
            {
                toLoadLegs = GetEquivalentNameFor(sexe, femaleCurrentLegs.name);
            }
            if (femaleCurrentCape != null)
            {
                toLoadCape = GetEquivalentNameFor(sexe, femaleCurrentCape.name);
            }
        }
        else
        {
            if (maleCurrentHelmet != null)
            {
                toLoadHelmet = GetEquivalentNameFor(sexe, maleCurrentHelmet.name);
            }
            if (maleCurrentBody != null)
            {
                toLoadBody = GetEquivalentNameFor(sexe, maleCurrentBody.name);
            }
            if (maleCurrentBoots != null)
            {
                toLoadBoots = GetEquivalentNameFor(sexe, maleCurrentBoots.name);
            }
            if (maleCurrentGauntlets != null)
            {
                toLoadGauntlets = GetEquivalentNameFor(sexe, maleCurrentGauntlets.name);
            }
            if (maleCurrentLegs != null)
            {
                toLoadLegs = GetEquivalentNameFor(sexe, maleCurrentLegs.name);
            }
            if (maleCurrentCape != null)
            {
                toLoadCape = GetEquivalentNameFor(sexe, maleCurrentCape.name);
            }
        }
        // Slots with nothing worn pass null, so the new sex's replacement is not attached for
        // them. If the loader calls back with a null prefab, the default is shown again.
        SetHelmet(toLoadHelmet);
        SetBody(toLoadBody);
        SetBoots(toLoadBoots);
        SetGauntlets(toLoadGauntlets);
        SetLegs(toLoadLegs);
        SetCape(toLoadCape);
    }

    /// <summary>
    /// Return the last path requested for the slot, as set by the callback, or null if none was
    /// ever loaded.
    /// </summary>
    public string getBeardAssetPath()
    {
        return beardAssetPath;
    }

    public string getHeadAssetPath()
    {
        return headAssetPath;
    }
    public string getHairAssetPath()
    {
        return hairAssetPath;
    }

    /// <summary>
    /// Maps a part name to the other model's naming by plain, case-sensitive substring replacement.
    /// Null or empty names are returned unchanged.
    /// </summary>
    private string GetEquivalentNameFor(Sexe sexe, string name)
    {
        string ret = name;
        if (ret != null && ret.Length > 0)
        {
            if (sexe == Sexe.MALE)
            {
                // For example, "FemaleBoots" becomes "MaleBoots"; every "Female" in the name is
                // replaced.
                ret = ret.Replace("Female", "Male");
            }
            else
            {
                // For example, "MaleBoots" becomes "FemaleBoots". "FemaleBoots" stays unchanged,
                // because "Female" contains "male" in lower case, not "Male".
                ret = ret.Replace("Male", "Female");
            }
        }
        return ret;
    }
}

/*
 * Switches between two step panels and, on validation, builds a player record from the chosen
 * class, nation, appearance assets and colors. It sends that record as JSON to the players
 * endpoint of the configured server. The panels are registered in Start, so closeAllSteps hides
 * only what was added there. The post runs as a coroutine, and its callback only logs failures.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class CharacterCreationStepManager : MonoBehaviour
{
    public GameObject step1UI;

    public GameObject step2UI;

    public NationSelectionManager nationManager;

    public ClassSelectionManager classManager;

    public PolytopeAppearance appearance;

    /// <summary>
    /// Filled in Start. Before Start runs, closeAllSteps has nothing to hide.
    /// </summary>
    private List<GameObject> allStepUIs = new List<GameObject>();

    // Start is called before the first frame update
    void Start()
    {
        allStepUIs.Add(step1UI);
        allStepUIs.Add(step2UI);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void closeAllSteps()
    {
        foreach (GameObject step in allStepUIs)
        {
            step.SetActive(false);
        }
    }

    public void setStep1()
    {
        closeAllSteps();
        step1UI.SetActive(true);
    }

    public void setStep2()
    {
        closeAllSteps();
        step2UI.SetActive(true);
    }

    public void validateCharacterCreation()
    {
        Debug.Log("Validate character creation.");
        ModelPlayerAPIPOST toCreate = new ModelPlayerAPIPOST();
        toCreate.idhero = classManager.getCurrentSelection();
        toCreate.idland = nationManager.getCurrentSelection();
        PolytopeAssetLoader appearanceLoader = PolytopeAssetLoader.GetInstance();
        // Asset paths are turned back into the loader's records to get their numeric ids.
        APIStuffAppearanceLoadModel beard = appearanceLoader.getAppearanceFromName(appearance.getBeardAssetPath());
        APIStuffAppearanceLoadModel head = appearanceLoader.getAppearanceFromName(appearance.getHeadAssetPath());
        APIStuffAppearanceLoadModel hair = appearanceLoader.getAppearanceFromName(appearance.getHairAssetPath());

        // A path with no matching record is sent as id 0.
        toCreate.beardtype = beard != null ? beard.id : 0;
        toCreate.headtype = head != null ? head.id : 0;
        toCreate.hairtype = hair != null ? hair.id : 0;
        toCreate.pseudo = "Player_1";
        // Sex enum value 0 is sent as 0, and any other value as 1.
        toCreate.sexe = (int)appearance.GetSex() == 0 ? 0 : 1;
        // ToHtmlStringRGB gives six hex digits with no '#' and no alpha, for example pure red
        // becomes "FF0000".
        toCreate.haircolorhexa = ColorUtility.ToHtmlStringRGB(appearance.hairColor);
        toCreate.skincolorhexa = ColorUtility.ToHtmlStringRGB(appearance.skinColor);
        toCreate.scleracolorhexa = ColorUtility.ToHtmlStringRGB(appearance.scleraColor);
        toCreate.scarscolorhexa = ColorUtility.ToHtmlStringRGB(appearance.scarsColor);
        toCreate.cloth1colorhexa = ColorUtility.ToHtmlStringRGB(appearance.cloth1Color);
        toCreate.cloth2colorhexa = ColorUtility.ToHtmlStringRGB(appearance.cloth2Color);
        toCreate.cloth3colorhexa = ColorUtility.ToHtmlStringRGB(appearance.cloth3Color);
        toCreate.eyescolorhexa = ColorUtility.ToHtmlStringRGB(appearance.eyesColor);
        toCreate.leather1colorhexa = ColorUtility.ToHtmlStringRGB(appearance.leather1Color);
        toCreate.leather2colorhexa = ColorUtility.ToHtmlStringRGB(appearance.leather2Color);
        toCreate.leather3colorhexa = ColorUtility.ToHtmlStringRGB(appearance.leather3Color);
        toCreate.lipscolorhexa = ColorUtility.ToHtmlStringRGB(appearance.lipsColor);
        toCreate.metal1colorhexa = ColorUtility.ToHtmlStringRGB(appearance.metal1Color);
        toCreate.metal2colorhexa = ColorUtility.ToHtmlStringRGB(appearance.metal2Color);
        toCreate.metal3colorhexa = ColorUtility.ToHtmlStringRGB(appearance.metal3Color);

        // JsonUtility writes the record's serializable fields.
        string apiPostData = JsonUtility.ToJson(toCreate);
        Debug.Log(apiPostData);
        // On success nothing happens here. The step panels are not changed by the response.
        StartCoroutine(API.PostHttp(Configuration.ArenaAPIServerURL + "/players", apiPostData, (UnityWebRequest www) =>
        {
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log("Failed : " + apiPostData);
                Debug.Log("An error occured while posting the character " + www.error);
            }
        }));
    }
}

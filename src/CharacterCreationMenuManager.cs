/*
 * Drives the character creation form by filling the hair, head and beard select fields from the
 * asset loader's lists for the chosen sex, then pushing the chosen assets and toggles into the
 * managed appearance. Start resolves the component references and makes a first pass before the
 * loader may exist. Update repeats that pass once, when the loader's instance appears. Every
 * refresh runs onSelectedSexChanged, then updateSelectFieldValues, then fillValues for each list,
 * then updateAppearance. Each select field index is used directly as an index into the same loader
 * list its labels came from, so the two must stay in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterCreationMenuManager : MonoBehaviour
{
    public GameObject SexSelectField;

    public GameObject HasHairCheckbox;

    public GameObject HairSelectField;

    public GameObject HeadSelectField;

    public GameObject HasBeardCheckbox;

    public GameObject BeardSelectField;

    private SelectFieldManager sexSelectFieldManager;

    private Toggle hasHairToggle;

    private SelectFieldManager hairSelectFieldManager;

    private SelectFieldManager headSelectFieldManager;

    private Toggle hasBeardToggle;

    private SelectFieldManager beardSelectFieldManager;

    /// <summary>
    /// Set the first frame the loader instance is found, so the delayed refresh in Update happens
    /// once only.
    /// </summary>
    private bool initDone;

    public PolytopeAppearance appearance;

    // Start is called before the first frame update
    void Start()
    {
        sexSelectFieldManager = SexSelectField.GetComponent<SelectFieldManager>();
        hasHairToggle = HasHairCheckbox.GetComponent<Toggle>();
        hairSelectFieldManager = HairSelectField.GetComponent<SelectFieldManager>();
        headSelectFieldManager = HeadSelectField.GetComponent<SelectFieldManager>();
        hasBeardToggle = HasBeardCheckbox.GetComponent<Toggle>();
        beardSelectFieldManager = BeardSelectField.GetComponent<SelectFieldManager>();

        // Index 0 is the entry the rest of this class treats as male.
        sexSelectFieldManager.selectValueByIndex(0, true);
        onSelectedSexChanged();
    }

    // Update is called once per frame
    void Update()
    {
        if (!initDone && PolytopeAssetLoader.GetInstance() != null)
        {
            initDone = true;
            onSelectedSexChanged();
        }
        // Runs every frame and wins over the SetActive calls in onSelectedSexChanged: the beard
        // field shows only for index 0 with the beard toggle on.
        HairSelectField.SetActive(hasHairToggle.isOn);
        BeardSelectField.SetActive(sexSelectFieldManager.getSelectedIndex() == 0 && hasBeardToggle.isOn);
    }

    /// <summary>
    /// Index 0 shows the beard controls and index 1 hides them. Any other index leaves them as they
    /// were but still refreshes the lists.
    /// </summary>
    public void onSelectedSexChanged()
    {
        // check if beard is valid
        if (sexSelectFieldManager.getSelectedIndex() == 0)
        {
            // valid per male
            HasBeardCheckbox.SetActive(true);
            BeardSelectField.SetActive(true);
        } else if (sexSelectFieldManager.getSelectedIndex() == 1)
        {
            // invalid for female
            HasBeardCheckbox.SetActive(false);
            BeardSelectField.SetActive(false);
        }

        updateSelectFieldValues();
    }

    void updateSelectFieldValues()
    {
        PolytopeAssetLoader loader = PolytopeAssetLoader.GetInstance();
        if (loader != null)
        {
            // Any index other than 0 is taken as female.
            PolytopeAppearance.Sexe currentSexSelected = PolytopeAppearance.Sexe.MALE;
            if (sexSelectFieldManager.getSelectedIndex() == 0)
            {
                currentSexSelected = PolytopeAppearance.Sexe.MALE;
            } else
            {
                currentSexSelected = PolytopeAppearance.Sexe.FEMALE;
            }
            fillValues(hairSelectFieldManager, "Cheveux", loader.getAssetListFor(currentSexSelected, PolytopeAppearance.Part.HAIR));
            fillValues(headSelectFieldManager, "Tête", loader.getAssetListFor(currentSexSelected, PolytopeAppearance.Part.HEAD));
            // The beard list is refilled only for male, so for female the beard field keeps its
            // earlier entries.
            if (currentSexSelected == PolytopeAppearance.Sexe.MALE)
            {
                fillValues(beardSelectFieldManager, "Barbe", loader.getAssetListFor(currentSexSelected, PolytopeAppearance.Part.BEARD));
            }
        }

        updateAppearance();
    }

    /// <summary>
    /// Labels only count the entries and do not name the assets. A three-item list under "Cheveux"
    /// gives "Cheveux 1 / 3", "Cheveux 2 / 3" and "Cheveux 3 / 3". The first entry is selected only
    /// when at least one label was added.
    /// </summary>
    void fillValues(SelectFieldManager selectField, string partDisplayName, List<string> values)
    {
        selectField.Values.Clear();

        int index = 1;
        bool fillable = false;
        foreach (string part in values)
        {
            selectField.Values.Add(partDisplayName + " " + index.ToString() + " / " + values.Count.ToString());
            index += 1;
            fillable = true;
        }
        if (fillable)
        {
            selectField.selectValueByIndex(0, true);
        }
    }

    /// <summary>
    /// Maps each select field index back into the loader list for the current sex. A negative index
    /// skips that part.
    /// </summary>
    public void updateAppearance()
    {
        if (appearance != null)
        {
            PolytopeAssetLoader loader = PolytopeAssetLoader.GetInstance();
            PolytopeAppearance.Sexe selectedSex = (sexSelectFieldManager.getSelectedIndex() == 0) ? PolytopeAppearance.Sexe.MALE : PolytopeAppearance.Sexe.FEMALE;
            // Female never gets a beard, even with the toggle on.
            bool hasBeard = (selectedSex == PolytopeAppearance.Sexe.MALE) && hasBeardToggle.isOn;

            appearance.SetSexe(selectedSex);
            appearance.SetHasHair(hasHairToggle.isOn);

            
            int selected = hairSelectFieldManager.getSelectedIndex();
            if (selected >= 0)
            {
                // The hair asset is set whatever the has-hair toggle says. The toggle is passed
                // separately just above.
                appearance.SetHair(loader.getAssetListFor(selectedSex, PolytopeAppearance.Part.HAIR)[selected]);
            }

            appearance.SetHasBeard(hasBeard);
            if(hasBeard)
            {
                selected = beardSelectFieldManager.getSelectedIndex();
                if (selected >= 0)
                {
                    appearance.SetBeard(loader.getAssetListFor(selectedSex, PolytopeAppearance.Part.BEARD)[selected]);
                }
            }

            selected = headSelectFieldManager.getSelectedIndex();
            if (selected >= 0)
            {
                appearance.SetHead(loader.getAssetListFor(selectedSex, PolytopeAppearance.Part.HEAD)[selected]);
            }

            // Runs last, after sex, hair, beard and head are set.
            appearance.UpdateColor();
        }
    }

    /// <summary>
    /// Swaps the target appearance and applies the current selections to it at once.
    /// </summary>
    void setAppearanceToManage(PolytopeAppearance appearance)
    {
        this.appearance = appearance;
        updateAppearance();
    }
}

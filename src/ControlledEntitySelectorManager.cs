/*
 * Builds one toggle slot per controlled hero and keeps the toggles acting as a single-choice
 * group; the chosen position is exposed as CurrentSelectedSlotIndex. updateHeroesControlledList
 * rebuilds the slots only when the hero count changes, then pushes each entity's class id into the
 * matching slot. getSelectedHeroes reads the slots back into a set of hero ids. Update refreshes
 * the displayed player name from the session every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControlledEntitySelectorManager : MonoBehaviour
{
    private string playerName;
    public Text playerNameText;
    public GameObject HeroSlotContainer;
    public GameObject HeroChoiceSlotPrefab;

    private int currentSlotSelectionIndex = 0;

    private List<HeroSlotChoiceManager> heroesSlots = new List<HeroSlotChoiceManager>();

    private List<Toggle> heroesToggles = new List<Toggle>();

    private HashSet<int> heroesIds = new HashSet<int>();

    /// <summary>
    /// The same set instance is cleared and refilled on each call, so a set returned earlier
    /// changes too. Ids of zero or below count as no hero, and a hero picked in two slots appears
    /// once.
    /// </summary>
    public HashSet<int> getSelectedHeroes()
    {
        heroesIds.Clear();
        foreach (HeroSlotChoiceManager heroSlotChoiceManager in heroesSlots)
        {
            int heroId = heroSlotChoiceManager.getSelectedHeroId();
            if (heroId > 0)
            {
                heroesIds.Add(heroId);
            }
        }

        return heroesIds;
    }

    public int CurrentSelectedSlotIndex { 
        get { return currentSlotSelectionIndex; } 
    }

    public void updateHeroesControlledList(List<ModelEntity> controlledEntities)
    {
        // Compares against the live child count; e.g. two children but three entities drops all
        // slots before three are rebuilt.
        if (controlledEntities.Count != HeroSlotContainer.transform.childCount)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (Transform child in HeroSlotContainer.transform)
            {
                list.Add(child.gameObject);
            }
            // Unparenting before Destroy matters because Destroy takes effect only at the end of
            // the frame; without it, childCount would still be non-zero below and no new slots
            // would be created.
            list.ForEach(x => { x.transform.parent = null; Destroy(x); });
            heroesSlots.Clear();
            heroesToggles.Clear();
            // The first toggle is turned on below without its listener, so the index follows it here.
            currentSlotSelectionIndex = 0;
        }

        if (HeroSlotContainer.transform.childCount == 0)
        {
            for (int i = 0; i < controlledEntities.Count; i++)
            {
                var entity = controlledEntities[i];
                GameObject heroObject = Instantiate(HeroChoiceSlotPrefab, HeroSlotContainer.transform);
                HeroSlotChoiceManager heroSlotChoiceManager = heroObject.GetComponent<HeroSlotChoiceManager>();
                heroesSlots.Add(heroSlotChoiceManager);

                Toggle heroToggle = heroObject.GetComponent<Toggle>();
                heroToggle.interactable = true;
                heroToggle.isOn = i == 0;
                // Turning one toggle on switches every other toggle off and records its position.
                // That position matches the entity order because toggles are added in that order,
                // so clicking the third of three sets the index to 2.
                heroToggle.onValueChanged.AddListener(x =>
                {
                    if (x)
                    {
                        int toggleIndex = 0;
                        foreach (var toggle in heroesToggles)
                        {
                            if (toggle != heroToggle)
                            {
                                // Each of these switches re-enters this listener with false, where
                                // the check finds the newly chosen toggle still on and does
                                // nothing.
                                toggle.isOn = false;
                            }
                            else
                            {
                                currentSlotSelectionIndex = toggleIndex;
                            }
                            toggleIndex++;
                        }
                    }
                    else
                    {
                        //checks if no toggle is on, and changes it if not the case

                        if (heroesToggles.Count == 1)
                        {
                            heroesToggles[0].isOn = true;
                        }
                        else if (heroesToggles.Count > 1)
                        {
                            bool atLeastOneIsOn = false;
                            foreach (var toggle in heroesToggles)
                            {
                                if (toggle.isOn)
                                {
                                    atLeastOneIsOn = true;
                                    break;
                                }
                            }
                            // A toggle turned off while no other is on turns itself back on, so
                            // the group can never be left empty.
                            if (!atLeastOneIsOn)
                            {
                                heroToggle.isOn = true;
                            }
                        }
                    }
                });

                heroesToggles.Add(heroToggle);
            }
        }
        for (int i = 0; i < controlledEntities.Count; i++)
        {
            heroesSlots[i].updateSelectedHero(controlledEntities[i].getClassId());
        }
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        playerName = SessionInfoModel.getInstance().getPseudo();
        playerNameText.text = playerName;
    }
}

/*
 * Shows one player's hero picks during hero selection. updateHeroesSlotsIfConcerned ignores models
 * for other players, builds one slot per hero on first use, then copies the model's hero ids into
 * the slots. For the local player the slot toggles behave like a radio group whose checked
 * position is CurrentSelectedSlotIndex, while other players' toggles are locked off. Update
 * rewrites the name label with the connection and ready state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class HeroSelectionManager : MonoBehaviour
{

    public string playerName;
    public bool playerConnected;
    public int teamId;
    public bool choiceLocked;

    public Text playerNameText;

    private List<HeroSlotChoiceManager> heroesSlots = new List<HeroSlotChoiceManager>();
    private List<Toggle> heroesToggles = new List<Toggle>();

    /// <summary>
    /// Reused by getSelectedHeroes, so the set it returns is this same instance and is cleared on
    /// the next call.
    /// </summary>
    private HashSet<int> heroesIds = new HashSet<int>(); 

    public GameObject HeroSlotContainer;

    public GameObject HeroChoiceSlotPrefab;

    private int currentSlotSelectionIndex = 0;



    public HashSet<int> getSelectedHeroes()
    {

        heroesIds.Clear();

        foreach (HeroSlotChoiceManager hscm in heroesSlots)
        {
            int heroId = hscm.getSelectedHeroId();
            // Ids of zero or below are left out, including the -1000 value an unset slot reports.
            if(heroId > 0)
            {
                heroesIds.Add(heroId);
            }
        }
        return heroesIds;
    }

    public int CurrentSelectedSlotIndex
    {
        get { return currentSlotSelectionIndex; }
    }

    public void updateHeroesSlot(string pseudo, int controlledEntityIndex, int heroId)
    {
        if (pseudo.Equals(playerName))
        {
            // Indexes past the built slots are ignored, so updates that arrive before the slots
            // exist are dropped.
            if(controlledEntityIndex < heroesSlots.Count)
            {
                heroesSlots[controlledEntityIndex].updateSelectedHero(heroId);
            }
        }
    }

    public void updateHeroesSlotsIfConcerned(HeroesChoiceModel model)
    {
        if (model.playerPseudo.Equals(playerName))
        {
            choiceLocked = model.choiceLocked;

            // Slots are created only while the container is empty, so the slot count comes from
            // the first model received for this player.
            if(HeroSlotContainer.transform.childCount == 0)
            {
                for (int i = 0; i < model.heroesIds.Count; i++)
                {
                    GameObject heroSlotInstance = Instantiate(HeroChoiceSlotPrefab, HeroSlotContainer.transform);

                    HeroSlotChoiceManager heroSlot = heroSlotInstance.GetComponent<HeroSlotChoiceManager>();
                    heroesSlots.Add(heroSlot);

                    Toggle toggle = heroSlotInstance.GetComponent<Toggle>();

                    /* If it is me */
                    if (playerName.Equals(SessionInfoModel.getInstance().getPseudo()))
                    {
                        toggle.interactable = true;

                        // Set before the listener is attached, so the first slot starts checked
                        // without firing it, which matches the initial index of 0.
                        toggle.isOn = (i == 0) ? true : false;
                        toggle.onValueChanged.AddListener((bool x) =>
                        {
                            if (x)
                            {
                                // Only the local player's toggles are in heroesToggles, all of
                                // them in creation order, so this count equals the slot index.
                                int position = 0;
                                foreach (Toggle other in heroesToggles)
                                {
                                    if (other != toggle)
                                    {
                                        // Unchecking the others fires their listeners with false;
                                        // they find this toggle still on and leave the group as it
                                        // is.
                                        other.isOn = false;
                                    }
                                    else
                                    {
                                        currentSlotSelectionIndex = position;
                                    }
                                    position++;
                                }
                            }
                            else
                            {
                                // A toggle that is switched off is checked again if it is the only
                                // one, or if no other toggle remains on, so one toggle always
                                // stays checked.
                                if (heroesToggles.Count == 1)
                                {
                                    heroesToggles[0].isOn = true;
                                }
                                else if (heroesToggles.Count > 1)
                                {
                                    bool state = false;

                                    foreach (Toggle other in heroesToggles)
                                    {
                                        if (other.isOn)
                                        {
                                            state = true;
                                            break;
                                        }
                                    }

                                    if (!state)
                                    {
                                        toggle.isOn = true;
                                    }
                                }
                            }
                        });

                        heroesToggles.Add(toggle);
                    }
                    /* If it is not */
                    else
                    {
                        toggle.interactable = false;
                        toggle.isOn = false;
                    }
                }
            }

            // Runs for every matching model, not only when the slots are created, and gives each
            // id to the slot at the same position.
            for(int i = 0; i < model.heroesIds.Count; i++)
            {
                heroesSlots[i].updateSelectedHero(model.heroesIds[i]);
            }
        }
    }

    public bool isInteractable()
    {
        // Uses the same session-pseudo comparison that made this player's toggles interactable.
        return (playerName.Equals(SessionInfoModel.getInstance().getPseudo()));
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // For example, a connected player P1 who has locked in reads "P1 (Connecté, Prêt)".
        playerNameText.text = playerName + " (" + ((playerConnected) ? "Connecté" : "Déconnecté") + ((choiceLocked) ? ", Prêt" : "") + ")";
    }
}

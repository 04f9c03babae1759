/*
 * Drives the dungeon picker. Start fetches the dungeon list over HTTP and creates one entry row
 * per dungeon, each given a copy of its model and a link back here. A row turning on calls
 * onDungeonSelectedChanged, which fills the title and description and syncs every row's toggle to
 * the chosen dungeon id. The play or team-size buttons then subscribe to matchmaking with that
 * dungeon. Update sets whether the play button is enabled from the event manager every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DungeonWindowManager : MonoBehaviour
{
    public GameObject DungeonListContainer;
    public GameObject DungeonEntryPrefab;
    public Text DungeonNameText;
    public Text DungeonDescriptionText;
    public LoginEventManager gameEventManager;
    public GameObject teamSizeSelectionGameObject;

    private DungeonModel selectedDungeonModel;
    public Button playButton;
    public Button button2Players;
    public Button button3Players;
    public Button button4Players;

    private void Start()
    {
        DungeonNameText.text = "Sélectionnez un donjon ...";
        DungeonDescriptionText.text = "";

        StartCoroutine(API.GetHttp(Configuration.ArenaAPIServerURL + "/dungeons", (www) =>
        {
            // When the request fails, no rows are created and the title shows an error message
            // instead.
            if (www.Request.result == UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                List<DungeonModel> heroesModelsInTheList = API.getJsonArray<DungeonModel>(www.Content);
                foreach (DungeonModel model in heroesModelsInTheList)
                {
                    GameObject entryPrefabGO = Instantiate(DungeonEntryPrefab);
                    // Passing false keeps the prefab's local layout values instead of preserving
                    // its world position under the new parent.
                    entryPrefabGO.transform.SetParent(DungeonListContainer.transform, false);
                    entryPrefabGO.transform.localScale = Vector3.one;
                    DungeonEntryManager entryBehavior = entryPrefabGO.GetComponent<DungeonEntryManager>();
                    entryBehavior.model = new DungeonModel(model);
                    entryBehavior.dungeonWindowManager = this;
                }
            }
            else
            {
                DungeonNameText.text = "Une erreur est survenue durant le chargement de la liste des donjons ...";
            }
        }));
    }

    public void onPlayDungeonClicked()
    {
        //Launch dungeon

        if (selectedDungeonModel != null)
        {
            // The play button always subscribes a single player.
            subscribeToMatchmaking(1);
        }

    }

    public void subscribeToMatchmaking(int nbPlayer)
    {
        Debug.Log("Play dungeon button clicked ...");

        if (selectedDungeonModel != null)
        {
            gameEventManager.onSubscribeToDungeon(selectedDungeonModel.id, nbPlayer);
        }
    }


    public void onDungeonSelectedChanged(DungeonModel model)
    {
        if (model != null)
        {
            Debug.Log("Dungeon " + model.Name + " selected ...");
            DungeonNameText.text = model.Name + " (Niveau conseillé : " + model.lvl + ")";
            DungeonDescriptionText.text = model.Description;
            updateSelectedDungeon(model);
        }
    }

    private void updateSelectedDungeon(DungeonModel selectedDungeon)
    {
        // Cleared first so that when no row matches the id, no dungeon stays selected. Rows are
        // matched by id, so the stored model is the row's own copy rather than the argument.
        selectedDungeonModel = null;

        foreach (Transform tr in DungeonListContainer.transform)
        {
            GameObject childGO = tr.gameObject;
            DungeonEntryManager heroEntryManager = childGO.GetComponent<DungeonEntryManager>();
            Toggle toggle = childGO.GetComponent<Toggle>();
            if (heroEntryManager.model != null && heroEntryManager.model.id == selectedDungeon.id)
            {
                toggle.isOn = true;
                selectedDungeonModel = heroEntryManager.model;
            }
            else
            {
                toggle.isOn = false;
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        // Whether the button is enabled ignores whether a dungeon is selected; without one, a
        // click does nothing.
        playButton.interactable = gameEventManager.canSubscribeToMatchmaking();
    }


}

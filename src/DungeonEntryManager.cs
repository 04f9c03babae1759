/*
 * Shows one dungeon row as name and level each frame, blank when there is no model. It reports its
 * model to the window only when its toggle turns on and ignores toggle-off events.
 */
using UnityEngine;
using UnityEngine.UI;

public class DungeonEntryManager : MonoBehaviour
{
    public DungeonModel model;
    public DungeonWindowManager dungeonWindowManager;
    public Text dungeonNameText;


    // Update is called once per frame
    void Update()
    {
        if (model != null)
        {
            dungeonNameText.text = model.Name + " (" + model.lvl + ")";
        } else
        {
            dungeonNameText.text = "";
        }
    }

    public void onEntrySelected(Toggle toggle)
    {
        if (toggle.isOn)
        {
            dungeonWindowManager.onDungeonSelectedChanged(model);
        }
    }
}

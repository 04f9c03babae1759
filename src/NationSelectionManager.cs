/*
 * Keeps a display card and a set of scene environments in step with the chosen nation. nationsMeta
 * and nationsEnvironments are parallel arrays matched by position, so entry i pairs with
 * environment i. Selecting copies the match's id, name, colors and badge into the display card and
 * shows only its environment. An unknown id or arrays of different lengths change nothing. The
 * current selection is read from the display card's id, so before any selection it returns
 * whatever id that card was set up with.
 */
using UnityEngine;
using UnityEngine.UI;

public class NationSelectionManager : MonoBehaviour
{
    public NationEntryMeta currentNationSelectionObj;

    public NationEntryMeta[] nationsMeta;

    public GameObject[] nationsEnvironments;

    public int DefaultNationId;


    // Start is called before the first frame update
    void Start()
    {
        // With mismatched lengths the default nation is never applied.
        if (nationsMeta.Length != nationsEnvironments.Length)
        {
            Debug.LogError("Not same quantity of nations and nation's environments !");
            return;
        }

        selectNation(DefaultNationId);
    }

    public int getCurrentSelection()
    {
        return currentNationSelectionObj.nationId;
    }

    public void selectNation(int id)
    {
        if (nationsMeta.Length == nationsEnvironments.Length)
        {
            for (int index = 0; index < nationsMeta.Length; index++)
            {
                if (nationsMeta[index].nationId == id)
                {
                    NationEntryMeta meta = nationsMeta[index];
                    // Stops the card's own Start from replacing the copied values if it has not
                    // run yet.
                    currentNationSelectionObj.cancelInit = true;
                    currentNationSelectionObj.nationId = meta.nationId;
                    currentNationSelectionObj.textObj.text = meta.NationName;
                    currentNationSelectionObj.textObj.color = meta.NationTextColor;
                    currentNationSelectionObj.imageObj.sprite = meta.NationBadge;
                    currentNationSelectionObj.imageObj.color = meta.NationBadgeColor;
                    foreach (GameObject environment in nationsEnvironments)
                    {
                        environment.SetActive(false);
                    }
                    // For example, a match at nationsMeta[2] shows nationsEnvironments[2] only.
                    nationsEnvironments[index].SetActive(true);
                    // Only the first matching id is used.
                    return;
                }
            }
        }
        
    }
}

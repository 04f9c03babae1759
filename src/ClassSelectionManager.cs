/*
 * Holds per-class starting equipment and keeps exactly the chosen class entry highlighted.
 * Selecting a class applies that entry's equipment to the optional appearance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One asset reference string per equipment slot, passed as a whole to appearance.updateStuff.
/// </summary>
[System.Serializable]
public class ClassDefaultStuff
{
    public string Helmet;
    public string Body;
    public string Cape;
    public string Gauntlets;
    public string Legs;
    public string Boots;
}

public class ClassSelectionManager : MonoBehaviour
{
    public ClassEntryMeta[] classesMeta;

    public int DefaultClassId;

    public PolytopeAppearance appearanceToUpdate;

    /// <summary>
    /// Stays 0 until a class is selected.
    /// </summary>
    private int currentSelection;

    // Start is called before the first frame update
    void Start()
    {
       
    }
    public int getCurrentSelection()
    {
        return currentSelection;
    }

    public void selectDefaultClass()
    {
        selectClass(DefaultClassId);
    }

    /// <summary>
    /// Every entry whose id matches is selected and applied, so with duplicate ids the last one's
    /// equipment remains. An unknown id deselects every entry and keeps the previous
    /// currentSelection.
    /// </summary>
    public void selectClass(int id)
    {
        for (int index = 0; index < classesMeta.Length; index++)
        {
            ClassEntryMeta entry = classesMeta[index];
            if (entry.classId == id)
            {
                entry.setSelected(true);
                currentSelection = id;
                if (appearanceToUpdate != null)
                {
                    appearanceToUpdate.updateStuff(entry.stuff);
                }
            } else
            {
                entry.setSelected(false);
            }
        }
    }
    
}

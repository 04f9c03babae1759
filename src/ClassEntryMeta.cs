/*
 * One selectable class entry: a click raises onSelectedEvent with its classId, and setSelected
 * shows the outline only while selected.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ClassEntryMeta : MonoBehaviour
{
    public int classId;

    public bool selected;

    public ClassDefaultStuff stuff;

    public UnityEvent<int> onSelectedEvent;

    public Outline outline;

    public void onClicked()
    {
        onSelectedEvent.Invoke(classId);
    }

    public void setSelected(bool selected)
    {
        this.selected = selected;
        outline.enabled = selected;
    }
}

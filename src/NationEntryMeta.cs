/*
 * One nation card: Start shows its name, colors and badge unless cancelInit is set, and a click
 * raises onSelectedEvent with nationId.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class NationEntryMeta : MonoBehaviour
{
    public string NationName;

    public Sprite NationBadge;

    public Color NationBadgeColor;

    public Color NationTextColor;

    public int nationId;

    public Text textObj;

    public Image imageObj;

    public UnityEvent<int> onSelectedEvent;

    /// <summary>
    /// Lets another script fill the text and image without Start overwriting them later.
    /// </summary>
    public bool cancelInit;

    void Start()
    {
        if (!cancelInit)
        {
            textObj.text = NationName;
            textObj.color = NationTextColor;
            imageObj.sprite = NationBadge;
            imageObj.color = NationBadgeColor;
        }
    }

    public void onClicked()
    {
        onSelectedEvent.Invoke(nationId);
    }
}

/*
 * Cycles through Values shown in a text field, with previous and next buttons that Update enables
 * only when a neighbouring index exists. Every change goes through selectValueByIndex, which fires
 * onValueChanged unless notify is false.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectFieldManager : MonoBehaviour
{
    public List<string> Values;
    public Button previousArrowGO;
    public TextMeshProUGUI text;
    public Button nextArrowGO;

    public UnityEvent<int> onValueChanged;


    void Update()
    {

        previousArrowGO.interactable = hasPreviousValue();
        nextArrowGO.interactable = hasNextValue();
    }

    /// <summary>
    /// -1 means nothing is shown yet: previous stays disabled and next selects index 0.
    /// </summary>
    private int selectedIndex = -1;

    public void selectValueByIndex(int index, bool notify = true)
    {
        // Re-selecting the current index does nothing and fires no event. The index is not
        // range-checked, so it must lie within Values.
        if (selectedIndex != index)
        {
            selectedIndex = index;
            text.text = Values[selectedIndex];

            if (notify)
            {
                onValueChanged.Invoke(selectedIndex);
            }
        }
    }

    public int getSelectedIndex()
    {
        return selectedIndex;
    }

    internal bool hasNextValue()
    {
        return selectedIndex + 1 < Values.Count;
    }

    internal bool hasPreviousValue()
    {
        return selectedIndex - 1 >= 0;
    }

    public void switchToNextValue()
    {
        if (hasNextValue())
        {
            selectValueByIndex(selectedIndex + 1);
        }

    }

    public void switchToPreviousValue()
    {
        if (hasPreviousValue())
        {
            selectValueByIndex(selectedIndex - 1);
        }
    }
}

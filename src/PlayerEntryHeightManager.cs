using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs in edit mode as well, so the editor layout matches play mode.
/// </summary>
[ExecuteInEditMode]
public class PlayerEntryHeightManager : MonoBehaviour
{
    public RectTransform heroChoiceRect;

    RectTransform myRectTransform;
    LayoutElement myLayoutElement;

    Vector2 size;

    // Start is called before the first frame update
    void Start()
    {
        myRectTransform = GetComponent<RectTransform>();
        myLayoutElement = GetComponent<LayoutElement>();
    }

    // Update is called once per frame
    void Update()
    {
        size = myRectTransform.sizeDelta;
        // Adds a fixed 106 units of space to the hero choice height; for example, 200 gives 306.
        size.y = heroChoiceRect.sizeDelta.y + 86 + 20;
        myRectTransform.sizeDelta = size;
        myLayoutElement.preferredHeight = size.y;
    }
}

using UnityEngine;

/// <summary>
/// Copies this element's height onto its parent while keeping the parent's width, so the parent
/// grows with its content.
/// </summary>
public class SizeReporter : MonoBehaviour
{

    RectTransform parentRectTransform;
    RectTransform myRectTransform;
    Vector2 rectSize;

    // Start is called before the first frame update
    void Start()
    {
        myRectTransform = GetComponent<RectTransform>();

        // A parent without a RectTransform leaves this null and Update does nothing.
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if (parentRectTransform != null)
        {
            rectSize.x = parentRectTransform.sizeDelta.x;
            rectSize.y = myRectTransform.rect.height;
            parentRectTransform.sizeDelta = rectSize;
        }
    }
}

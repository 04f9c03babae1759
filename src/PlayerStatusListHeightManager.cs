using UnityEngine;

/// <summary>
/// Fits the panel height to its rows: 40 per row, 5 between rows, 80 fixed, plus 20 when any row
/// exists.
/// </summary>
public class PlayerStatusListHeightManager : MonoBehaviour
{
    public GameObject Content;

    private RectTransform myRect;
    private Vector2 size;

    // Start is called before the first frame update
    void Start()
    {
        myRect = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        size = myRect.sizeDelta;
        // Example: 3 rows give 120 + 10 + 80 + 20 = 230; zero rows give 0 - 5 + 80 = 75.
        size.y = Content.transform.childCount * 40 + (Content.transform.childCount - 1) * 5 + 70 + 10 + (Content.transform.childCount > 0 ? 20 : 0);
        myRect.sizeDelta = size;
    }
}

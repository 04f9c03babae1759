/*
 * Each frame, places the shared character preview over whichever hero panel is visible, and hides
 * it when neither is. The list view gets a smaller scale and a dim spotlight. The details view
 * gets twice that scale and four times the light.
 */
using UnityEngine;

public class CharacterPreviewPlaceholderManager : MonoBehaviour
{
    public CharacterPreviewManager characterPreview;

    private Light characterPreviewSpotlight;

    public GameObject heroList;

    public RectTransform heroListPlaceholder;

    public GameObject heroDetails;

    public RectTransform heroDetailsPlaceholder;

    /// <summary>
    /// 0 means no panel, 1 means the list and 2 means the details. It lets restoreLastPreviewedSlot
    /// get true only on the frame the view changes.
    /// </summary>
    private int lastState;

    // Start is called before the first frame update
    void Start()
    {
        characterPreviewSpotlight = characterPreview.GetComponentInChildren<Light>();
    }

    // Update is called once per frame
    void Update()
    {
        // For example, an orthographic size of 5 gives 10, so the list scale is 10/6 ≈ 1.67 and
        // the details scale is 10/3 ≈ 3.33.
        float orthoSize = Camera.main.orthographicSize * 2.0f;
        // The list is checked first and wins if both panels are active.
        if (heroList.activeInHierarchy)
        {
            
            characterPreview.targetPositionOnScreen = heroListPlaceholder;
            characterPreview.gameObject.SetActive(true);
            characterPreview.gameObject.transform.localScale = Vector3.one * orthoSize / 6.0f;
            characterPreviewSpotlight.intensity = 10;
            characterPreview.restoreLastPreviewedSlot(lastState != 1);
            lastState = 1;

        } else if (heroDetails.activeInHierarchy)
        {
            characterPreview.targetPositionOnScreen = heroDetailsPlaceholder;
            characterPreview.gameObject.SetActive(true);
            characterPreview.gameObject.transform.localScale = Vector3.one * orthoSize / 3.0f;
            characterPreviewSpotlight.intensity = 40;
            characterPreview.restoreLastPreviewedSlot(lastState != 2);
            lastState = 2;
        }
        else
        {
            lastState = 0;
            characterPreview.gameObject.SetActive(false);
        }
    }
}

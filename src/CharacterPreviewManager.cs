/*
 * Shows one rotating 3D instance of the hero whose slot is being previewed, and keeps it at a UI
 * anchor's screen position. Hero slots call setPreviewedSlot, which replaces the instance.
 * Enabling the component clears the current preview but keeps lastPreviewedSlot, so
 * restoreLastPreviewedSlot can rebuild the preview later.
 */
using UnityEngine;

public class CharacterPreviewManager : MonoBehaviour
{

    /// <summary>
    /// Survives resetPreview; only setPreviewedSlot overwrites it, and passing null clears it too.
    /// </summary>
    private HeroSlotModel lastPreviewedSlot;
    private HeroSlotModel previewedSlot;
    private GameObject previewInstance;

    public RectTransform targetPositionOnScreen;
    public Canvas referenceCanvas;

    private Camera cam;

    // Start is called before the first frame update
    void Start()
    {
        cam = Camera.main;
        resetPreview();
    }

    private void resetPreview()
    {
        previewedSlot = null;
        if (previewInstance != null)
        {
            Destroy(previewInstance);
        }
        previewInstance = null;
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnEnable()
    {
        resetPreview();
    }

    public void setPreviewedSlot(HeroSlotModel previewed, bool forceReset = false)
    {
        // Picking the same slot again keeps the existing instance; forceReset destroys it and
        // builds a new one anyway.
        if (previewed != previewedSlot || forceReset)
        {
            this.previewedSlot = previewed;

            /* Save it to be able to restore it later if the window is disactivated */
            lastPreviewedSlot = previewedSlot;


            if (previewedSlot != null)
            {
                if (previewInstance != null)
                {
                    Destroy(previewInstance);
                }
                // Parented to this object, so OnGUI's repositioning carries the model along with
                // it.
                previewInstance = Instantiate(previewed.heroPrefab, transform);
                previewInstance.AddComponent<Rotate360>();
            }
            else
            {
                resetPreview();
            }
        }
    }

    public void restoreLastPreviewedSlot(bool forceReset)
    {
        if(lastPreviewedSlot != null)
        {
            setPreviewedSlot(lastPreviewedSlot, forceReset);
        }
    }

    public HeroSlotModel getPreviewedSlot()
    {
        return previewedSlot;
    }

    void OnGUI()
    {
        Vector3 offset;
        offset = new Vector3(0, 0, 0);
        // Runs on every GUI event and snaps this object to the anchor's world position; the zero
        // offset leaves that position unchanged.
        transform.position = targetPositionOnScreen.position + offset;
    }
}

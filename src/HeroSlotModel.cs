/*
 * Acts as one hero button in the selection grid and holds the hero's id, preview sprite and
 * prefab. On click it asks the preview manager to show the hero and, when an event manager is set,
 * requests that hero. Each frame it flattens its position and scale, and fades its icon when the
 * button is unavailable.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroSlotModel : MonoBehaviour
{
    public int heroId;
    public string heroName;
    public Sprite heroPreview;
    public GameObject heroPrefab;
    public Image iconContainer;

    public CharacterPreviewManager previewManager;

    public LoginEventManager gameEventManager;

    private Button buttonComponent;

    private Color iconColor;
    private Vector3 pos;

    // Start is called before the first frame update
    void Start()
    {
        buttonComponent = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        // Copies the sprite only when it differs, and activates the icon the first time it does.
        if (heroPreview != null && iconContainer.sprite != heroPreview)
        {
            iconContainer.sprite = heroPreview;
            iconContainer.gameObject.SetActive(true);
        }

        // Every frame, z is forced to 0 and scale to one.
        pos = transform.position;
        pos.z = 0;
        transform.position = pos;
        transform.localScale = Vector3.one;

        // Without an event manager there is no draft to consult, as in SelectHero.
        buttonComponent.interactable = (gameEventManager == null || gameEventManager.isHeroSelectable(heroId)) && previewManager.getPreviewedSlot() != this;
        iconColor = iconContainer.color;
        // Disabled buttons fade the icon to 10% alpha; enabled ones show it fully opaque.
        iconColor.a = (buttonComponent.interactable) ? 1.0f : 0.1f;
        iconContainer.color = iconColor;
    }

    public void SelectHero()
    {
        Debug.Log("Selected hero : " + heroName);
        previewManager.setPreviewedSlot(this);
        if (gameEventManager != null)
        {
            gameEventManager.selectHeroRequest(heroId);
        }
    }
}

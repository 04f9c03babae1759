/*
 * Gives a world object a screen-space health and mana bar. initialize instantiates the bar prefab
 * under a UI parent and binds it to an entity, then Update moves the bar each frame to this
 * object's projected screen position.
 */
using UnityEngine;

public class HealthBarSpawner : MonoBehaviour
{
    public GameObject parentUIElement;
    public GameObject UIHealthAndManaPrefab;

    private GameObject barInstance;
    private Vector3 position;

    public void initialize(GameObject parentUIElement, ModelEntity representedEntity)
    {
        this.parentUIElement = parentUIElement;

        // If any of the three is null, no bar is made and Update does nothing.
        if (parentUIElement!=null && UIHealthAndManaPrefab!=null && representedEntity!=null)
        {
            barInstance = Instantiate(UIHealthAndManaPrefab, parentUIElement.transform);
            barInstance.GetComponent<CharacterCursorManager>().representedEntity = representedEntity;
        }
    }
    // Update is called once per frame
    void Update()
    {
        if (barInstance!=null) 
        {
            // Projects through whichever camera is tagged main, so the bar follows that camera's
            // view.
            position = Camera.main.WorldToScreenPoint(transform.position);
            barInstance.transform.position = position;
        }
    }
}

/*
 * Forwards pointer enter and exit over this UI element to the light manager's Pvp highlight
 * methods; lightManager must be assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PVPButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public PlayMenuChoiceLightManager lightManager;

    public void OnPointerEnter(PointerEventData eventData)
    {
        lightManager.mouseEnterPvp();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        lightManager.mouseExitPvp();
    }
}

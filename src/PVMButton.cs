/*
 * Forwards pointer enter and exit over this UI element to the light manager's Pvm highlight
 * methods; lightManager must be assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PVMButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public PlayMenuChoiceLightManager lightManager;

    public void OnPointerEnter(PointerEventData eventData)
    {
        lightManager.mouseEnterPvm();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        lightManager.mouseExitPvm();
    }
}

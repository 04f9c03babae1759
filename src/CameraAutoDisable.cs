/*
 * Hides the menu camera's object while this component is enabled and shows it again once it is
 * disabled.
 */
using UnityEngine;

public class CameraAutoDisable : MonoBehaviour
{
    public Camera menuCamera;
    private void OnEnable()
    {
        menuCamera.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        menuCamera.gameObject.SetActive(true);
    }
}

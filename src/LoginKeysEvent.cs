/*
 * Gives the login form keyboard shortcuts: Tab focuses the password field and Return calls the
 * login handler on the linked object.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginKeysEvent : MonoBehaviour
{
    public InputField passwordField;
    public GameObject loginEventObject;
    private LoginEventManager loginEventManager;

    private void OnEnable()
    {
        if (loginEventObject != null)
        {
            // The manager is looked up each time the component is enabled; if the object has none,
            // Return does nothing.
            loginEventManager = loginEventObject.GetComponent<LoginEventManager>();
            Debug.Log("PASS");
        }
    }
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            if (passwordField != null)
            {
                passwordField.ActivateInputField();
            }
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
            if (loginEventManager != null)
            {
                loginEventManager.onLoginClicked();
            }
        }
    }
}

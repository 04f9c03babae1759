using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reflects the local player's lock state: once locked the button is disabled and labelled ready.
/// </summary>
public class LockButtonManager : MonoBehaviour
{

    public LoginEventManager gameEventManager;
    public Text buttonText;

    private Button myButton;

    // Start is called before the first frame update
    void Start()
    {
        myButton = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        if (gameEventManager.myHeroChoiceIsLock())
        {
            myButton.interactable = false;
            buttonText.text = "PRÊT";
        }
        else
        {
            myButton.interactable = true;
            buttonText.text = "VERROUILLER";
        }
    }
}

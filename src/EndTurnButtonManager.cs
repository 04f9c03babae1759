using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EndTurnButtonManager : MonoBehaviour
{
    public LoginEventManager gameEventManager;

    public TextMeshProUGUI buttonText;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void onEndTurnButtonClicked() {
        // Does nothing if no event manager is assigned.
        if(gameEventManager!=null) {
            gameEventManager.playerEndTurnRequest();
        }
    }
}

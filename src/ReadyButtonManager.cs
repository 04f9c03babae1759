using UnityEngine;
using TMPro;

public class ReadyButtonManager : MonoBehaviour
{
    public LoginEventManager gameEventManager;

    public TextMeshProUGUI buttonText;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(gameEventManager!=null) {
            // The label names the action the click will perform, not the current state.
            if(gameEventManager.getBattleData().isReady()) {
                buttonText.text = "PAS PRET";
            }
            else {
                buttonText.text = "PRET";
            }
        }
    }

    public void onReadyButtonClicked() {
        if(gameEventManager!=null) {
            // Sends the opposite of the current ready state. Throws if there is no battle data.
            gameEventManager.playerReadyRequest(!gameEventManager.getBattleData().isReady());
        }
    }
}

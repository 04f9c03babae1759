/*
 * Makes a tooltip follow the mouse and show the mana and movement points the local player would
 * lose to tackle along the current path. Each frame it reads the tackle result from the battle
 * data and shows each line only when its loss is positive.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TacleInfoManager : MonoBehaviour
{
    private RectTransform rectTransform;
    public LoginEventManager gameEventManager;

    public Text manaLostText;
    public Text pmLostText;

    // Start is called before the first frame update
    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        // The tooltip follows the mouse even when gameEventManager is null; its texts are then
        // left unchanged.
        Vector3 pos = Input.mousePosition;

        rectTransform.position = pos;
        if(gameEventManager!=null)
        {
            TacleManager.TacleResult tacleResult = gameEventManager.getBattleData().getTacleInfo();
            bool displayManaLost = false;
            bool displayPmLost = false;
            // The losses are shown only while the path zone is displayed, no spell zone is active,
            // and the turn token belongs to the local session's pseudo; otherwise both lines are
            // hidden below.
            if(tacleResult != null && gameEventManager.getBattleData().getDisplayPathZone() && gameEventManager.getBattleData().getTurnToken()!=null 
                && SessionInfoModel.getInstance().getPseudo().Equals(gameEventManager.getBattleData().getTurnToken().getControllerPseudo()) && gameEventManager.getBattleData().getSpellZone().Count==0)
            {
                displayManaLost = tacleResult.lostMana>0;
                displayPmLost = tacleResult.lostPM>0;
                if(displayManaLost)
                {
                    manaLostText.text = "-"+tacleResult.lostMana+" Mana";
                }
                if(displayPmLost)
                {
                    pmLostText.text = "-"+tacleResult.lostPM+" PM";
                }
            }

            manaLostText.gameObject.SetActive(displayManaLost);
            pmLostText.gameObject.SetActive(displayPmLost);
        }
    }
}

using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class GemSync : MonoBehaviour
{
    public TextMeshProUGUI gemText;

    public TextMeshProUGUI goldText;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Both values are read from the session every frame, so changes show with no event.
        gemText.text = SessionInfoModel.getInstance().getGem().ToString();
        goldText.text = SessionInfoModel.getInstance().getGold().ToString();
    }
}

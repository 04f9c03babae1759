using TMPro;
using UnityEngine;

/// <summary>
/// Mirrors the session gold count into the label every frame.
/// </summary>
public class GoldUpdater : MonoBehaviour
{
    public TextMeshProUGUI goldText;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        goldText.text = SessionInfoModel.getInstance().getGold().ToString();
    }
}

using TMPro;
using UnityEngine;

/// <summary>
/// Mirrors the session gem count into the label every frame.
/// </summary>
public class GemUpdater : MonoBehaviour
{
    public TextMeshProUGUI gemText;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        gemText.text = SessionInfoModel.getInstance().getGem().ToString();
    }
}

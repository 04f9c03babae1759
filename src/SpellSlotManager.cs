using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the cooldown overlay when the spell cannot be launched and the turn count only while it is
/// above zero.
/// </summary>
public class SpellSlotManager : MonoBehaviour
{
    public GameObject cooldown;
    public Text text;
    public Image image;

    public bool canLaunch;
    public int intervalCooldown;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        cooldown.SetActive(!canLaunch);
        text.gameObject.SetActive(intervalCooldown> 0);

        text.text = intervalCooldown.ToString();
    }
}

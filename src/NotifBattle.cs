/*
 * Shows the "your turn" message each time its object is enabled, and deactivates the object once
 * timeout seconds have passed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UIElements;

[System.Serializable]
public class NotifBattle : MonoBehaviour
{
    public float timeout;
    float elapsed;

    public TextMeshProUGUI text;
    private void OnEnable()  {
        // Resetting here, not only in Start, restarts the countdown every time the notification is
        // shown again.
        elapsed = 0;
        text.text ="C'est à vous de jouer !";
    }

    void Start()
    {
        elapsed = 0;
    }

    void Update()
    {
        elapsed += Time.deltaTime;

        if (elapsed >= timeout)
        {
            gameObject.SetActive(false);
        }
    }
}

using UnityEngine;

public class DisconnectedFromServerNotificationManager : MonoBehaviour
{
    public GameObject disconnectedNotificationPanel;

    public TcpClient battleNetworkConnection;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The panel shows only while the connection object is active and not connected; when it is
        // inactive the panel is hidden.
        if (battleNetworkConnection.gameObject.activeSelf)
        {
            disconnectedNotificationPanel.SetActive(!battleNetworkConnection.IsConnected());
        } else
        {
            disconnectedNotificationPanel.SetActive(false);
        }
    }
}

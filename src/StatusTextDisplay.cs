/*
 * Shows OK in green or NOK in red in the attached Text, refreshed each frame from
 * connectionToCheck's status when one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusTextDisplay : MonoBehaviour
{
    private Text managedText;
    public bool isOK;
    public TcpClient connectionToCheck;

    public Color OKColor = Color.green;
    public Color NOKColor = Color.red;


    void Start()
    {
        managedText = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if(managedText != null){
            // Without a connection, isOK keeps whatever value it was given, for example in the
            // inspector.
            if(connectionToCheck != null){
                isOK = connectionToCheck.getStatus();
            }

            if (isOK)
            {
                managedText.text = "OK";
                managedText.color = OKColor;
            }
            else
            {
                managedText.text = "NOK";
                managedText.color = NOKColor;
            }
        }
    }
}

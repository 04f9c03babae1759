/*
 * Shared modal popup with a message, an ok button, an optional cancel button and an optional text
 * field. Each display variant sets the texts, shows only the controls it needs, stores its own
 * callbacks and clears the others, so ok and cancel run the callbacks of the most recent call. The
 * static instance is set in the constructor, again in Start, and in Update whenever it is null.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupDisplay : MonoBehaviour
{
    private static PopupDisplay instance;

    [SerializeField]
    public TextMeshProUGUI text;

    public GameObject okGO;
    public GameObject cancelGO;
    public TextMeshProUGUI okText;
    public TextMeshProUGUI cancelText;
    public TMP_InputField inputText;

    private System.Action callbackOk;
    private System.Action<string> callbackOkInput;
    private System.Action callbackCancel;

    public static PopupDisplay getInstance()
    {
        return PopupDisplay.instance;
    }

    /// <summary>
    /// Two-button form: ok runs callbackOk and cancel runs callbackCancel.
    /// </summary>
    public void display(string textMessage, string textOK, string textCancel, System.Action callbackOk, System.Action callbackCancel)
    {
        this.text.text = textMessage;
        this.callbackOk = callbackOk;
        this.callbackOkInput = null;
        this.callbackCancel = callbackCancel;
        this.okGO.SetActive(true);
        this.cancelGO.SetActive(true);
        this.inputText.gameObject.SetActive(false);
        this.okText.text = textOK;
        this.cancelText.text = textCancel;
        gameObject.SetActive(true) ;
    }

    /// <summary>
    /// The field starts with textInput, and ok passes the text it then holds to callbackOkInput.
    /// </summary>
    public void displayInput(string textMessage, string textOK, string textInput, string textCancel, System.Action<string> callbackOkInput, System.Action callbackCancel)
    {
        this.text.text = textMessage;
        this.callbackOkInput = callbackOkInput;
        this.callbackOk = null;
        this.callbackCancel = callbackCancel;
        this.okGO.SetActive(true);
        this.cancelGO.SetActive(true);
        this.inputText.gameObject.SetActive(true);
        this.inputText.text = textInput;
        this.okText.text = textOK;
        this.cancelText.text = textCancel;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Single-button form: the cancel button is hidden and cancel runs nothing.
    /// </summary>
    public void display(string textMessage, string textOK, System.Action callbackOk)
    {
        this.text.text = textMessage;
        this.callbackOk = callbackOk;
        this.callbackOkInput = null;
        this.callbackCancel = null;
        this.okGO.SetActive(true);
        this.cancelGO.SetActive(false);
        this.inputText.gameObject.SetActive(false);
        this.okText.text = textOK;
        this.cancelText.text = "";
        gameObject.SetActive(true);
    }

    public void cancel()
    {
        hide();
        if(this.callbackCancel != null)
        {
            this.callbackCancel();
        }
    }

    public void ok()
    {
        // Hiding before the callback lets a callback open a new popup without that popup being
        // hidden straight after.
        hide();
        if(this.callbackOk != null)
        {
            this.callbackOk();
        } else if(this.callbackOkInput != null)
        {
            this.callbackOkInput(this.inputText.text);
        }
    }

    public void hide()
    {
        gameObject.SetActive(false);
    }

    public PopupDisplay()
    {
        PopupDisplay.instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        PopupDisplay.instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if(PopupDisplay.instance == null)
        {
            PopupDisplay.instance = this;
        }
    }

}

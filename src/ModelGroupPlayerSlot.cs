/*
 * Shows one group member's name and status dot each frame and lets only the local player use that
 * slot's quit button. The status comes from FriendStatusCache for friends and is forced to online
 * for the local pseudo. The button sends a group-quit message over the chat TcpClient.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModelGroupPlayerSlot : MonoBehaviour
{
    [SerializeField] private Image PlayerStatusDot;
    [SerializeField] private Text PlayerNameText;
    [SerializeField] private Button RemovePlayerButton;
    [SerializeField] private Color OnlineColor;
    [SerializeField] private Color OfflineColor;
    [SerializeField] private Color UnavailableColor;
    [SerializeField] private Color NoInformationColor;
    [SerializeField] private LoginEventManager gameEventManager;

    public string PlayerName;
    /// <summary>
    /// Recomputed each frame while the FriendStatusCache instance exists; otherwise it keeps
    /// whatever value was assigned from outside.
    /// </summary>
    public PlayerStatus PlayerState;


    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        PlayerNameText.text = PlayerName;
        FriendStatusCache cache = FriendStatusCache.getInstance();
        if (cache != null)
        {
            if (cache.containsFriend(PlayerName))
            {
                // The friend check runs first, so a name in the cache takes its cached flag: true
                // becomes ONLINE and false becomes OFFLINE.
                PlayerState = cache.getStatus(PlayerName) ? PlayerStatus.ONLINE : PlayerStatus.OFFLINE;
            }
            else if (PlayerName.Equals(SessionInfoModel.getInstance().getPseudo()))
            {
                PlayerState = PlayerStatus.ONLINE;
            }
            else
            {
                // The name is neither a cached friend nor the local player.
                PlayerState = PlayerStatus.NO_INFORMATION;
            }
        }
        if (PlayerState == PlayerStatus.ONLINE)
        {
            PlayerStatusDot.color = OnlineColor;
        }
        else if (PlayerState == PlayerStatus.OFFLINE)
        {
            PlayerStatusDot.color = OfflineColor;
        }
        else if (PlayerState == PlayerStatus.NO_INFORMATION)
        {
            PlayerStatusDot.color = NoInformationColor;
        }

        if (SessionInfoModel.getInstance() != null && SessionInfoModel.getInstance().getPseudo() != null)
        {
            // The button is active only on the slot whose name equals the local pseudo, so a
            // player can act only on their own entry.
            bool canAct = SessionInfoModel.getInstance().getPseudo().Equals(this.PlayerName);
            RemovePlayerButton.interactable = canAct;
            Image[] imgs = RemovePlayerButton.gameObject.GetComponentsInChildren<Image>();
            if (imgs != null)
            {
                foreach (Image img in imgs)
                {
                    // The button is hidden by making its images transparent; its GameObject stays
                    // active.
                    img.color = canAct ? Color.white : Color.clear;
                }
            }
        }
        else
        {
            // With no session or no pseudo, the button is disabled and hidden on every slot.
            RemovePlayerButton.interactable = false;
            Image[] imgs = RemovePlayerButton.gameObject.GetComponentsInChildren<Image>();
            if (imgs != null)
            {
                foreach (Image img in imgs)
                {
                    img.color = Color.clear;
                }
            }
        }
    }

    public void onQuitGroupButtonClicked()
    {
        // Sends "GQ" only while connected; otherwise the click does nothing.
        var networkClient = gameEventManager.chatNetworkManager.GetComponent<TcpClient>();
        if (networkClient.IsConnected())
        {
            networkClient.Send("GQ");
        }
            
    }
    public enum PlayerStatus
    {
        ONLINE,
        OFFLINE,
        NO_INFORMATION
    }
}

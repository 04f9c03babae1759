/*
 * Drives one row of the friend list from its FriendModel. Update polls every frame: it colours the
 * status dot from the shared online cache, shows the pseudo in its rank colour, writes the
 * friendship label and the unread-messages flag, and shows only the buttons that fit the
 * friendship state. The button handlers either send invite commands through the chat connection or
 * call the friends REST endpoints, then report the outcome in a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

public class FriendListItemInfo : MonoBehaviour
{
    /// <summary>
    /// Read on every frame, so it must be assigned before the first Update.
    /// </summary>
    public FriendModel model;
    public Text pseudoText;
    public Text statusText;
    public Text newMessagesFlagText;
    /// <summary>
    /// Optional for the unread flag, which is hidden when this is null, but the chat, details and
    /// invite handlers use it directly.
    /// </summary>
    public LoginEventManager uiEventManager;

    public Image PlayerStatusDot;

    public Button chatButton;
    public Button menuButton;
    public Button acceptFriendButton;
    public Button declineOrCancelFriendButton;

    [SerializeField]
    private Color OnlineColor;
    [SerializeField]
    private Color OfflineColor;
    [SerializeField]
    private Color UnavailableColor;
    [SerializeField]
    private Color NoInformationColor;

    [SerializeField]
    private BadgeManager badgeManager;


    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        FriendStatusCache friendStatusCache = FriendStatusCache.getInstance();
        string friendPseudo = model.friendPseudo;
        // Stays NO_INFORMATION when the cache singleton is absent.
        ModelGroupPlayerSlot.PlayerStatus playerStatus = ModelGroupPlayerSlot.PlayerStatus.NO_INFORMATION;

        if (friendStatusCache != null)
        {
            if (friendStatusCache.containsFriend(friendPseudo))
            {
                // The cache stores one bool per pseudo: true maps to ONLINE and false to OFFLINE.
                playerStatus = friendStatusCache.getStatus(friendPseudo) ? ModelGroupPlayerSlot.PlayerStatus.ONLINE : ModelGroupPlayerSlot.PlayerStatus.OFFLINE;
            }
            else
            {
                /* If friend is myself, set online */
                if (friendPseudo.Equals(SessionInfoModel.getInstance().getPseudo()))
                {
                    playerStatus = ModelGroupPlayerSlot.PlayerStatus.ONLINE;
                }
                else
                {
                    playerStatus = ModelGroupPlayerSlot.PlayerStatus.NO_INFORMATION;
                }
            }
        }

        // Any other status leaves the dot with its previous colour.
        if (playerStatus == ModelGroupPlayerSlot.PlayerStatus.ONLINE)
        {
            PlayerStatusDot.color = OnlineColor;
        }
        else if (playerStatus == ModelGroupPlayerSlot.PlayerStatus.OFFLINE)
        {
            PlayerStatusDot.color = OfflineColor;
        }
        else if (playerStatus == ModelGroupPlayerSlot.PlayerStatus.NO_INFORMATION)
        {
            PlayerStatusDot.color = NoInformationColor;
        }

        pseudoText.text = model.friendPseudo;

        // The rank colour is read after setElo, so it reflects this friend's PvP score rather than
        // the score shown before.
        badgeManager.setElo(model.scorePvP);
        pseudoText.color = badgeManager.getRankColor();

        statusText.text = getDisplayText(model.friendStatus);

        if (uiEventManager != null)
        {
            newMessagesFlagText.gameObject.SetActive(uiEventManager.hasNotViewedMessagesFrom(model.friendPseudo));
        }
        else
        {
            newMessagesFlagText.gameObject.SetActive(false);
        }

        // Chat and menu appear only for accepted friends, and accept only for incoming requests;
        // decline or cancel appears for incoming requests and for outgoing ones still waiting for
        // an answer.
        chatButton.gameObject.SetActive(model.friendStatus == FriendModel.FriendshipStatus.accepted);
        menuButton.gameObject.SetActive(model.friendStatus == FriendModel.FriendshipStatus.accepted);
        acceptFriendButton.gameObject.SetActive(model.friendStatus == FriendModel.FriendshipStatus.requested);
        declineOrCancelFriendButton.gameObject.SetActive(model.friendStatus == FriendModel.FriendshipStatus.requested || model.friendStatus == FriendModel.FriendshipStatus.waitingforacceptation);

    }

    /// <summary>
    /// Any status other than accepted or requested, waitingforacceptation included, shows the
    /// pending label.
    /// </summary>
    private string getDisplayText(FriendModel.FriendshipStatus status)
    {
        switch (status)
        {
            case FriendModel.FriendshipStatus.accepted:
                return "Ami";
            case FriendModel.FriendshipStatus.requested:
                return "Vous a invité";
            default:
                return "En attente de réponse ...";
        }
    }

    public void onChatWithButtonClicked()
    {
        uiEventManager.openChatWindowWith(this);
    }

    public void onShowFriendDetailsButtonClicked()
    {
        uiEventManager.openFriendDetails(this);
    }

    public void onInviteGroupButtonClicked()
    {
        // Commands go over the TCP client on the event manager's chat network object; while it is
        // disconnected, the click does nothing.
        TcpClient chatTcpClient = uiEventManager.chatNetworkManager.GetComponent<TcpClient>();
        if (chatTcpClient.IsConnected())
        {
            // The waiting popup is shown before the invite is sent, and its cancel button sends GN
            // over the same client.
            PopupDisplay.getInstance().display("En attente de réponse de " + model.friendPseudo + " ...", "Annuler", () => {
                chatTcpClient.Send("GN");
            });
            // The invite is the two-letter prefix followed directly by the pseudo, with no
            // separator.
            chatTcpClient.Send("GI" + model.friendPseudo);
        }
    }

    public void onInviteBattleButtonClicked()
    {
        TcpClient chatTcpClient = uiEventManager.chatNetworkManager.GetComponent<TcpClient>();
        if (chatTcpClient.IsConnected())
        {
            // Same flow as the group invite, with BN as the cancel command and BI as the invite
            // prefix.
            PopupDisplay.getInstance().display("En attente de réponse de " + model.friendPseudo + " ...", "Annuler", () => {
                chatTcpClient.Send("BN");
            });
            chatTcpClient.Send("BI" + model.friendPseudo);
        }
    }

    public void onDeleteFriendButtonClicked()
    {
        // Only accepted friendships can be deleted; in any other state the click does nothing.
        if (model.friendStatus == FriendModel.FriendshipStatus.accepted)
        {
            // Nothing is sent until the user confirms, and the cancel callback does nothing.
            PopupDisplay.getInstance().display("Etes-vous sur de vouloir supprimer votre amitié avec " + model.friendPseudo + " ...", "Confirmer", "Annuler", () => {
                // The pseudo is escaped into the query string, so any character it holds stays
                // part of it.
                StartCoroutine(
                    API.DeleteHttp(
                        Configuration.ArenaAPIServerURL + "/friends?token=" + SessionInfoModel.getInstance().getToken() + "&username=" + SessionInfoModel.getInstance().getUsername() + "&pseudofriend=" + UnityWebRequest.EscapeURL(model.friendPseudo),
                        (UnityWebRequest www) => {
                            // Any non-success result shows the failure popup; neither branch
                            // changes the model or the row here.
                            if (www.result != UnityWebRequest.Result.Success)
                            {
                                PopupDisplay.getInstance().display("Erreur de suppression", "Ok", () => { });
                            }
                            else
                            {
                                PopupDisplay.getInstance().display("Supprime", "Ok", () => { });
                            }
                        }
                    )
                );
            }, () => {
                /* Cancel, do nothing */
            });
        }
    }

    public void onAcceptFriendButtonClicked()
    {
        // Only incoming requests can be accepted, and the PUT sends an empty JSON object as its
        // body.
        if (model.friendStatus == FriendModel.FriendshipStatus.requested)
        {
            StartCoroutine(
                    API.PutHttp(
                        Configuration.ArenaAPIServerURL + "/friends?token=" + SessionInfoModel.getInstance().getToken() + "&username=" + SessionInfoModel.getInstance().getUsername() + "&pseudofriend=" + UnityWebRequest.EscapeURL(model.friendPseudo), "{}",
                        (UnityWebRequest www) => {
                            if (www.result != UnityWebRequest.Result.Success)
                            {
                                PopupDisplay.getInstance().display("Erreur pour accepter", "Ok", () => { });
                            }
                            else
                            {
                                PopupDisplay.getInstance().display(model.friendPseudo + " est desormais votre contact !", "Ok", () => { });
                            }
                        }
                    )
                );
        }
    }

    public void onDeclineOrCancelButtonClicked()
    {
        // Both branches call the same refuse endpoint, so declining an incoming request and
        // cancelling an outgoing one differ only in their popup texts; any other status does
        // nothing.
        if (model.friendStatus == FriendModel.FriendshipStatus.requested)
        {
            StartCoroutine(
                API.PutHttp(
                    Configuration.ArenaAPIServerURL + "/friends/refuse?token=" + SessionInfoModel.getInstance().getToken() + "&username=" + SessionInfoModel.getInstance().getUsername() + "&pseudofriend=" + UnityWebRequest.EscapeURL(model.friendPseudo), "{}",
                    (UnityWebRequest www) => {
                        if (www.result != UnityWebRequest.Result.Success)
                        {
                            PopupDisplay.getInstance().display("Erreur lors du refus", "Ok", () => { });
                        }
                        else
                        {
                            PopupDisplay.getInstance().display(model.friendPseudo + " est retire !", "Ok", () => { });
                        }
                    }
                )
            );
        }
        else if (model.friendStatus == FriendModel.FriendshipStatus.waitingforacceptation)
        {
            StartCoroutine(
                API.PutHttp(
                    Configuration.ArenaAPIServerURL + "/friends/refuse?token=" + SessionInfoModel.getInstance().getToken() + "&username=" + SessionInfoModel.getInstance().getUsername() + "&pseudofriend=" + UnityWebRequest.EscapeURL(model.friendPseudo), "{}",
                    (UnityWebRequest www) => {
                        if (www.result != UnityWebRequest.Result.Success)
                        {
                            PopupDisplay.getInstance().display("Erreur lors de l'annulation", "Ok", () => { });
                        }
                        else
                        {
                            PopupDisplay.getInstance().display(model.friendPseudo + " est retire !", "Ok", () => { });
                        }
                    }
                )
            );
        }
    }
}

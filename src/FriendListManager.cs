/*
 * Keeps a UI list of friends in step with the arena HTTP API for the current session. When the
 * object is enabled it requests the friend list, then replaces every child of the content
 * container with one prefab instance per returned friend; when it is disabled it empties the
 * container. Enabling also sends "EO" over the chat TCP client, but only if that network object is
 * active and connected. Adding a friend goes through an input popup that posts the typed nickname
 * and reports the outcome in a second popup. Every request takes the username and token from the
 * session singleton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class FriendListManager : MonoBehaviour
{
    public GameObject             friendListContentContainer; // Container of friend list items 
    public GameObject             friendGameObjectPrefab;     // Prefab of a friend list item 
    /// <summary>
    /// Used to reach the chat network object, and handed to each created list item.
    /// </summary>
    public LoginEventManager      uiEventManager;
    // Start is called before the first frame update
    void Start()
    {
    }
    public void ClearFriendList()
    {
        Debug.Log("FriendList - Clear friend list");
        // Children are gathered into a list first. Object.Destroy defers removal to the end of the
        // frame, so the container still reports them as children until then.
        List<GameObject> toClear = new List<GameObject>();
        foreach (Transform child in friendListContentContainer.transform) { toClear.Add(child.gameObject); }
        toClear.ForEach(o => Object.Destroy(o));
    }
    private void OnEnable()
    {
        // The load is asynchronous, so the "EO" send below goes out before any friend data
        // arrives.
        LoadFriendList();
        // The active flag is checked before fetching the component, so an inactive chat object
        // skips the send entirely.
        if (uiEventManager.chatNetworkManager.activeSelf)
        {
            TcpClient client = uiEventManager.chatNetworkManager.GetComponent<TcpClient>();
            if (client.IsConnected())
            {
                client.Send("EO");
            }
        }

    }
    private void OnDisable()
    {
        ClearFriendList();
    }

    public void onDisplayPopupAddFriendClick()
    {
        PopupDisplay.getInstance().displayInput(
                        "Ajouter un ami",
                        "Confirmer",
                        "Pseudo",
                        "Annuler",
                        delegate (string text)
                        {
                            // The typed nickname is escaped, so characters such as & or spaces stay
                            // part of it.
                            StartCoroutine(API.PostHttp(Configuration.ArenaAPIServerURL + "/friends?token=" + SessionInfoModel.getInstance().getToken() + "&username=" + SessionInfoModel.getInstance().getUsername() + "&pseudofriend=" + UnityWebRequest.EscapeURL(text),"{}", delegate (UnityWebRequest www)
                            {
                                // Any result other than Success shows the same generic failure
                                // popup, without the request's error text.
                                if (www.result != UnityWebRequest.Result.Success) 
                                {
                                    PopupDisplay.getInstance().display(
                                    "Erreur lors de l'ajout",
                                    "Ok",
                                    delegate ()
                                    {
                                    });
                                }
                                else
                                {
                                    PopupDisplay.getInstance().display(
                                    "Invitation envoyee a " + text,
                                    "Ok",
                                    delegate ()
                                    {
                                    });
                                }
                                

                            }
                            ));
                        },
                        delegate ()
                        {
                        }
                    );
    }

    /// <summary>
    /// Load the friend list from a https get request sent to the arena API.
    /// </summary>
    public void LoadFriendList()
    {
        StartCoroutine(API.GetHttp(Configuration.ArenaAPIServerURL + "/friends?username=" + SessionInfoModel.getInstance().getUsername()+ "&token=" + SessionInfoModel.getInstance().getToken(), delegate (API.WebRequestResult www)
        {
            // Clearing happens inside the callback, so the old items stay visible until the
            // response arrives. A failed request therefore leaves the list empty.
            ClearFriendList();
            if (www.Request.result == UnityWebRequest.Result.Success) {
                string jsonResponse       = www.Content;
                Debug.Log(jsonResponse);
                FriendListModel friendList = JsonUtility.FromJson<FriendListModel>(jsonResponse);
                int count = 0;
                foreach (APIFriendModel friend in friendList.friends)
                {
                    GameObject friendInstance = Instantiate(friendGameObjectPrefab);
                    // Passing false keeps the prefab's local layout relative to the container
                    // rather than preserving its world position.
                    friendInstance.transform.SetParent(friendListContentContainer.transform, false);
                    friendInstance.transform.localScale = Vector3.one;
                    FriendListItemInfo friendItemInfo = friendInstance.GetComponent<FriendListItemInfo>();
                    friendItemInfo.model.friendPseudo = friend.friendPseudo;

                    // Falls back to waitingforacceptation for any unrecognised value. For example,
                    // a status of "blocked" matches none of the three checks and keeps this
                    // default.
                    FriendModel.FriendshipStatus status = FriendModel.FriendshipStatus.waitingforacceptation;
                    if (friend.friendshipStatus.Equals("accepted"))
                    {
                        status = FriendModel.FriendshipStatus.accepted;
                    }
                    else if (friend.friendshipStatus.Equals("requested"))
                    {
                        status = FriendModel.FriendshipStatus.requested;
                    }
                    else if(friend.friendshipStatus.Equals("waitingforacceptation"))
                    {
                        status = FriendModel.FriendshipStatus.waitingforacceptation;
                    }

                    friendItemInfo.model.friendStatus = status;
                    // The item stores the entry's id as its friendship id, not as a user id.
                    friendItemInfo.model.friendshipId = friend.id;
                    friendItemInfo.model.totalXP      = friend.friendXp;
                    friendItemInfo.model.scorePvP     = friend.scorePVP;
                    friendItemInfo.uiEventManager = uiEventManager;
                    count++;
                }
                // Equals the number of entries in the friends array, since one item is created per
                // entry.
                Debug.Log("FriendList - Load friend list, object added " + count);
            }
            else
            {
                Debug.LogError(www.Request.error);
            }
        }));
    }
    void Update()
    {
    }
}

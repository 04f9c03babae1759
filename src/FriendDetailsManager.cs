/*
 * Shows the details of one friend list item and passes the panel's invite and delete buttons on to
 * it. setFriendItem picks the item, and Update rewrites the name, rank, XP and PvP score every
 * frame from its model. The rank name comes from badgeManager after the PvP score is passed to it.
 */
using TMPro;
using UnityEngine;

public class FriendDetailsManager : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI playerNameText;
    [SerializeField]
    private TextMeshProUGUI xpAndScoreText;
    [SerializeField]
    private BadgeManager badgeManager;

    private FriendListItemInfo item;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(item != null)
        {
            // setElo must come before getRankName so the rank matches this friend's score.
            badgeManager.setElo(item.model.scorePvP);
            playerNameText.text = item.model.friendPseudo;
            xpAndScoreText.text = "Rang : " + badgeManager.getRankName() + "\nXP : " 
                + item.model.totalXP + "\nScore JcJ : " + item.model.scorePvP;

        }
    }

    public void onInviteGroupButtonClicked()
    {
        if (item != null)
        {
            item.onInviteGroupButtonClicked();
        }

    }
    public void onInviteBattleButtonClicked()
    {
        if (item != null)
        {
            item.onInviteBattleButtonClicked();
        }
    }
    public void onDeleteFriendButtonClicked()
    {
        if (item != null)
        {
            item.onDeleteFriendButtonClicked();
        }
    }

    public void setFriendItem(FriendListItemInfo item)
    {
        this.item = item;   
    }

}

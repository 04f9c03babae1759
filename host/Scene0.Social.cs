/*
 * Builds the social parts of the menu: a friend list with a row template, a friend details window,
 * and a group panel of three player slots. Friend rows and group slots share the same three
 * presence colours and are built with the Dot and Badge helpers. Many members are set through
 * Kit.Set by name, so those strings must match the target members exactly. BuildSocial reads
 * lem.menuScreen, lem.HomeSubScreen and lem.chatNetworkManager, so it runs after BuildCore and
 * BuildMenu.
 */
using DuloGames.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class Scene0
    {
        /// <summary>
        /// Green, red and a grey at 0.5 stand for online, offline and unknown, shared by friend
        /// rows and group slots.
        /// </summary>
        private static readonly Color Online = Color.green, Offline = Color.red, NoInformation = new Color(0.5f, 0.5f, 0.5f);

        /// <summary>Friends, their details and the group panel.</summary>
        private void BuildSocial()
        {
            // The friend list opens from the menu; each opening reloads it and asks the chat for the elo.
            FriendListManager friends = Kit.Add<FriendListManager>("Friends", lem.menuScreen, false);
            // The Friends button activates the list; the list's Close button deactivates it again.
            Kit.Button(lem.menuScreen, "FriendsButton", "Amis", friends.gameObject, "SetActive", true);
            friends.uiEventManager = lem;
            friends.friendListContentContainer = Kit.Obj("List", friends.gameObject);
            Kit.Button(friends.gameObject, "Add", "Ajouter un ami", friends, "onDisplayPopupAddFriendClick");
            Kit.Button(friends.gameObject, "Close", "Fermer", friends.gameObject, "SetActive", false);
            // Each friend row carries accept and remove buttons alongside chat and details, all
            // handled by its own FriendListItemInfo.
            friends.friendGameObjectPrefab = Kit.Prefab("Friend", row =>
            {
                FriendListItemInfo item = row.AddComponent<FriendListItemInfo>();
                item.PlayerStatusDot = Dot(row);
                Kit.Set(item, "OnlineColor", Online);
                Kit.Set(item, "OfflineColor", Offline);
                Kit.Set(item, "NoInformationColor", NoInformation);
                item.pseudoText = Kit.Label(row, "Pseudo");
                Kit.Set(item, "badgeManager", Badge(row));
                item.statusText = Kit.Label(row, "Status");
                item.newMessagesFlagText = Kit.Label(row, "NewMessages", "Nouveau message");
                item.chatButton = Kit.Button(row, "Chat", "Discuter", item, "onChatWithButtonClicked");
                item.menuButton = Kit.Button(row, "Menu", "Détails", item, "onShowFriendDetailsButtonClicked");
                item.acceptFriendButton = Kit.Button(row, "Accept", "Accepter", item, "onAcceptFriendButtonClicked");
                item.declineOrCancelFriendButton = Kit.Button(row, "Decline", "Retirer", item, "onDeclineOrCancelButtonClicked");
            });
            // BuildCore added Demo_AddChatMessage to the chat object; here it is handed this
            // friend list.
            lem.chatNetworkManager.GetComponent<Demo_AddChatMessage>().friendListManager = friends;

            // Details live on the canvas, not inside the friend list, so deactivating the list
            // does not deactivate them.
            FriendDetailsManager details = Kit.Add<FriendDetailsManager>("FriendDetails", canvas, false);
            Kit.Set(details, "playerNameText", Kit.Tmp(details.gameObject, "Name"));
            Kit.Set(details, "xpAndScoreText", Kit.Tmp(details.gameObject, "Info"));
            Kit.Set(details, "badgeManager", Badge(details.gameObject));
            Kit.Button(details.gameObject, "InviteGroup", "Inviter dans le groupe", details, "onInviteGroupButtonClicked");
            Kit.Button(details.gameObject, "InviteBattle", "Combat amical", details, "onInviteBattleButtonClicked");
            Kit.Button(details.gameObject, "Delete", "Supprimer", details, "onDeleteFriendButtonClicked");
            Kit.Button(details.gameObject, "Close", "Fermer", details.gameObject, "SetActive", false);
            lem.friendDetailsManager = details;

            // The group: its manager starts with the scene, its panel shows from two members on, the leader
            // first; the home's play button (the menu's own when it has one) is the leader's only.
            GroupManager group = Kit.Add<GroupManager>("Group", canvas);
            GameObject panel = Kit.Obj("Panel", group.gameObject, false);
            Kit.Set(group, "groupGameObject", panel);
            // Exactly three slots are made and handed to the group as one array.
            ModelGroupPlayerSlot[] slots = new ModelGroupPlayerSlot[3];
            for (int i = 0; i < 3; i++)
            {
                ModelGroupPlayerSlot slot = slots[i] = Kit.Add<ModelGroupPlayerSlot>("Slot", panel);
                Kit.Set(slot, "PlayerStatusDot", Dot(slot.gameObject));
                Kit.Set(slot, "OnlineColor", Online);
                Kit.Set(slot, "OfflineColor", Offline);
                Kit.Set(slot, "NoInformationColor", NoInformation);
                Kit.Set(slot, "PlayerNameText", Kit.Label(slot.gameObject, "Name"));
                Kit.Set(slot, "RemovePlayerButton", Kit.Button(slot.gameObject, "Leave", "Quitter", slot, "onQuitGroupButtonClicked"));
                Kit.Set(slot, "gameEventManager", lem);
            }
            Kit.Set(group, "groupPlayerSlots", slots);
            // Find looks for the child named "Play" that BuildMenu put on the home screen;
            // renaming that button makes Find return null and this line throw.
            Button play = lem.HomeSubScreen.transform.Find("Play").GetComponent<Button>();
            Kit.Set(group, "playButton", play);
        }

        /// <summary>A presence dot: its colour tells online, offline or unknown.</summary>
        private static Image Dot(GameObject parent)
        {
            Image dot = Kit.Add<Image>("Dot", parent);
            dot.sprite = new Sprite { name = "dot" };
            return dot;
        }

        /// <summary>
        /// Adds a badge with its own image child, the same wiring BuildHeader gives the header
        /// badge.
        /// </summary>
        private static BadgeManager Badge(GameObject parent)
        {
            BadgeManager badge = Kit.Add<BadgeManager>("Badge", parent);
            Kit.Set(badge, "BadgeImage", Kit.Add<Image>("Image", badge.gameObject));
            return badge;
        }
    }
}

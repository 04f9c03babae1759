/*
 * Serializable friend entry whose status enum values accepted, requested and waitingforacceptation
 * number 0 to 2.
 */
using System;
using UnityEngine;

[Serializable]
public class FriendModel
{
    public int friendshipId;
    public String friendPseudo;
    public FriendshipStatus friendStatus;
    public int totalXP;
    public int scorePvP;

    public enum FriendshipStatus
    {
        accepted,
        requested,
        waitingforacceptation
    }
}

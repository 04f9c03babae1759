/*
 * Serializable list of APIFriendModel entries plus an error field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FriendListModel
{
    public ErrorModel error;

    public List<APIFriendModel> friends;
}

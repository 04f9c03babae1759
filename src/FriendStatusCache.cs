/*
 * Stores the last known online status of each friend by name. The status is reachable through a
 * static instance that is set when the component is constructed.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendStatusCache : MonoBehaviour
{
    Dictionary<string, bool> connectionStatusCache = new Dictionary<string, bool>();

    static FriendStatusCache instance = null;
    
    public FriendStatusCache() {
        instance = this;
    }

    public static FriendStatusCache getInstance()
    {
        return instance;
    }

    public void updateStatus(string pseudo, bool status)
    {
        if (connectionStatusCache.ContainsKey(pseudo))
        {
            connectionStatusCache[pseudo] = status;
        } else {
            connectionStatusCache.Add(pseudo, status);
        }
    }

    public bool getStatus(string pseudo)
    {
        // Unknown names read as offline; containsFriend tells them apart from friends known to be
        // offline.
        return connectionStatusCache.ContainsKey(pseudo) && connectionStatusCache[pseudo];
    }

    public bool containsFriend(string pseudo)
    {
        return connectionStatusCache.ContainsKey(pseudo);
    }
    
    public void clearCache()
    {
        connectionStatusCache.Clear();
    }
}

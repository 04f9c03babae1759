/*
 * Keeps the set of player pseudos in the current group plus an optional leader, and mirrors them
 * onto three UI slots. Each call to addMember, removeMember, clearGroup or setLeader ends in
 * updateView, which rebuilds the display order and fires onGroupUpdated. The first three refresh
 * only when they actually change the group, and they notify the registered GroupEventListener
 * before the refresh. Update enables the play button each frame only while isGroupLeader holds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GroupManager : MonoBehaviour
{
    private HashSet<string> groupMembers = new HashSet<string>();
    public UnityEvent onGroupUpdated = new UnityEvent();
    private string groupLeader;
    /// <summary>
    /// Null until Start or Update of this component has run, so getInstance returns null before
    /// then.
    /// </summary>
    private static GroupManager instance;
    private GroupEventListener listener;

    [SerializeField]
    private GameObject groupGameObject;
    [SerializeField]
    private ModelGroupPlayerSlot[] groupPlayerSlots;
    [SerializeField]
    private Button playButton;

    public static GroupManager getInstance()
    {
        return instance;
    }

    public void setEventListener(GroupEventListener listener)
    {
        this.listener = listener;
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        updateView();
    }

    void updateView()
    {
        // The leader goes first, then the members in set order, with the leader skipped if it is
        // also a member; leader "B" with members {A, B} shows B, A.
        List<string> pseudos = new List<string>();
        if (groupLeader != null)
        {
            pseudos.Add(groupLeader);
        }
        foreach (string pseudo in groupMembers)
        {
            if (!pseudos.Contains(pseudo))
            {
                pseudos.Add(pseudo);
            }
        }

        // Only groupMembers is counted, so a leader with a single member still hides the panel.
        groupGameObject.SetActive(groupMembers.Count > 1);
        // Three slots are indexed, so groupPlayerSlots needs at least three entries, and names
        // beyond the third are not shown.
        for (int i = 0; i < 3; i++)
        {
            groupPlayerSlots[i].gameObject.SetActive(pseudos.Count > i);
            if (pseudos.Count > i)
            {
                groupPlayerSlots[i].PlayerName = pseudos[i];
            }
        }

        onGroupUpdated.Invoke();
    }


    public bool isGroupLeader()
    {
        // Si il y a personne dans le groupe ca veut dire que la personne est juste seule.
        return (groupMembers.Count == 0) || groupLeader == null || (groupLeader != null && groupLeader.Length > 0 && SessionInfoModel.getInstance() != null && SessionInfoModel.getInstance().getPseudo() != null && groupLeader.Equals(SessionInfoModel.getInstance().getPseudo()));
    }

    // Update is called once per frame
    void Update()
    {
        if (instance == null)
        {
            instance = this;
        }

        if (instance.groupMembers == null)
        {
            instance.groupMembers = new HashSet<string>();
        }

        playButton.interactable = isGroupLeader();
    }

    public void addMember(string member)
    {
        // HashSet.Add returns false for a duplicate, so re-adding a member neither notifies nor
        // refreshes.
        if (groupMembers.Add(member))
        {
            if (listener != null)
            {
                listener.onGroupUpdated(this);
            }

            updateView();
        }
    }

    public void removeMember(string member)
    {
        if (groupMembers.Remove(member))
        {
            if (listener != null)
            {
                listener.onGroupUpdated(this);
            }

            updateView();
        }
    }

    public void clearGroup()
    {
        // Counted before clearing: a leader with no members is reset to null without any
        // notification or refresh.
        bool needToUpdate = groupMembers.Count > 0;
        groupLeader = null;
        groupMembers.Clear();
        if (needToUpdate)
        {
            if (listener != null)
            {
                listener.onGroupUpdated(this);
            }

            updateView();
        }
    }

    public void setLeader(string leaderPseudo)
    {
        // Refreshes even when the leader is unchanged, and never calls the listener.
        this.groupLeader = leaderPseudo;
        
        updateView();
    }
}

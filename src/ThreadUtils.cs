/*
 * Lets any thread queue actions that this component runs on the main thread in its Update, each
 * called with null. getInstance returns null until Start has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using System;

public class ThreadUtils : MonoBehaviour
{
    static ThreadUtils instance;
    Mutex mut = new Mutex();
    List<Action<UnityEngine.Object>> postponedUpdate = new List<Action<UnityEngine.Object>>();
    List<Action<UnityEngine.Object>> copy = new List<Action<UnityEngine.Object>>();

    public static ThreadUtils getInstance()
    {
        return instance;
    }

    // Use this for initialization
    void Start ()
    {
        instance = this;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // The queue is moved to copy under the mutex and run after release, so queuing threads
        // never wait on callbacks; actions added meanwhile run next frame.
        mut.WaitOne();
        copy.Clear();
        copy.AddRange(postponedUpdate);
        postponedUpdate.Clear();
        mut.ReleaseMutex();

        foreach (Action<UnityEngine.Object> a in copy)
        {
            a(null);
        }
        copy.Clear();
    }

    public void ExecuteInUpdate(Action<UnityEngine.Object> callback = null)
    {
        mut.WaitOne();
        // A call without a callback has nothing to run.
        if (callback != null)
        {
            postponedUpdate.Add(callback);
        }
        mut.ReleaseMutex();
    }
}

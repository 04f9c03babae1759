/*
 * Runs the subclass's RunThread on a thread created in the constructor. Start launches it, Join
 * waits for it, and IsAlive reports whether it is still running.
 */
using System.Threading;
using System.Linq;
using UnityEngine;

internal abstract class BaseThread
{
    private Thread _thread;

    public bool IsAlive
    {
        get
        {
            return _thread.IsAlive;
        }
    }

    protected BaseThread()
    {
        _thread = new Thread(this.RunThread);
    }

    public void Start()
    {
        _thread.Start();
    }

    public void Join()
    {
        _thread.Join();
    }

    public abstract void RunThread();
}

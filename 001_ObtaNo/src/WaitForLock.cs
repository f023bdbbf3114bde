using System.Threading;
using UnityEngine;
using System.Collections;

/// <summary>
/// Yield instruction that keeps a coroutine suspended until a background thread returns from
/// Monitor.Wait on the given object.
/// </summary>
public class WaitForLock : IEnumerator
{
    protected static Thread runner;
    protected static object refLocker;
    protected bool waitingForLock = true;
    protected volatile bool entered = false;
    
   

    public WaitForLock(object locker)
    {
        // Only one waiting thread exists at a time; while it is alive, a new instance starts
        // nothing, keeps the earlier locker and goes on when that thread ends.
        if (runner != null && runner.IsAlive)
        { 
            return;
        }

       refLocker = locker;

       runner = new Thread(WaitForMonitor);
       runner.Start();
       // Returns once the thread holds the lock, so a Pulse from now on finds it waiting.
       while (!entered && runner.IsAlive) Thread.Sleep(0);
    }


    /// <summary>
    /// Interrupting raises ThreadInterruptedException in the waiting thread, which the catch below logs
    /// before it lets the coroutine go on.
    /// </summary>
    public static void Release()
    {
        if (runner != null && runner.IsAlive)
        {
            runner.Interrupt();
        }
    }


    protected void WaitForMonitor()
    {

        try
        {
            lock(refLocker) {
                entered = true;
                // Wait releases the lock until another thread calls Pulse or PulseAll on the same
                // object, then reacquires it before the flag is cleared.
                Monitor.Wait(refLocker);

            waitingForLock = false;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("Non-fatal error - Failed to get lock:" + e);
            waitingForLock = false;
        }
    }



    public static void ReleaseLock()
    {
        Monitor.Exit(refLocker);
    }


    #region IEnumerator overrides
    /// <summary>
    /// Gets the current value, it seems like its called when
    /// WaitForSeconds or somesuch is called from a coroutine
    /// </summary>
    public object Current
    {
        get
        {

            return this;
        }
        set
        {

        }
    }


    /// <summary>
    /// Called to see if the next loop of the coroutine should progess.
    /// This is just an override, we don't actually use this in our sync wait logic.
    /// </summary>
    /// <returns></returns>
    public bool MoveNext()
    {
        
            Debug.Log("movenext?");
        // Unity resumes the coroutine once this returns false.
        return waitingForLock && runner.IsAlive;

    }


    
    public void Reset() { 
    
    }   

    #endregion
}

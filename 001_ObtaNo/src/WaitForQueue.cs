using UnityEngine;
using System.Collections;
using ObtaNo;
/// <summary>
/// Yield instruction tied to UnityMessengerService.hasMessage.
/// </summary>
public class WaitForQueue : IEnumerator
{
	

	private static WaitForQueue instance;
    public WaitForQueue()
    {
		if(instance == null)
			instance = this;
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
			Debug.Log("get current");
            return instance;
            
        }
        set
        {
           
			Debug.Log("set current" + value);
        }
    }


    /// <summary>
    /// Called to see if the next loop of the coroutine should progess.
    /// This is just an override, we don't actually use this in our sync wait logic.
    /// </summary>
    /// <returns></returns>
    public bool MoveNext()
    {
		Debug.Log("returning: " + !UnityMessengerService.hasMessage);
		// Clears the shared instance whenever no message is pending, so the next constructor call
		// claims it again.
		if(!UnityMessengerService.hasMessage)
			instance = null;
        // Unity keeps the coroutine waiting while this returns true, so it resumes only once a
        // message is pending.
        return !UnityMessengerService.hasMessage;

    }


    public void Reset()
    {
		Debug.Log("called reset");
    }
    #endregion
}

/*
 * Keeps the current touches by ID for a Unity scene. The touches setter stores incoming touch
 * states and marks any tracked touch missing from the new set as Ended. The getter returns a
 * snapshot array. LateUpdate drops every touch not in the Began, Moved or Stationary phase, so an
 * ended touch stays visible for the rest of that frame only. One static lock guards the dictionary
 * across all three.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using ObtaNo.Devices;
using TouchPhase = ObtaNo.Devices.TouchPhase;

public class UnityTouchManager : MonoBehaviour, ITouchManager {


	protected TouchState[] m_touches;
	protected Dictionary<int, TouchState> phases = new Dictionary<int, TouchState>();



	private static object phaseLocker = new object();

	public void Start(){
	}
	
	public void Update(){

	}

	public void LateUpdate(){
		reset();
	}

	public TouchState[] touches
	{
		get {
			lock(phaseLocker){
				TouchState[] ts = new TouchState[phases.Count];
				phases.Values.CopyTo(ts, 0);

				return ts;
			}
		}
		set { 
			lock(phaseLocker){
				int newTouchCount=0;
				
				//Load all the new phases into the manager for updating later
				foreach(TouchState touch in value)
				{
					if (phases.ContainsKey(touch.touchID))
					{
					}else{
						newTouchCount++;
					}
					phases[touch.touchID] = touch;
				}
	
				//if there is something left over that really should be removed - process it
				if (phases.Count > value.Length){
					Debug.Log("LEFTOVERS:" + phases.Count +" " +value.Length);
	
					foreach(TouchState t in phases.Values)
					{
						bool found = false;
						foreach(TouchState newT in value)
						{
							if (t == newT)
							{
								Debug.Log("FOUND A MATCH"+t.touchID);
								found = true;
								break;
							}
						}
	
						if (!found){
							Debug.Log("SETTING AN END PACKET!" +t.touchID);
							t.setPhase((int)TouchPhase.Ended);
						}
					}
				}
			}
		}
	}

	protected bool _isDirty = true;
	
	protected void resetTouchPhases(){
		//Reset all the remaining touches to move phase
		
		int[] keyList; 
		lock(phaseLocker){
			// Keys are copied first so entries can be removed without modifying the dictionary
			// during its own enumeration.
			keyList = new int[phases.Count];
			phases.Keys.CopyTo(keyList, 0);
		
			foreach(int tID in keyList)
			{
				if (phases[tID].phase == TouchPhase.Moved || phases[tID].phase == TouchPhase.Began)
				{
				}else if(phases[tID].phase == TouchPhase.Stationary){
				}else{
					Debug.Log("should be removing item: "+phases[tID].touchID + " "+ phases[tID].phase);
					phases.Remove(tID);
				}
			}
		}
		
	}

	public void reset(){
		resetTouchPhases();
	}

}

/*
 * Measures how far this object's camera is from the scene objects named "one" and "two", drawing
 * gizmo lines to each and listing both distances as screen labels.
 */
using UnityEngine;

public class Stimulus : MonoBehaviour {

	GameObject one;
	GameObject two;
	
	public GUIStyle textStyle;

	void OnDrawGizmos() 
	{
		GetRef ();
		Gizmos.DrawLine (camera.transform.position, one.transform.position);	
		Gizmos.DrawLine (camera.transform.position, two.transform.position);	
	}

	void OnGUI()
	{
		GetRef ();
		float d1 = Vector3.Distance (camera.transform.position, one.transform.position);
		float d2 = Vector3.Distance (camera.transform.position, two.transform.position);

		GUILayout.Label ("One: " + d1.ToString (), textStyle);
		GUILayout.Label ("Two: " + d2.ToString (), textStyle);
	}

	/// <summary>
	/// Both objects are looked up by name again on every draw call, so they must exist under these
	/// exact names.
	/// </summary>
	void GetRef () 
	{
		one = GameObject.Find ("one");
		two = GameObject.Find ("two");
	}


}

using UnityEngine;
using System.Collections;

/// <summary>
/// Throws the main menu's truck off the screen when a level is started; the menu waits for Throw
/// to end before it loads the next scene.
/// </summary>
public class MenuCarLauncher : MonoBehaviour
{
	public Rigidbody car;
	public Vector3 throwVelocity = new Vector3(0f, 6f, 20f);
	public float throwDuration = 1.5f;
	
	/// <summary>
	/// Lets the truck's body fly at throwVelocity and ends after throwDuration seconds of real time,
	/// so it also ends while time is paused.
	/// </summary>
	public IEnumerator Throw()
	{
		car.isKinematic = false;
		car.velocity = throwVelocity;
		
		yield return StartCoroutine(Utilities.WaitForRealtime(throwDuration));
	}
}

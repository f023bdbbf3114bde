/*
 * Counts launches in PlayerPrefs, plays this object's sound 0.6 seconds in, and stops the particle
 * emitter at 1.5 seconds. It loads the main menu one second later, or at once on a click.
 */
using UnityEngine;
using System.Collections;

public class LoaderSceneScript : MonoBehaviour 
{
	public ParticleEmitter emitter;
	
	private void Awake()
	{
		int numTimesLaunched = PlayerPrefs.GetInt(PrefKeys.numTimesLaunched, 0);
		PlayerPrefs.SetInt(PrefKeys.numTimesLaunched, numTimesLaunched + 1);
	}
	
	private IEnumerator Start()
	{
		StartCoroutine(LatePop());
		
		yield return new WaitForSeconds(1.5f);
		
		emitter.emit = false;
		
		yield return new WaitForSeconds(1.0f);

		Application.LoadLevel(LevelNames.mainMenu);
	}
	
	private IEnumerator LatePop()
	{
		yield return new WaitForSeconds(0.6f);
		audio.Play();
	}
	
	private void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			Application.LoadLevel(LevelNames.mainMenu);
		}
	}
}

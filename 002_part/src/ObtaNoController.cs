using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

public class ObtaNoController : MonoBehaviour 
{
	public bool isConnected;
	
	public static ObtaNoController singleton;
	
	#if UNITY_WEBPLAYER
	[DllImport ("__Internal")]
	private static extern void BMSetupObtaNo();
	
	[DllImport ("__Internal")]
	private static extern void EnableObtaNo();
	
	[DllImport ("__Internal")]
	private static extern void DisableObtaNo();
	
	[DllImport ("__Internal")]
	private static extern int BMConnectionStatus();
	
	[DllImport ("__Internal")]
	private static extern void BMSendString(string str);
	
	[DllImport ("__Internal")]
	private static extern string BMGetStringMessage();
	
	public bool keepChecking = true;
	
	void Awake()
	{
		if( singleton == null )
		{
			singleton = this;
		}
		else if( singleton != this )
		{
			Destroy( this );
			return;
		}
		
		Initialize();
	}
	
	public void Initialize()
	{
		BMSetupObtaNo();
		EnableObtaNo();
		StartCoroutine( CheckRoutine() );
		StartCoroutine( GetString() );
	}
	
	IEnumerator CheckRoutine()
	{
		while( keepChecking )
		{
			yield return new WaitForSeconds( 1f );
			
			bool connected = (BMConnectionStatus() == 1);
			
			if( isConnected != connected )
			{
				isConnected = connected;
				
				if( connected )
				{
					Connected();
				}
				else
				{
					Disconnected();
				}
			}
		}
		yield return null;
	}
	
	void Connected()
	{
		DontDestroyOnLoad( this.gameObject );
		
		// go to connected scene
		if( Application.loadedLevelName != LevelNames.obtaNoController )
		{
			Application.LoadLevel( LevelNames.obtaNoController );
		}
	}
	
	void Disconnected()
	{
		// go to main menu
		if( Application.loadedLevelName != LevelNames.mainMenu )
		{
			Application.LoadLevel( LevelNames.mainMenu );
		}
	}
	
	public void Disconnect()
	{
		DisableObtaNo();
	}
	
	public IEnumerator GetString()
	{
		while( keepChecking )
		{
			yield return new WaitForSeconds( 0.1f );
			
			string str = BMGetStringMessage();
			
			if( str == "LevelSelect" )
			{
				if( ObtaNoMenuController.singleton != null )
				{
					ObtaNoMenuController.singleton.GoToLevelSelectScreen();
				}
			}
			else if( str == "Game" )
			{
				if( ObtaNoMenuController.singleton != null )
				{
					ObtaNoMenuController.singleton.GoToGameScreen();
				}
			}
			else if( str == "Pause" )
			{
				if( ObtaNoMenuController.singleton != null )
				{
					ObtaNoMenuController.singleton.GoToPauseScreen();
				}
			}
			else if( str == "Menu" )
			{
				if( ObtaNoMenuController.singleton != null )
				{
					ObtaNoMenuController.singleton.GoToMainMenuScreen();
				}
			}
			else if( str == "Death" )
			{
				if( ObtaNoMenuController.singleton != null )
				{
					ObtaNoMenuController.singleton.GoToDeathScreen();
				}
			}
			else if( str == "LSTutorial" )
			{
				if( ObtaNoMenuController.singleton != null )
				{
					ObtaNoMenuController.singleton.GoToLevelSelectTutorialScreen();
				}
			}
		}
	}
	
	public void SendString( string str )
	{
		BMSendString( str );
	}

	
	void OnDestroy()
	{
		if( singleton == this )
		{
			singleton = null;
		}
	}
	
	#endif
}

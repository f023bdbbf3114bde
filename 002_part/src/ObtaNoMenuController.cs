using UnityEngine;

public class ObtaNoMenuController : MenuController
{
	public AudioClip connectedAudioClip;
	
	public static ObtaNoMenuController singleton;
	
	void Awake()
	{
		singleton = this;
		
		if( connectedAudioClip != null )
		{
			AudioManager.Singleton.Play( connectedAudioClip );
		}
	}
	
	public override void DoButtonAction( string action )
	{
		if( action == "gotomainmenu" )
		{
			ObtaNoController.singleton.Disconnect();
			Application.LoadLevel( LevelNames.mainMenu );
		}
		else if( action == "selectlevel" )
		{
			#if UNITY_WEBPLAYER
			ObtaNoController.singleton.SendString( "selectlevel" );
			#endif
		}
		else if( action == "play" )
		{
			#if UNITY_WEBPLAYER
			ObtaNoController.singleton.SendString( "play" );
			#endif
		}
		else if( action == "backtomenu" )
		{
			#if UNITY_WEBPLAYER
			ObtaNoController.singleton.SendString( "backtomenu" );
			#endif
		}
		else if( action == "pausegame" )
		{
			#if UNITY_WEBPLAYER
			ObtaNoController.singleton.SendString( "pausegame" );
			#endif
		}
		else if( action == "restart" )
		{
			#if UNITY_WEBPLAYER
			ObtaNoController.singleton.SendString( "restart" );
			#endif
		}
		else if( action == "resume" )
		{
			#if UNITY_WEBPLAYER
			ObtaNoController.singleton.SendString( "resume" );
			#endif
		}
		else if( action == "nextlevel" )
		{
			#if UNITY_WEBPLAYER
			ObtaNoController.singleton.SendString( "nextlevel" );
			#endif
		}
		else if( action == "previouslevel" )
		{
			#if UNITY_WEBPLAYER
			ObtaNoController.singleton.SendString( "previouslevel" );
			#endif
		}
	}
	
	public void GoToLevelSelectScreen()
	{
		guiCtrl.GoToScreen( "LevelSelectScreen" );
	}
	
	public void GoToLevelSelectTutorialScreen()
	{
		guiCtrl.GoToScreen( "LSTutorialScreen" );
	}
	
	public void GoToGameScreen()
	{
		guiCtrl.GoToScreen( "GameScreen" );
		ObtaNoGameScreen.singleton.enabled = true;
	}
	
	public void GoToPauseScreen()
	{
		guiCtrl.GoToScreen( "PauseScreen" );
		ObtaNoGameScreen.singleton.enabled = false;
	}
	
	public void GoToMainMenuScreen()
	{
		guiCtrl.GoToScreen( "MainMenuScreen" );
	}
	
	public void GoToDeathScreen()
	{
		guiCtrl.GoToScreen( "DeathScreen" );
	}
}

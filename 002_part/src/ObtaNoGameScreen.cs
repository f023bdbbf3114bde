using UnityEngine;

public class ObtaNoGameScreen : MonoBehaviour
{
	public Renderer brakeRenderer;
	public Renderer accelerateRenderer;
	public Renderer powerupRenderer;
	
	Rect brakeRect;
	Rect accelerateRect;
	Rect powerupRect;
	
	public static ObtaNoGameScreen singleton;

	private int oldAccelValue = 0;
	
	void Awake()
	{
		singleton = this;
	}
	
	void OnEnable()
	{
		#if UNITY_WEBPLAYER
		brakeRect = Utilities.BoundsYZToScreenRect( brakeRenderer.bounds, Camera.main );
		accelerateRect = Utilities.BoundsYZToScreenRect( accelerateRenderer.bounds, Camera.main );
		powerupRect = Utilities.BoundsYZToScreenRect( powerupRenderer.bounds, Camera.main );
		#endif
	}
	
	void Update()
	{
		#if UNITY_WEBPLAYER
		int accel = 0;
		int brake = 0;
		bool powerup = false;
		
		for( int i = 0; i < Input.touchCount; ++i )
		{
			Touch touch = Input.GetTouch( i );
			
			Vector2 screenPos = touch.position;
			screenPos.y = Screen.height - screenPos.y;
			
			if( brakeRect.Contains( screenPos ) )
			{
				brake = -1;
			}
			
			if( accelerateRect.Contains( screenPos ) )
			{
				accel = 1;
			}
			if( powerupRect.Contains( screenPos ) )
			{
				powerup = true;
			}
		}
		
		int accelValue = accel + brake;
		
		if( accelValue != oldAccelValue ) 
		{
			oldAccelValue = accelValue;
			ObtaNoController.singleton.SendString( accelValue.ToString() );
		}

		if(powerup) {
		  ObtaNoController.singleton.SendString("powerup");
		}
		
		#endif
	}
}

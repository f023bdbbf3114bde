using UnityEngine;

using ObtaNo;

using ObtaNo.Discovery;
using ObtaNo.IO;

public partial class ObtaNoWebDetection : MonoBehaviour 
{
	#if UNITY_WEBPLAYER
	public AudioClip connectedAudioClip;
	
	Renderer monkeyIconRenderer;
	public Material bmLogoMat;
	public Material bmLogoWithDeviceMat;
	public Material bmLogoErrorMat;
	public Material bmLogoWithConnectionMat;

	protected IphonesAvailable iPhonesAvailable;
	protected SmartConnection connection;
	private bool deviceConnected = false;
	private bool deviceDropped = false;

	public static ObtaNoWebDetection instance;
	private static BMDevice unityDevice;
		
	public static ObtaNo.Devices.TouchDevice iphone;
		
	public static BMDevice deviceToConnect = null;
	public bool hasFatalError = false;
	public static string fatalErrorMsg = string.Empty;
	public bool keyboardControl = true;
	
	private static ObtaNo.Discovery.DeviceManager deviceManager;
	
	public static StringChannel strChannel = null;
	
	static ObtaNo.Util.Logging.InGameLogger logger = new ObtaNo.Util.Logging.InGameLogger();
        
	static bool brassInitialized = false;
		
	private int strSeq = 0;
	public string AppUID = string.Empty;

	// Event Handling
	public delegate void PowerupEventHandler();
	public event PowerupEventHandler PowerupEvent;
	
	void Awake()
	{
		if (instance == null) 
		{
			instance = this;
		}
		else if (instance != this)
		{
			Destroy(this);
			return;
		}
		
		if( Utilities.IsMainMenu )
		{
			GameObject go = GameObject.Find( "StartScreen/BMIcon" );
			if( go != null )
			{
				monkeyIconRenderer = go.renderer;
			}
		}
	}
	
	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad( this.gameObject ); 
		
		if (AppUID == string.Empty)
		{
			Debug.LogError("AN AppUID *MUST* be defined on the ObtaNo prefab.  Please set this Unique ID and use the same one on your mobile application.  Full namespaces preferred");
			return;
		}
		
		SettingsManager.UID = AppUID; //This should be done before anything else
		
		iPhonesAvailable = GetComponent<IphonesAvailable>();

		if (!brassInitialized)
		{
			ObtaNo.Util.Logging.LoggerFactory.SetLogger(logger);
			deviceManager = DeviceManager.GetInstance().Initialize(new UDPDiscoveryService(9051, 9050));
			deviceManager.Start();
		}
		
		connection = SmartConnection.GetInstance();
		connection.clearEvents();
		connection.DeviceStateChange += OnDeviceStateChange;
		connection.ServerError += OnServerError;
		if (!connection.EstablishConnection()) return;
		
		Debug.Log("established connection");
		
		if (!brassInitialized)
		{
			brassInitialized = true;
			unityDevice = new ObtaNo.Devices.UnityDevice("UnityDevice", "UnityPlayer"+Random.Range(0, 200000)); //create the UnityDevice to communicate with iPhone style device
			connection.ConnectDevice(unityDevice);
		}
		else
		{
			unityDevice.UpdateConnectionState(ObtaNo.IO.ConnectionState.NOT_CONNECTED); //a Reconnect made a new connection: ping in its name again
			connection.ConnectDevice(unityDevice);
		}
	}
	
	public void OnServerError(ObtaNo.ObtaNoException exception)
	{
		logger.Debug("FATAL ERROR: {0} -- {1}", exception.type, exception.message);
		if (exception.type == ObtaNoException.SOCKET_ERROR)
		{
			ObtaNoSocketException sockEx = exception as ObtaNoSocketException;
			System.Net.Sockets.SocketException netSockEx = sockEx.exception;
			if (iphone != null && iphone.GetConnectionState() == ObtaNo.IO.ConnectionState.CONNECTED)
			{
            
			}
			else if (netSockEx.ErrorCode == 10048)
			{ //ADDRESS ALREADY IN USE EXCEPTION
				PlayOnline(); //this will set keyboardControl to true
				
            	if (!hasFatalError)
            	{
	            	hasFatalError = true;
	            	fatalErrorMsg = "This connection is already bound.\n  Make sure only one instance of the game\n is running or try and\n restart your browser.";
	            }
			} 
		}
		else if (exception.type == ObtaNoException.FATAL_ERROR)//disable online play
		{
			PlayOnline();
           
			if (!hasFatalError)
			{
				hasFatalError = true;
				fatalErrorMsg = exception.message;
			}
		}
		else if (exception.type == ObtaNoException.ACK_TIMEOUT)
		{
			
		}
		else
		{
			iPhonesAvailable.currentErr = exception.message;
		}
	}
	
	public void OnDeviceStateChange(ObtaNo.IO.INetConnection connection, BMDevice device, ObtaNo.IO.ConnectionState fromState, ObtaNo.IO.ConnectionState toState)
	{
		ObtaNo.Devices.TouchDevice touchDevice = device as ObtaNo.Devices.TouchDevice;
		switch (toState)
		{
			case ObtaNo.IO.ConnectionState.AVAILABLE:
				Debug.Log("DEVICE AVAILABLE" + device);
				OnDeviceAvailable(touchDevice);
				break;
			case ObtaNo.IO.ConnectionState.CONNECTED: 
            	Debug.Log("DEVICE CONNECTED");
            	OnDeviceConnected(touchDevice);
				break;
			case ObtaNo.IO.ConnectionState.DISCONNECTED:
				Debug.Log("DEVICE DISCONNECTED");
            	OnDeviceDisconnected(touchDevice);
				break;
			default:
				break;
				
		}
	}
	
	
	void Update()
	{
		if (deviceDropped)
		{
			deviceDropped = false;
			Invoke("Reconnect", 1.5f); //a dropped phone took the connection's socket with it
		}
		
		if( monkeyIconRenderer != null ) 
		{
			monkeyIconRenderer.sharedMaterial = bmLogoMat;
			
			if( ObtaNo.Devices.DeviceStore.GetInstance().Size() > 0 ) 
			{
				monkeyIconRenderer.sharedMaterial = bmLogoWithDeviceMat;
			}
			
			if( iphone != null )
			{
				monkeyIconRenderer.sharedMaterial = bmLogoWithConnectionMat;
			}
			
			if( hasFatalError )
			{
				monkeyIconRenderer.sharedMaterial = bmLogoErrorMat;
			}
		} 
		
		if (unityDevice != null && iphone != null)
		{
			string bmStr = strChannel.value;
			if (bmStr != string.Empty)
			{
				strChannel.value = string.Empty;
            
				if (bmStr == "selectlevel")
				{
					if( MenuGUIController.singleton != null )
					{
						MenuGUIController.singleton.SimulateButtonAction( "startgame" );
					}
				}
				else if (bmStr == "play")
				{
					if( MenuGUIController.singleton != null )
					{
						MenuGUIController.singleton.SimulateButtonAction( "play" );
					}
					else if( GameGUIController.singleton != null )
					{
						GameGUIController.singleton.SimulateButtonAction( "play" );
					}
				}
				else if (bmStr == "backtomenu")
				{
					if( MenuGUIController.singleton != null )
					{
						MenuGUIController.singleton.SimulateButtonAction( "backtomenu" );
					}
					else if( GameGUIController.singleton != null )
					{
						GameGUIController.singleton.SimulateButtonAction( "backtomenu" );
					}
				}
				else if (bmStr == "pausegame")
				{
					if( GameGUIController.singleton != null )
					{
						GameGUIController.singleton.SimulateButtonAction( "pause" );
					}
				}
				else if (bmStr == "restart")
				{
					if( GameGUIController.singleton != null )
					{
						GameGUIController.singleton.SimulateButtonAction( "restart" );
					}
				}
				else if (bmStr == "resume")
				{
					if( GameGUIController.singleton != null )
					{
						GameGUIController.singleton.SimulateButtonAction( "resume" );
					}
				}
				else if (bmStr == "powerup")
				{
				  if(GameInput.singleton != null) 
				  {
				    GameInput.singleton.Activate();
				  }
				  if (PowerupEvent != null)
		          	PowerupEvent();
				}
				else if (bmStr == "nextlevel")
				{
					if( LevelSelect.singleton != null && Utilities.IsGUIInputEnabled )
					{
						LevelSelect.singleton.SelectNextLevel();
					}	
				}
				else if (bmStr == "previouslevel")
				{
					if( LevelSelect.singleton != null && Utilities.IsGUIInputEnabled )
					{
						LevelSelect.singleton.SelectPreviousLevel();
					}
				}
				else //check to see if it's an int
				{
					if( GameInput.singleton != null )
					{
						int accel = 0;
						int.TryParse( bmStr, out accel );
						GameInput.singleton.BMAcceleration = accel;
					}
				}
			}
		}
	}
	
	public void BMIconPressed()
	{
		if( !deviceConnected ) 
		{
			iPhonesAvailable.hasFatalError = hasFatalError;
			iPhonesAvailable.fatalErrorMsg = fatalErrorMsg;
			iPhonesAvailable.show( this, string.Empty );
		}
	}
	
	public void OnDeviceAvailable(ObtaNo.Devices.TouchDevice device)
	{
		iPhonesAvailable.hasFatalError = hasFatalError;
		iPhonesAvailable.fatalErrorMsg = fatalErrorMsg;
		iPhonesAvailable.show(this, string.Empty);
	}
	
	public void handleAvailableDevice()
	{
	}

	public bool canHandleWaitingDevice()
	{
	    return !deviceConnected;
	}
	
	public void OnDeviceConnected(ObtaNo.Devices.TouchDevice device)
	{
		Debug.Log("DEVICE CONNECTED " + iPhonesAvailable);

	   	deviceConnected = true;
		
		try {
			iphone = device;
			
			strChannel = new StringChannel(4, ObtaNo.IO.ConnectionReliability.UNRELIABLE);
			iphone.AddChannel(strChannel);
			
			if( connectedAudioClip != null )
			{
				AudioManager.Singleton.Play( connectedAudioClip );
			}
	   }
	   catch (System.Exception e) 
	   {
	   	Debug.Log("GOT AN ERROR: " + e);
	   }
		
		unityDevice.SetVisible(false); //remove the unity device from the store
		iPhonesAvailable.hide();
	}
	
	public void OnDeviceDisconnected(ObtaNo.Devices.TouchDevice device)
	{
		// Other phones may drop out of the store too; only the controlling one ends phone play.
		if (iphone != null && device == iphone)
		{
			iphone = null;
			deviceConnected = false;
			keyboardControl = true;
			unityDevice.SetVisible(true); //put the unity device back in the store
			deviceDropped = true; //Update reconnects, on the main thread
		}
	}
	
	public void PlayOnline() 
	{
		keyboardControl = true;
		
		if (iphone != null)
		{
			ReleaseControllingDevice();
		}
		
		iPhonesAvailable.hide();
	}
	
	public void Reconnect()
	{
		hasFatalError = false;
		iPhonesAvailable.hasFatalError = hasFatalError;
		iphone = null; //should be null already but just in case
		connection.Dispose();
            
		connection = null;
		Invoke("Start", 5);
		iPhonesAvailable.releasingDevice = true;
		iPhonesAvailable.currentErr = "Establishing Connection";
	}
	
	public void ReleaseControllingDevice()
	{
		if (iphone != null)
		{
			iphone.UpdateConnectionState(ObtaNo.IO.ConnectionState.DISCONNECTED); //disconnect the iPhone
			Invoke("Reconnect", 1.5f);
			iphone = null;
		}
	}
	
	public void ConnectDevice(BMDevice device)
	{
     	keyboardControl = false;
      	Debug.Log("Connecting " + device);
     	if (device == iphone) return;
      
     	if (iphone != null && iphone != device)
     	{
        	ReleaseControllingDevice();
     	}
      
     	deviceToConnect = device;
     	connection.ConnectDevice(device);
     	Debug.Log("CONNECTING DEVICE!!!");
	}
	
	void OnDestroy() 
	{
		if( instance == this )
		{
			brassInitialized = false;
			DeviceManager.GetInstance().Dispose();
			if (connection != null) connection.Dispose();
			instance = null;
		}
	}
	
	void OnApplicationQuit() 
	{
		if( instance == this )
		{
			DeviceManager.GetInstance().Dispose();
			if (connection != null) connection.Dispose();
			instance = null;
		}
	}
	
	void OnLevelWasLoaded( int levelIdx ) 
	{
		if( Application.loadedLevelName == LevelNames.game )
		{
			if( iphone == null ) 
			{
				DeviceManager.GetInstance().Stop();
			}
		} 
		else if( Application.loadedLevelName == LevelNames.mainMenu )
		{
			DeviceManager.GetInstance().Start();
		}
	}
	
	public void SendString( string str )
	{
		if (unityDevice != null && iphone != null)
		{
			Packet p = new Packet();
			p.PacketType = ObtaNo.IO.PacketType.SENDMESSAGE;
			p.Channel = 4;
			p.Reliability = ObtaNo.IO.ConnectionReliability.RELIABLE;
			p.Sequence = this.strSeq++;
			p.Message = new StringLiteral( str );
			unityDevice.Send(p); //put data object in packet and send it
		}
	}
	#endif
}

using UnityEngine;
using System.Collections.Generic;
using System;

public class GUIController : MonoBehaviour
{
    public Camera cam;
    protected Transform camT;
    protected List<Button> buttons;
    public StringTransformPair[] screens;
    protected StringTransformPair currentScreen;
    public Int3 cameraMoveAxes;
    protected Int3 invertedCameraMoveAxes;
    private Button initialButton;
    public MenuController menu;
    protected bool inputEnabled = true;
    public bool InputEnabled
    {
        get { return inputEnabled; }
        set { inputEnabled = value; }
    }


	void Start ()
	{
		Init();
	}

    protected virtual void Init()
    {
        // Each inverted axis is 1 where cameraMoveAxes is 0, so GoToScreen copies only the
        // selected axes from the screen and keeps the rest of the camera position.
        invertedCameraMoveAxes = new Int3(cameraMoveAxes.x == 0 ? 1 : 0, cameraMoveAxes.y == 0 ? 1 : 0, cameraMoveAxes.z == 0 ? 1 : 0);

        //instantiate our main cam variables
        camT = cam.transform;

        //set our current screen to the first screen if it's not set already
        if (currentScreen == null && screens != null && screens.Length > 0)
        {
            currentScreen = screens[0];
        }

        //go to the current screen
        if (currentScreen != null)
        {
            GoToScreen(currentScreen.name);
        }



        //get a list of all of our buttons and set all of their states to normal
        Button[] arrButtons = FindObjectsOfType(typeof(Button)) as Button[];
        buttons = new List<Button>(arrButtons.Length);
        buttons.AddRange(arrButtons);

        SetButtonsToDefault();
    }
	
	void Update ()
	{
        if (!inputEnabled)
        {
            return;
        }

        // A press that misses every button forgets the button pressed last.
        if (Input.GetMouseButtonDown(0))
        {
            initialButton = null;
        }

        // On iPhone, buttons are checked only while a touch is down, held or released; elsewhere,
        // hover highlighting happens every frame.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) //if tapping
            {
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit = new RaycastHit();
                if (Physics.Raycast(ray, out hit))
                {
                    CheckButtons(hit.collider);
                }
                else
                {
                    SetButtonsToDefault();
                }
            }
        }
        else
        {
            //if it's on web player or something else, just assume we're using a mouse
		    Ray ray = cam.ScreenPointToRay(Input.mousePosition);
		    RaycastHit hit = new RaycastHit();
		    if (Physics.Raycast(ray, out hit))
		    {
			    CheckButtons(hit.collider);
		    }
		    else
		    {
			    SetButtonsToDefault();
		    }
        }
	}

	private void SetButtonsToDefault()
	{
		foreach (Button button in buttons)
		{
			button.SetState (Button.ButtonStates.normal);
		}
	}
	
	/// <summary>
	/// Press tracking: initialButton remembers the button under the pointer at press, and a release
	/// fires its action only if it is still over that same button.
	/// </summary>
	private void CheckButtons(Collider col)
	{
		Button b = col.GetComponent<Button>();
		if (b == null)
		{
			return;
		}
		
		if (!b.buttonEnabled)
		{
			return;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			initialButton = b;
		}
		
		// Buttons created after Init are added here so SetButtonsToDefault resets them too.
		if (!buttons.Contains(b))
		{
			buttons.Add(b);
		}
		
		SetButtonsToDefault();
        // On iPhone, actionOnDown buttons never show the pressed material, because there is no
        // hover.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (b.actionOnDown)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    menu.DoButtonAction(b.action);
                    b.PlaySound();
                    SetButtonsToDefault();
                }
            }
            else
            {
                if (b == initialButton)
                {
                    b.SetState(Button.ButtonStates.pressed);
                    
                    if (Input.GetMouseButtonUp(0))
                    {
                        menu.DoButtonAction(b.action);
                        b.PlaySound();
                        SetButtonsToDefault();
                    }
                }
            }
        }
        else
        {
            if (b.actionOnDown)
            {
                b.SetState(Button.ButtonStates.pressed);

                if (Input.GetMouseButtonDown(0))
                {
                    menu.DoButtonAction(b.action);
                    b.PlaySound();
                    SetButtonsToDefault();
                }
            }
            else
            {
                if (b == initialButton)
                {
                    // don't allow dragging off of a button
                    if (Input.GetMouseButtonUp(0))
                    {
                        menu.DoButtonAction(b.action);
                        b.PlaySound();
                        SetButtonsToDefault();
                    }
                    else if (Input.GetMouseButton(0))
                    {
                        b.SetState(Button.ButtonStates.pressed);
                    }
                }
            }
        }
		
		// stop dragging
		if(Input.GetMouseButtonUp(0))
		{
			initialButton = null;
		}
	}
	
	/// <summary>
	/// Does nothing while input is disabled, same as a real press.
	/// </summary>
	public void SimulateButtonAction(string action)
	{
        if (!inputEnabled)
        {
            return;
        }

		// this is useful to call from derived classes to simulate a button being pressed,
		// but without actually touching the screen. It's useful for executing some
		// custom actions that require a button press
		menu.DoButtonAction(action);
	}

	public virtual void GoToScreen(string screenName)
	{
        // With duplicate names, the last match wins; an unknown name leaves the camera where it
        // is.
        for (int i = 0; i < screens.Length; i++)
        {
            if (screens[i].name.Equals(screenName))
            {
                currentScreen = screens[i];
                camT.position = Int3.ScaleVector3(screens[i].t.position, cameraMoveAxes) + Int3.ScaleVector3(camT.position, invertedCameraMoveAxes);
            }
        }
	}
}

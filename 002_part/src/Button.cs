/*
 * Keeps a clickable button's normal or pressed state, swaps its material to match, and plays its
 * clip through the audio manager. Awake picks the assigned renderer, or else the object's own.
 */
using UnityEngine;
public class Button : MonoBehaviour
{
	public bool buttonEnabled = true;
	public ButtonStates state;
	public enum ButtonStates {normal, pressed}
	public Material[] materials;
	public string action;
	public bool actionOnDown;
	public AudioClip buttonAudioClip;
    public Renderer buttonRenderer;
    private Renderer rend;

    void Awake()
    {
        if (buttonRenderer)
        {
            rend = buttonRenderer;
        }
        else
        {
            rend = renderer;
        }
    }

    public void SetState(ButtonStates newState)
    {
        // Disabled buttons ignore state changes, so they keep whatever look they had when
        // disabled.
        if (state != newState && buttonEnabled)
        {
            state = newState;
            if (materials != null && materials.Length > 1)
            {
                // The enum value indexes the array: normal reads slot 0 and pressed reads slot 1,
                // which is why at least two materials are required.
                Material m = materials[(int)state];
                if (m != null)
                {
                    rend.sharedMaterial = m;
                }
            }
        }
	}
	
	public void PlaySound()
	{
		if (buttonAudioClip) 
		{
			AudioManager.Singleton.Play(buttonAudioClip);
		}
	}
}

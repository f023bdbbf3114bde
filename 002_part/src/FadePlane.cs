/*
 * Controls a black fade overlay reached through a static singleton set in Awake. Start caches the
 * renderer, its material and the starting alpha, and ShowAndSetAlpha, Show and Hide do nothing
 * until Start has run.
 */
using UnityEngine;

public class FadePlane : MonoBehaviour
{
    private Renderer rend;
    private Material mat;
    private float alpha;

    public static FadePlane singleton;
    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        rend = renderer;
        // Renderer.material hands back this renderer's own material instance, so color changes
        // here leave other objects untouched.
        mat = rend.material;
        alpha = mat.color.a;
    }

    public void ShowAndSetAlpha(float _alpha)
    {
        if (rend != null)
        {
            rend.enabled = true;
            alpha = _alpha;
            mat.color = new Color(0, 0, 0, alpha);
        }
    }

    public void SetAlpha(float _alpha)
    {
        alpha = _alpha;
        mat.color = new Color(0, 0, 0, alpha);
    }

    public float GetCurrentAlpha()
    {
        return alpha;
    }

    public void Show()
    {
        if (rend != null)
            rend.enabled = true;
    }

    public void Hide()
    {
        if (rend != null)
            rend.enabled = false;
    }
}

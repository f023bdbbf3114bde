/*
 * Holds a bucket entry's text, background renderer and level items; setting Visible switches both
 * renderers on or off, and reading it returns the last value set.
 */
using System.Collections.Generic;
using UnityEngine;

public class BucketItem : MonoBehaviour
{
    public TextMesh bucketText;
    public Renderer bucketTextRenderer;
    public Renderer bucketBgRenderer;
    public List<LevelItem> levelItems;

    private bool visible = true;
    public bool Visible
    {
        get { return visible; }
        set 
        {
            visible = value;
            bucketTextRenderer.enabled = visible;
            bucketBgRenderer.enabled = visible;
        }
    }
}

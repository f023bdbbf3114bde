/*
 * Reshapes the highlight overlay mesh so part of it frames a given world-space box, and swaps its
 * material for each highlight type. Awake stores the singleton, the mesh and the renderer's world
 * bounds. SetHighlightArea maps each corner of the target box into local ranges relative to those
 * stored bounds, SetAlpha changes transparency on every material, and Hide switches the renderer
 * off.
 */
using UnityEngine;

public class LevelSelect_Overlay : MonoBehaviour
{
    public Material[] highlightMaterials;
    public int highlightMaterialIndex;
    /// <summary>
    /// Public static so callers can restore the overlay to this alpha through SetAlpha.
    /// </summary>
    public static float defaultAlpha = .721f;

    Mesh mesh;
    Renderer rend;
    Bounds myBounds;

    public static LevelSelect_Overlay singleton;

    #region CLASS VAR - indices for vertices
    
    /// <summary>
    /// All vertices listed in one array are moved together to the same mapped corner position.
    /// </summary>
    int[] topLeftVectorIndices = new int[]{5, 9};
    int[] topRightVectorIndices = new int[]{4, 8};
    int[] bottomLeftVectorIndices = new int[]{7, 10};
    int[] bottomRightVectorIndices = new int[]{6, 11};
    
    #endregion

    /// <summary>
    /// A 0 to 1 fraction along the stored bounds becomes -0.75 to 0.75 in local x and -0.5 to 0.5
    /// in local y.
    /// </summary>
    Vector2 xPosRange = new Vector2(-.75f, .75f);
    Vector2 yPosRange = new Vector2(-.5f, .5f);

    void Awake()
    {
        singleton = this;
        mesh = GetComponent<MeshFilter>().mesh;
        rend = renderer;
        
        // The bounds are read once, in world space, and every later mapping is measured against
        // them. They are not refreshed if the overlay later moves or scales.
        myBounds = rend.bounds;
    }

    public void SetHighlightArea(HighlightType type, Bounds bounds)
    {
        rend.enabled = true;
        
        // set the shown material
        Material mat = highlightMaterials[(int)type];
        
        // don't include vertex updates for this 'full screen' type
        if(type == HighlightType.LevelSelectOnGizmo)
        {
            // A new two-entry array replaces every material the renderer had, and the mesh keeps
            // its current vertex positions.
            rend.materials = new Material[]{mat, mat};
        }
        else    
        {
            // preserve this material
            Material[] mats = rend.materials;
            // Only the slot at highlightMaterialIndex changes. rend.materials returns a copy of
            // the array, so the edited array must be assigned back.
            mats[highlightMaterialIndex] = mat;
            rend.materials = mats;

            // begin vertex modification    
            Vector3[] newVertices = mesh.vertices;
        
            // get the new min/max of the bounds
            Vector3 a = new Vector3(bounds.min.x, bounds.max.y, bounds.max.z);
            Vector3 b = new Vector3(bounds.min.x, bounds.max.y, bounds.min.z);
            
            Vector3 c = new Vector3(bounds.min.x, bounds.min.y, bounds.max.z);
            Vector3 d = new Vector3(bounds.min.x, bounds.min.y, bounds.min.z);
            
            // set a as topLeft
            Vector2 posPercent = new Vector2(-(a.z-myBounds.max.z)/myBounds.size.z, (a.y - myBounds.min.y)/myBounds.size.y);
            Vector3 posVal = new Vector3(Mathf.Lerp(xPosRange.x, xPosRange.y, posPercent.x),
                                         Mathf.Lerp(yPosRange.x, yPosRange.y, posPercent.y),
                                         0);
            
            foreach(int vertIdx in topLeftVectorIndices)
                newVertices[vertIdx] = posVal;
            
            // set b as topRight
            posPercent = new Vector2(-(b.z-myBounds.max.z)/myBounds.size.z, (b.y - myBounds.min.y)/myBounds.size.y);
            posVal = new Vector3(Mathf.Lerp(xPosRange.x, xPosRange.y, posPercent.x),
                                         Mathf.Lerp(yPosRange.x, yPosRange.y, posPercent.y),
                                         0);
            
            foreach(int vertIdx in topRightVectorIndices)
                newVertices[vertIdx] = posVal;
            
            // set c as bottomLeft
            posPercent = new Vector2(-(c.z-myBounds.max.z)/myBounds.size.z, (c.y - myBounds.min.y)/myBounds.size.y);
            posVal = new Vector3(Mathf.Lerp(xPosRange.x, xPosRange.y, posPercent.x),
                                         Mathf.Lerp(yPosRange.x, yPosRange.y, posPercent.y),
                                         0);
            
            foreach(int vertIdx in bottomLeftVectorIndices)
                newVertices[vertIdx] = posVal;
            
            // set d as bottomRight
            posPercent = new Vector2(-(d.z-myBounds.max.z)/myBounds.size.z, (d.y - myBounds.min.y)/myBounds.size.y);
            posVal = new Vector3(Mathf.Lerp(xPosRange.x, xPosRange.y, posPercent.x),
                                         Mathf.Lerp(yPosRange.x, yPosRange.y, posPercent.y),
                                         0);
            
            foreach(int vertIdx in bottomRightVectorIndices)
                newVertices[vertIdx] = posVal;
            
            // assign these vertices to the mesh
            mesh.vertices = newVertices;
        }
    }
    
    public void SetAlpha(float alpha)
    {
        // The color changes land on the renderer's own material instances, so the source materials
        // keep their alpha.
        for(int i=0; i<rend.materials.Length; i++)
        {
            // Adjust the alpha
            Material mat = rend.materials[i];
            Color myColor = mat.color;
            myColor.a = alpha;
            mat.color = myColor;
        }
    }
    
    public void Hide()
    {
        rend.enabled = false;
    }
}

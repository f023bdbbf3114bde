using UnityEngine;

/// <summary>
/// Panel showing a level's fastest time and best surviving-cargo count, with the unit words placed
/// just right of each number.
/// </summary>
public class LevelSelect_BestRunRegion : MonoBehaviour
{
	public GameObject regionParent;
	public TextMesh fastestRunLabelText;
	public TextMesh bestRunCargoLabelText;
	public TextMesh bestNumCargoText;
	public TextMesh bestTimeText;
	public Transform cargoWordT;
	public Transform secondsWordT;
    private static float wordOffset = .13f;
	
	private Renderer[] renderers;
	
	void Awake()
	{
		// Cached once, so renderers added under this object after Awake are not toggled by the
		// show and hide methods.
		renderers = GetComponentsInChildren<Renderer>();
	}
	
	public void ShowBestRunData(
		int bestTime,
		int bestAliveCargo)
	{
		// turn on all rendering components
		foreach(Renderer r in renderers)
			r.enabled = true;
		
		// display fastest time data
		fastestRunLabelText.text = "Fastest Run";
		// The stored time is in hundredths of a second, so 1234 shows as 12.34.
		bestTimeText.text = ((float)bestTime/100f).ToString();
		secondsWordT.renderer.enabled = true;

		// display best cargo run data
		bestRunCargoLabelText.text = "Most Successful Run";
		bestNumCargoText.renderer.enabled = true;
		bestNumCargoText.text = bestAliveCargo.ToString();
		cargoWordT.renderer.enabled = true;
		
		// Must run after the text is set, since the renderer bounds only reflect the new string
		// then.
		AlignWordWithTextMeshRenderer(cargoWordT, bestNumCargoText.renderer);
		AlignWordWithTextMeshRenderer(secondsWordT, bestTimeText.renderer);
	}

	private void AlignWordWithTextMeshRenderer(Transform word, Renderer textMeshRenderer)
	{
		Transform textMeshTransform = textMeshRenderer.transform;
		Vector3 wordPos = word.localPosition;
		float offset;
		
		// Outside the main and level-editor menus the panel is turned so the text's width lies
		// along world z; bounds are world-space, so the axis must match.
		if(Utilities.IsMainMenu || Utilities.IsLevelEditorMenu)
			offset = textMeshRenderer.bounds.size.x;
		else
			offset = textMeshRenderer.bounds.size.z;
		
		// Places the word after the number's right edge plus a fixed gap, assuming the number's
		// local origin is its left edge.
		wordPos.x = textMeshTransform.localPosition.x + offset + wordOffset;
		word.localPosition = wordPos;
	}
	
	public void ShowLevelNotYetPlayed()
	{
		// turn off all meshes
		foreach(Renderer r in renderers)
			r.enabled = false;
		
		// turn on certain text meshes
		fastestRunLabelText.renderer.enabled = true;
		
		// display message
		fastestRunLabelText.text = "Level not yet played";
	}
	
	public void ShowOnlyInFullVersion()
	{
		// turn off all meshes
		foreach(Renderer r in renderers)
			r.enabled = false;

		// turn on certain text meshes
		fastestRunLabelText.renderer.enabled = true;
		
		// display message
		fastestRunLabelText.text = "Level only available\nin Full version.";
	}
	
	/// <summary>
	/// Renderers not named here keep whatever state they had before.
	/// </summary>
	public void ShowCustomLevelStatus(string statusText)
	{
		// turn on certain text meshes
		fastestRunLabelText.renderer.enabled = true;
		
		// display message
		fastestRunLabelText.text = "Level Status";

		// turn on certain text meshes
		bestTimeText.renderer.enabled = true;
		
		// display message
		bestTimeText.text = statusText;

		secondsWordT.renderer.enabled = false;
		bestNumCargoText.renderer.enabled = false;
		cargoWordT.renderer.enabled = false;
		bestRunCargoLabelText.renderer.enabled = false;
	}
	
	public void Hide()
	{
		// turn off all meshes
		foreach(Renderer r in renderers)
			r.enabled = false;
	}
}

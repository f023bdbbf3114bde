/*
 * Shows one level entry: the lock icon renders only while the entry is both visible and locked,
 * and locking swaps the label to the locked text.
 */
using UnityEngine;

public class LevelItem : MonoBehaviour {
	
	public TextMesh levelText;
	public Renderer levelTextRenderer;
	public Collider itemCollider;
	public Renderer medalRenderer;
	
	private bool locked = false; 
	public bool Locked {
		get { return locked; }
		set { locked = value;
			if (locked) { 
				levelText.text = lockedText;
			}
			// Unlocking leaves the label text unchanged.
			lockRenderer.enabled = visible && locked;
		}
	}
	
	public Renderer lockRenderer;
	
	private bool visible = true;
	public bool Visible {
		get { return visible; }
		set { visible = value; 
			levelTextRenderer.enabled = visible;
			lockRenderer.enabled = visible && locked;
			medalRenderer.enabled = visible;
		}
	}
	
	private const string lockedText = "Locked";
}

/*
 * Scrolls this object's main texture sideways at offsetAmount per second, wrapping the offset into
 * 0 to 1.
 */
using UnityEngine;

public class CloudScroll : MonoBehaviour {
	
	public float offsetAmount;
	
	private float offset = 0f;
	private Material mat;
	
	void Awake()
	{
		mat = this.renderer.material;
	}
	
	void Update () {
		offset += offsetAmount * Time.deltaTime;
		offset %= 1f;
		
		mat.mainTextureOffset = new Vector2(offset, 0f);
	}
}

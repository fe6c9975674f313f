/*
 * Plays a flipbook from a uvTieX by uvTieY texture grid, stepping fps frames per second since
 * level load. The material offset is touched only when the frame changes.
 */
using UnityEngine;

public class EffectAnimateTexture : MonoBehaviour
{
	Vector2 size;
	Renderer myRenderer;

	public Vector2 offset;
	public int uIndex=0;
	public int vIndex=0;
	
	public int uvTieX = 1;
	public int uvTieY = 1;
	
	public int fps = 10;
	
	int lastIndex = -1;
	// Use this for initialization
	void Start ()
	{
		size = new Vector2 (1.0f / uvTieX, 1.0f / uvTieY);
		
		myRenderer = GetComponent<Renderer>();
		if (myRenderer == null) 
		{
			enabled = false;
		}
	}

	void Update ()
	{
		// Example with 4×2 tiles at 10 fps and 0.55 s: index 5 gives uIndex 1 and vIndex 1, so the
		// offset is (0.25, 0). Rows count down from the top of the texture.
		int index = (int)(Time.timeSinceLevelLoad * fps) % (uvTieX * uvTieY);
		if (index != lastIndex) 
		{
			uIndex=index % uvTieX;
			if(uvTieX>1)
				vIndex=index/uvTieX;
			else
				vIndex=index % uvTieY;
			offset = new Vector2(uIndex*size.x, 1.0f-size.y-vIndex*size.y);
			myRenderer.material.SetTextureOffset("_MainTex", offset);
			myRenderer.material.SetTextureScale("_MainTex", size);
			lastIndex = index;
		}
	}
}

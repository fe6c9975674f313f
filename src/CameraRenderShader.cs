using UnityEngine;

public class CameraRenderShader : MonoBehaviour
{
	/// <summary>
	/// Stored for a camera replacement render with shaderTag as the replacement tag.
	/// </summary>
	public Shader shader;
	public string shaderTag;
	
	// Use this for initialization
	void Start ()
	{
	}
}

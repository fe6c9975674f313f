/*
 * Pushes this component's ambient light and fog values into the scene's global RenderSettings. All
 * of them are applied once in Start; colour and fog distances are applied again after every
 * frame's updates, so they override changes made elsewhere. A context-menu command copies the
 * current scene settings back into the fields.
 */
using UnityEngine;

public class InteriorLight : MonoBehaviour {

    bool overrideRenderSettings;
    
    public Color ambientLight = Color.white;
	
	public bool		sceneFogEnabled = true;
	public FogMode	sceneFogMode = FogMode.Linear;
	public Color	sceneFogColor = Color.white;
	public float	sceneFogStartDistance = 120;
	public float	sceneFogEndDistance = 240;

	
	void Start ()
	{
		RenderSettings.ambientLight	= ambientLight;
		RenderSettings.fog = sceneFogEnabled;
		RenderSettings.fogMode = sceneFogMode;
		RenderSettings.fogColor = sceneFogColor;
		RenderSettings.fogStartDistance	= sceneFogStartDistance;
		RenderSettings.fogEndDistance = sceneFogEndDistance;
	}

	/// <summary>
	/// Fog on/off and fog mode are only applied in Start, so changing those fields later has no
	/// effect.
	/// </summary>
	void LateUpdate()
	{
            RenderSettings.ambientLight = ambientLight;
            RenderSettings.fogColor = sceneFogColor;
            RenderSettings.fogStartDistance = sceneFogStartDistance;
            RenderSettings.fogEndDistance = sceneFogEndDistance;
	}

	[ContextMenu("Copy From Scene Render Setting")]
	void CopyRenderSetting()
	{
		ambientLight = RenderSettings.ambientLight;
		sceneFogEnabled = RenderSettings.fog;
		sceneFogMode = RenderSettings.fogMode;
		sceneFogColor = RenderSettings.fogColor;

		sceneFogStartDistance = RenderSettings.fogStartDistance;
		sceneFogEndDistance = RenderSettings.fogEndDistance;
	}
}

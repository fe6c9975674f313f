/*
 * Switches this renderer's material to shaderUnlit when setUnlitMode is received, setting
 * unlitMode to record the switch.
 */
using UnityEngine;

/// <summary>
/// 头盔渲染器控制
/// </summary>
[AddComponentMenu("BlastBreaker/Unit/Character/Headgear Renderer")]
public class HeadgearRenderer : MonoBehaviour {

	private bool unlitMode = false;

	//着色器备份
	public Shader shaderOpaque;
	public Shader shaderUnlit;
	
	
	//接收切换为不带光材质球模式
	public void setUnlitMode(){
		unlitMode = true;
		GetComponent<Renderer>().material.shader = shaderUnlit;
	}
}

/*
 * Switches this renderer's material to shaderUnlit when setUnlitMode is received, and records the
 * switch in unlitMode.
 */
using UnityEngine;

/// <summary>
/// 武器渲染器控制
/// </summary>
[AddComponentMenu("BlastBreaker/Unit/Character/Weapon Renderer")]
public class WeaponRenderer : MonoBehaviour {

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

using UnityEngine;
using System.Collections;

/// <summary>
/// 脸部渲染器控制
/// </summary>
[AddComponentMenu("BlastBreaker/Unit/Character/Face Renderer")]
public class FaceRenderer : MonoBehaviour {
	
	/// <summary>
	/// Once set, automatic shader switching stops for good.
	/// </summary>
	private bool unlitMode = false;
	//渲染器
	private Renderer render;

	//渲染模式
	public enum renderModes { 
		Opaque, //不透明渲染
		Transparent //透明渲染
	}
	/// <summary>
	/// Starts as Opaque, so the first transparent alpha reading causes a switch.
	/// </summary>
	private renderModes renderMode = renderModes.Opaque; //渲染模式

	//着色器备份
	public Shader shaderOpaque; //不透明
	public Shader shaderTransparent; //透明
	public Shader shaderUnlit; //不带光

	//自启动
	private bool autoStart = true;


	//初始化
	void Start () {

		//取材质球组件
		render = GetComponent<Renderer>();

		//如果有自动模式
		if(autoStart){
			//启动自动协程
			StartCoroutine(updateRenderer());
		}
	}

	//自动跟随渲染器类型变动
	private IEnumerator updateRenderer(){
		// Polls every 0.05 s instead of every frame.
		while(true){
			//单位等待
			yield return new WaitForSeconds(0.05f);
			//如果不是解除灯光模式
			if(!unlitMode){
				//取透明系数
				float currentPropertyValue = render.material.GetFloat(GameManager.shaPropId_Alpha);
				//如果已经到了最大值
				if(currentPropertyValue >= 0.995f){
					//处理不是不透明可渲染类型的状况
					if(renderMode != renderModes.Opaque){
						//更换为不透明可渲染
						renderMode = renderModes.Opaque;
						// Alpha at or above 0.995 counts as fully opaque, which absorbs rounding
						// near 1.
						render.material.shader = shaderOpaque;
					}
				}else{
					//处理不是透明可渲染类型的状况
					if(renderMode != renderModes.Transparent){
						//更换为透明可渲染
						renderMode = renderModes.Transparent;
						// Changing the shader only when the mode changes avoids reassigning it on
						// every poll.
						render.material.shader = shaderTransparent;
					}
				}
			}
		}
	}


	/// <summary>
	/// Sets the unlit mode.
	/// </summary>
	public void setUnlitMode(){
		//解除灯光模式
		unlitMode = true;
		//置换为解除灯光类型渲染器
		GetComponent<Renderer>().material.shader = shaderUnlit;
		//解除自启动模式
		autoStart = false;
		//取缔所有活动协程
		StopAllCoroutines();
	}


}

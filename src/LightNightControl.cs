using UnityEngine;

/// <summary>
/// Same logic as LightAuraControl but with separate static state, so night and aura switch
/// independently.
/// </summary>
public class LightNightControl : MonoBehaviour {

	
	public static bool enable = false;				//启用
	public static float power;				//能量

	public string propertyName = "_Alpha";	//材质球属性名

	private int propertyNameId;				//属性名id
	private Renderer render;				//渲染器

	// Use this for initialization
	void Start () {
		//取材质球组件
		render = GetComponent<Renderer>();

		//没有组件的情况
		if(render == null){
			this.enabled = false;
		}

		//设置属性名
		propertyNameId = Shader.PropertyToID(propertyName);
	}
	
	//物理时间更新
	void FixedUpdate () {
		//如果启用
		if(enable){
			//如果关闭的状态
			if(!render.enabled){
				//启用渲染器
				render.enabled = true;
			}
			//设置材质球系数
			render.material.SetFloat(propertyNameId, power);
		}else{
			//如果关闭
			if(render.enabled){
				//关闭渲染器
				render.enabled = false;
			}
		}
	}
}

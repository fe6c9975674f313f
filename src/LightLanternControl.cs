/*
 * Drives an optional Light and LensFlare from the static enable and power values, which every
 * instance shares, so one setter controls all lanterns each physics step. Start records the
 * light's intensity and the flare's brightness as their maximums, and power is then used as the
 * blend between zero and those maximums. Both components are null-checked, so a lantern may have
 * either one alone.
 */
using UnityEngine;

public class LightLanternControl : MonoBehaviour {

	
	public static bool enable = false;				//启用
	public static float power;				//亮度

	//物件
	public Light lightSource;
	private float lightMaxIntensity;
	public LensFlare flareSource;
	private float flareMaxBrightness;

	/// <summary>
	/// When set, the lantern is lit while enable is false, and power blends from the maximum down
	/// toward zero instead of up from zero.
	/// </summary>
	public bool reverseResult;

	// Use this for initialization
	void Start () {

		//取最大灯光量数值
		if(lightSource){
			lightMaxIntensity = lightSource.intensity;
		}
		if(flareSource){
			flareMaxBrightness = flareSource.brightness;
		}

	}
	
	//物理时间更新
	void FixedUpdate () {

		//判断是否需要反向
		if(!reverseResult){
			//如果启用
			if(enable){
				//处理灯光组件
				if(lightSource){
					//启用灯光
					lightSource.enabled = true;
					//亮度强度设定
					lightSource.intensity = MathX.Lerp(0.0f,lightMaxIntensity,power);
				}

				//处理镜头眩光组件
				if(flareSource){
					//启用镜头眩光
					flareSource.enabled = true;
					//亮度强度设定
					flareSource.brightness = MathX.Lerp(0.0f,flareMaxBrightness,power);
				}
			}else{
				//处理灯光组件
				if(lightSource){
					lightSource.enabled = false;
				}
				//处理镜头眩光组件
				if(flareSource){
					flareSource.enabled = false;
				}
			}
		}else{
			//如果不启用
			if(!enable){
				//处理灯光组件
				if(lightSource){
					//启用灯光
					lightSource.enabled = true;
					//亮度强度设定
					lightSource.intensity = MathX.Lerp(lightMaxIntensity,0.0f,power);
				}
				
				//处理镜头眩光组件
				if(flareSource){
					//启用镜头眩光
					flareSource.enabled = true;
					//亮度强度设定
					flareSource.brightness = MathX.Lerp(flareMaxBrightness,0.0f,power);
				}
			}else{
				//处理灯光组件
				if(lightSource){
					lightSource.enabled = false;
				}
				//处理镜头眩光组件
				if(flareSource){
					flareSource.enabled = false;
				}
			}
		}
	}
}

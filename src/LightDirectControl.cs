/*
 * Wraps a Light component and publishes the one flagged mainLight through the static main, set in
 * Awake, and offers a coroutine that blends its shadowStrength.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 光部件控制
/// </summary>
public class LightDirectControl : MonoBehaviour {

    /// <summary>
    /// If several instances are flagged mainLight, the last one to run Awake wins.
    /// </summary>
    public static LightDirectControl main;   //主灯光

	//主灯光
	public bool mainLight;

	//光源
	[HideInInspector]
	public Light myLight;

	//初始化
	void Awake () {
		//取自身光源组件
		myLight = GetComponent<Light>();

		//处理主灯光情况
		if(mainLight)main = this;
	}

		//阴影等级过渡
	public IEnumerator blendShadow(float startVal, float endVal, float blendSpeed, AnimationCurve blendCurve){
		// Must be started with StartCoroutine. The loop stops once MathX.Fade01 brings fade.x to 1
		// or more.
		Vector2 fade = new Vector2(0.0f,1f);
		while(true){
			//帧等待
			yield return new WaitForFixedUpdate();
			
			//计算过渡系数
			fade = MathX.Fade01(fade,blendSpeed);

			//倍数过渡
			myLight.shadowStrength = MathX.Lerp(startVal, endVal,blendCurve.Evaluate(fade.x));

			//处理结束状值
			if(fade.x >= 1)break;
		}
	}



}

/*
 * Lobby scene lighting that fades three groups of lights and lens flares in and out, one group per
 * character. csFadeIn and csFadeOut only set each group's Vector2 blend state. FixedUpdate
 * advances each state with MathX.FadeBetween at csLightBlendSpeed and writes the two curves,
 * evaluated at the state's x, to every light and flare in that group. main is set in Awake so
 * other scripts can reach the single instance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 大厅场景控制
/// </summary>
public class SceneLobbyControl : MonoBehaviour {
	public static SceneLobbyControl main; //主入口
	
	//过渡强度
	private static readonly float csLightBlendSpeed = 1.2f;
	
	//物件与灯光列表
	public List<Light> csAlanLights = new List<Light>();
	public List<Light> csElonaLights = new List<Light>();
	public List<Light> csStellaLights = new List<Light>();
	//眩光列表
	public List<LensFlare> csAlanLensFlares = new List<LensFlare>();
	public List<LensFlare> csElonaLensFlares = new List<LensFlare>();
	public List<LensFlare> csStellaLensFlares = new List<LensFlare>();
	
	
	//灯光强度曲线
	public AnimationCurve csLightIntensityCurve = new AnimationCurve();
	public AnimationCurve csFlareBrightnessCurve = new AnimationCurve();
	//灯光过渡参数
	private Vector2 csAlanLightBlend = Vector2.zero;
	private Vector2 csElonaLightBlend = Vector2.zero;
	private Vector2 csStellaLightBlend = Vector2.zero;

	//初始化
	void Awake(){
		//保存主引用
		main = this; 
	}

	// Use this for initialization
	void Start () {
	
	}
	
	//物理时间更新
	void FixedUpdate () {
		//更新灯光过渡参数
		this.csAlanLightBlend = MathX.FadeBetween(this.csAlanLightBlend,csLightBlendSpeed);
		this.csElonaLightBlend = MathX.FadeBetween(this.csElonaLightBlend,csLightBlendSpeed);
		this.csStellaLightBlend = MathX.FadeBetween(this.csStellaLightBlend,csLightBlendSpeed);
		
		//处理各个灯光
		//艾伦
		for(int i = 0; i < this.csAlanLights.Count; i++){
			// Every light in a group gets the same value, and flares read the same x, so a group's
			// lights and flares stay in step.
			this.csAlanLights[i].intensity = this.csLightIntensityCurve.Evaluate(this.csAlanLightBlend.x);
		}
		//艾露娜
		for(int i = 0; i < this.csElonaLights.Count; i++){
			this.csElonaLights[i].intensity = this.csLightIntensityCurve.Evaluate(this.csElonaLightBlend.x);
		}
		//爱尔莎
		for(int i = 0; i < this.csStellaLights.Count; i++){
			this.csStellaLights[i].intensity = this.csLightIntensityCurve.Evaluate(this.csStellaLightBlend.x);
		}
		
		//处理各个眩光
		//艾伦
		for(int i = 0; i < this.csAlanLensFlares.Count; i++){
			this.csAlanLensFlares[i].brightness = this.csFlareBrightnessCurve.Evaluate(this.csAlanLightBlend.x);
		}
		//艾露娜
		for(int i = 0; i < this.csElonaLensFlares.Count; i++){
			this.csElonaLensFlares[i].brightness = this.csFlareBrightnessCurve.Evaluate(this.csElonaLightBlend.x);
		}
		//爱尔莎
		for(int i = 0; i < this.csStellaLensFlares.Count; i++){
			this.csStellaLensFlares[i].brightness = this.csFlareBrightnessCurve.Evaluate(this.csStellaLightBlend.x);
		}
	}
	
	/// <summary>
	/// 渐入制定角色灯光
	/// </summary>
	public void csFadeIn(DataBaseCharacter.persons person){
		// A person without a case here leaves every group unchanged.
		switch(person){
		case DataBaseCharacter.persons.Alan: //艾伦
			// Resets x to 0 even if the group is already lit, so calling this mid-fade makes its
			// lights restart from the curve's starting value.
			this.csAlanLightBlend = new Vector2(0.0f,1.0f);
			break;
		case DataBaseCharacter.persons.Elona: //艾露娜
			this.csElonaLightBlend = new Vector2(0.0f,1.0f);
			break;
		case DataBaseCharacter.persons.Stella: //爱尔莎
			this.csStellaLightBlend = new Vector2(0.0f,1.0f);
			break;
		}
	}

	/// <summary>
	/// 渐出制定角色灯光
	/// </summary>
	public void csFadeOut(DataBaseCharacter.persons person){
		switch(person){
		case DataBaseCharacter.persons.Alan: //艾伦
			// x is kept, so the fade out continues from the group's current brightness.
			this.csAlanLightBlend.y = 2.0f;
			break;
		case DataBaseCharacter.persons.Elona: //艾露娜
			this.csElonaLightBlend.y = 2.0f;
			break;
		case DataBaseCharacter.persons.Stella: //爱尔莎
			this.csStellaLightBlend.y = 2.0f;
			break;
		}
	}
	
}

/*
 * In Local mode, sends recReaction_PropLocal with this component to anything that touches it by
 * trigger or by collision; Global mode sends nothing from here. recApplyDamage spawns damageEffect
 * at this prop's horizontal position but at the attacker's height, facing the attacker on the flat
 * plane. The effect is parented under ClientManager.EffectRoot.
 */
using UnityEngine;

public class PropDamageControl : MonoBehaviour {

	public enum modes{
		Global, //全局模式
		Local   //本地模式
	}

	public modes mode;      //模式
	public GameObject damageEffect;  //受损特效
	public float damageLifeTime;     //受损特效存活时间


	void Start () {
	
	}
	
	void Update () {
	
	}

	//检测与角色碰撞 区域碰撞
	void OnTriggerEnter(Collider otherCollider){
		//如果是局部模式
		if(mode == modes.Local){
			otherCollider.transform.SendMessage("recReaction_PropLocal",this,SendMessageOptions.DontRequireReceiver);
		}
	}

	//检测与角色碰撞 实体碰撞
	void OnCollisionEnter (Collision otherCollision) {
		//如果是局部模式
		if(mode == modes.Local){
			otherCollision.transform.SendMessage("recReaction_PropLocal",this,SendMessageOptions.DontRequireReceiver);
		}
	}

	//接收杀伤
	public void recApplyDamage(Transform attackNode){

		//特效方向
		Vector3 particleDir = VectorX.ClampYtoZero(attackNode.position - transform.position).normalized;
		
		//生成特效
		GameObject particleProject = Instantiate(damageEffect,new Vector3(transform.position.x,attackNode.position.y,transform.position.z),Quaternion.LookRotation(particleDir,Vector3.up)) as GameObject;
		particleProject.SetActive(true);
		particleProject.transform.parent = ClientManager.EffectRoot;
		//设置生存时间
		if(damageLifeTime > 0.0f){
			// A zero or negative damageLifeTime leaves the effect alive.
			Destroy(particleProject,damageLifeTime);
		}
	}
	

}

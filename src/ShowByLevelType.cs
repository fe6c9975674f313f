/*
 * Deactivates its GameObject at Start unless levelType matches the current level's type from
 * Client.level.
 */
using UnityEngine;

public class ShowByLevelType : MonoBehaviour {

	public Level.types levelType = Level.types.Town; //关卡类型

	//初始化
	void Start () {
		//不是该类型的情况
		if(levelType != Client.level.getType()){
			//隐藏物体
			gameObject.SetActive(false);
		}
	}
}

/*
 * Draws a flickering lightning line between StartTran and EndTran. GeneratePos builds
 * SectorCount+1 points in a unit frame, where z runs from 0 to 1 along the bolt and x and y are
 * sideways offsets. setPos turns each z into a fraction between the two ends and rotates the
 * offsets by refObj, which looks from start to end. Update rebuilds the points every interval
 * seconds and nudges them in between, for LifeTime seconds after StartDelay.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class EffectGenerateThunderLine : MonoBehaviour {
	private LineRenderer line;
	public int SectorCount;
	private float SectorRange;
	public float offSet;
	public float jigle;
	private float StartTime;
	public float interval=0.1f;
	private float Range = 1;
	private Vector3[] pos;
	public float minDis=1;
	public float StartDelay;
	public float LifeTime;
	public Transform StartTran;
	public Transform EndTran;
	private float EndTime = 10000;
	public GameObject refObj;
	/// <summary>
	/// True only when OnEnable created refObj itself, so OnDestroy leaves an assigned object alone.
	/// </summary>
	private bool ownsRefObj;
	private Vector3 randomVector;
	private Vector3 tempPos;
    
	void OnEnable () {
		line = GetComponent<LineRenderer>();
		SectorRange = Range/SectorCount;
		line.useWorldSpace = true;
		Debug.LogWarning("xxxxxxxxx");
		if(refObj==null)
		{
			refObj = new GameObject("ThunderRefStart");
			ownsRefObj = true;
		}
		refObj.transform.position=StartTran.position;
		refObj.transform.LookAt(EndTran);
		GeneratePos();
		line.SetVertexCount(SectorCount+1);
		// StartTime lies StartDelay ahead, so elapsed time stays negative during the delay and
		// Update only nudges points until then.
		StartTime=Time.time+StartDelay;
		EndTime=Time.time+StartDelay+LifeTime;
		pos.ForEach_((p,i)=>{
			line.SetPosition(i,p);
		});
		line.material.SetFloat(GameManager.shaPropId_Alpha,1f);
		if(StartDelay==0){
			line.enabled=true;
			line.material.SetFloat(GameManager.shaPropId_Alpha,1f);
		}else{
			line.enabled=false;
			line.material.SetFloat(GameManager.shaPropId_Alpha,0f);
			Invoke("StartEfx",StartDelay);
		}
	}
	void StartEfx()
	{
		line.enabled=true;
		line.material.SetFloat(GameManager.shaPropId_Alpha,1f);
	}
	void OnDestroy()
	{
		if(ownsRefObj && refObj!=null)
			Destroy(refObj);
	}
	void OnDisable()
	{
		line.enabled=false;
		line.material.SetFloat(GameManager.shaPropId_Alpha,0f);
	}
	void Update () {
		// refObj follows StartTran every frame, so the offsets stay perpendicular to the current
		// start-to-end direction even while the ends move.
		refObj.transform.position=StartTran.position;
		refObj.transform.LookAt(EndTran.position);
		if(Time.time<=EndTime)
		{
			if((Time.time-StartTime)>interval){
				StartTime = Time.time;
				SectorRange = Range/SectorCount;
				GeneratePos();
				line.SetVertexCount(SectorCount+1);
				setPos(false);
			}else{
				setPos(true);
			}
		}
		else if(line.enabled)
		{
			line.enabled=false;
			line.material.SetFloat(GameManager.shaPropId_Alpha,0f);
		}
	}
	//生成坐标
	public void GeneratePos(){
		pos = new Vector3[SectorCount+1];
		pos[0] = Vector3.zero;
		pos[pos.Length-1]=Vector3.forward*Range;
		for(int i = 1;i<pos.Length-1;i++)
		{
			// Each inner point gets a sideways offset of length offSet in a random direction. If
			// ExMethode.sqrDistanct of that direction to the previous point is below minDis
			// squared, the offset is subtracted instead, and z shifts by up to a tenth of a sector
			// either way.
			randomVector = (Vector3)(Random.insideUnitCircle.normalized*offSet);
			if(ExMethode.sqrDistanct(randomVector.normalized, pos[i-1])<minDis*minDis)
			{
				pos[i]=Vector3.forward*SectorRange*i-randomVector;
				pos[i]+=Vector3.forward*SectorRange*Random.Range(-0.1f,0.1f);
			}
			else
			{
				pos[i]=Vector3.forward*SectorRange*i+randomVector;
				pos[i]+=Vector3.forward*SectorRange*Random.Range(-0.1f,0.1f);
			}
		}
	}
	//设置坐标
	public void setPos(bool isJigle)
	{
		for(int i = 0;i< pos.Length;i++){
			if(isJigle)
				pos[i]+=ExMethode.Zto0(pos[i].normalized*jigle*Time.deltaTime);
			// Example with SectorCount 4: point 2 has z near 0.5, so it sits about halfway from
			// StartTran to EndTran before its offset is added.
			tempPos = Vector3.Lerp(StartTran.position,EndTran.position,pos[i].z);
			tempPos += refObj.transform.TransformDirection(ExMethode.Zto0(pos[i]));
			line.SetPosition(i,tempPos);
		}
	}
}

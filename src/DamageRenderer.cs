/*
 * Pooled floating damage number. Show lays out up to four digit sprites, or one block sprite, side
 * by side and tints them through one shared material. It places the object centred over the hit
 * point, and Update then eases it toward a raised end point along moveCurve. After half a second
 * Hide deactivates it and passes it to ClientManager.dmgPoolReturn.
 */
using UnityEngine;

public class DamageRenderer : MonoBehaviour
{
	public SpriteRenderer[] spriteObjs;
	public Material sourceMaterial;
	public Sprite[] sourceSprites;
	private Material mainMaterial;
	public AnimationCurve moveCurve=new AnimationCurve();
	private bool initialized=false;
	private float paramStartTime;
	/// <summary>
	/// Start and end points of the rise: index 0 is set in Show and index 1 is derived from it.
	/// </summary>
	private Vector3[] posBlend=new Vector3[]{Vector3.zero,Vector3.zero};
	/// <summary>
	/// Start only sets up and hides an object that Show has not yet prepared; if Show ran first,
	/// the object stays visible.
	/// </summary>
	private void Start()
	{
		if(initialized)
			return;
		initialize();
		gameObject.SetActive(false);
	}
	/// <summary>
	/// Indexed by the integer value of damagePointTypes.
	/// </summary>
	private static readonly Color[] dmgTypeColor = new Color[]{Color.red,Color.red,Color.white,new Color(1,0.82f,0.39f,1),Color.green,Color.white};
	/// <summary>
	/// Horizontal advance of each glyph in sourceSprites order: entries 0 to 9 serve the digits and
	/// entry 10 serves the block sprite.
	/// </summary>
	private static readonly float[] dmgNumWidth = new float[]{0.36f,0.24f,0.37f,0.36f,0.37f,0.37f,0.37f,0.36f,0.37f,0.37f,1.34f};
	/// <summary>
	/// Static, so every renderer shares one cycle. Each non-block number takes the next of these
	/// five x offsets, and the first call uses index 1 because the index is advanced before it is
	/// read.
	/// </summary>
	private static float[] globalOffset=new float[]{-0.3f,-0.15f,0,0.15f,0.3f};
	private static int globalOffsetIndex=0;
	private void initialize()
	{
		// One copy is shared by all four digit renderers, so a single SetColor tints the whole
		// number without changing sourceMaterial.
		mainMaterial = new Material(sourceMaterial);
		spriteObjs[0].material = mainMaterial;
		spriteObjs[1].material = mainMaterial;
		spriteObjs[2].material = mainMaterial;
		spriteObjs[3].material = mainMaterial;
		initialized=true;
	}
	public void Show(int dmgNumber,ClientManager.damagePointTypes dmgType,Vector3 worldPosition,Vector3 worldDirection)
	{
		if(!initialized)
			initialize();
		// Clamping keeps the thousands digit in 0 to 9 so four slots suffice. Digits are used as
		// array indices, so the value is expected to be non-negative.
		if(dmgNumber>9999)
			dmgNumber=9999;
		mainMaterial.SetColor(GameManager.shaPropId_Color,dmgTypeColor[(int)dmgType]);
		if(dmgType==ClientManager.damagePointTypes.playerCriticalDamage||dmgType==ClientManager.damagePointTypes.monsterCriticalDamage)
			transform.localScale=new Vector3(0.7f,0.7f,0.7f);
		else
			transform.localScale=new Vector3(0.5f,0.5f,0.5f);
		float pos=0;
		int numIndex=0;
		Vector3 tempPos=Vector3.zero;
		int tempMathPow=0;
		if(dmgType!=ClientManager.damagePointTypes.Block)
		{
			if(dmgNumber>999)
			{
				// Example for 1234: thousands (1234-234)/1000 = 1 with tempMathPow 1000; hundreds
				// (1234-34-1000)/100 = 2; tens (1234-4-1200)/10 = 3; units 4. The widths
				// 0.24+0.37+0.36+0.37 give pos = 1.34.
				numIndex=(dmgNumber-(dmgNumber)%1000)/1000;
				tempMathPow=numIndex*1000;
				spriteObjs[0].sprite=sourceSprites[numIndex];
				tempPos.x=pos;
				spriteObjs[0].transform.localPosition=tempPos;
				pos+=dmgNumWidth[numIndex];
			}
			else
			{
				// Unused leading slots are parked at local x 2000 rather than disabled.
				tempPos.x=2000;
				spriteObjs[0].transform.localPosition=tempPos;
			}
			if(dmgNumber>99)
			{
				numIndex=(dmgNumber-(dmgNumber)%100-tempMathPow)/100;
				tempMathPow+=numIndex*100;
				spriteObjs[1].sprite=sourceSprites[numIndex];
				tempPos.x=pos;
				spriteObjs[1].transform.localPosition=tempPos;
				pos+=dmgNumWidth[numIndex];
			}
			else
			{
				tempPos.x=2000;
				spriteObjs[1].transform.localPosition=tempPos;
			}
			if(dmgNumber>9)
			{
				numIndex=(dmgNumber-(dmgNumber)%10-tempMathPow)/10;
				spriteObjs[2].sprite=sourceSprites[numIndex];
				tempPos.x=pos;
				spriteObjs[2].transform.localPosition=tempPos;
				pos+=dmgNumWidth[numIndex];
			}
			else
			{
				tempPos.x=2000;
				spriteObjs[2].transform.localPosition=tempPos;
			}
			numIndex=dmgNumber%10;
			spriteObjs[3].sprite=sourceSprites[numIndex];
			tempPos.x=pos;
			spriteObjs[3].transform.localPosition=tempPos;
			pos+=dmgNumWidth[numIndex];
			globalOffsetIndex++;
			if(globalOffsetIndex>=globalOffset.Length)
				globalOffsetIndex=0;
			// Subtracting half the total width centres the number: for 1234 the left edge sits
			// 0.67 left of worldPosition.x, plus the cycled offset.
			posBlend[0].x=worldPosition.x-pos*0.5f+globalOffset[globalOffsetIndex];
			posBlend[0].y=worldPosition.y;
			posBlend[0].z=0;
		}
		else
		{
			tempPos.x=2000;
			spriteObjs[0].transform.localPosition=tempPos;
			spriteObjs[1].transform.localPosition=tempPos;
			spriteObjs[2].transform.localPosition=tempPos;
			// Block shows only sprite 10 in the last slot, with no centring or cycled offset.
			spriteObjs[3].sprite=sourceSprites[10];
			tempPos.x=pos;
			spriteObjs[3].transform.localPosition=tempPos;
			pos+=dmgNumWidth[10];
			posBlend[0].x=worldPosition.x;
			posBlend[0].y=worldPosition.y;
			posBlend[0].z=0;
		}
		// The end point drifts by 0.8 of the direction's x and rises 1 unit for critical hits or
		// 0.7 otherwise. Both points lie at z 0.
		posBlend[1].x=posBlend[0].x+worldDirection.x*0.8f;
		if(dmgType==ClientManager.damagePointTypes.playerCriticalDamage||dmgType==ClientManager.damagePointTypes.monsterCriticalDamage)
			posBlend[1].y=posBlend[0].y+1;
		else
			posBlend[1].y=posBlend[0].y+0.7f;
		posBlend[1].z=0;
		transform.position=posBlend[0];
		paramStartTime=Time.time;
		
		gameObject.SetActive(true);
		// Invoke finds Hide by name, so renaming that method breaks the timed return.
		Invoke("Hide",0.5f);
	}
	private void Hide()
	{
		gameObject.SetActive(false);
		ClientManager.dmgPoolReturn(this);
	}
	private void Update()
	{
		// moveCurve is sampled with seconds since Show, so only its 0 to 0.5 s span is ever seen
		// before Hide.
		transform.position=Vector3.Lerp(posBlend[0],posBlend[1],moveCurve.Evaluate(Time.time-paramStartTime));
	}
}
